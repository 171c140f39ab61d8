/*
 * Stand-in for the Windows spooler's SetDefaultPrinter (winspool.drv) over CUPS, built as
 * libwinspool.drv.so for Mono. It makes the named CUPS destination the default, as
 * "lpoptions -d" does, and returns true only where that printer exists.
 */
#include <cups/cups.h>

int SetDefaultPrinter(const char *name)
{
    cups_dest_t *dests;
    int count = cupsGetDests(&dests);
    cups_dest_t *dest = name ? cupsGetDest(name, NULL, count, dests) : NULL;
    int i;

    if (dest)
    {
        for (i = 0; i < count; i++)
            dests[i].is_default = &dests[i] == dest;
        cupsSetDests(count, dests);
    }
    cupsFreeDests(count, dests);
    return dest != NULL;
}
