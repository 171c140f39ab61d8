/*
 * Reads name=value command-line arguments, configures a PdfPrint object from them and sends the
 * named PDF to a printer. Main rejects an empty argument list and shows a help box for "/?".
 * Otherwise it builds the licensed printer object and lets SetSettings fill it in and return the
 * file path, then prints only if that file exists. SetSettings briefly makes the chosen printer
 * the Windows default, so that a fresh PrinterSettings reports that printer's trays and paper
 * sizes, and then restores the previous default.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using PdfPrintingNet;

namespace PdfPrinter
{
    class Program
    {
        /// <summary>
        /// Binds the Windows spooler call that makes the named printer the system default.
        /// </summary>
        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetDefaultPrinter(string Name);

        static void Main(string[] args)
        {
            try
            {
                // This check runs before the help check, so help is only shown when "/?" is passed
                // as the first argument.
                if (args.Length == 0)
                    throw new Exception("Per stampare è necessario passare almeno il path del file");

                if (args != null && args.Length > 0 && args[0] == "/?")
                {
                    MessageBox.Show("Parametri in formato NomeParametro=ValoreParametro: \r\n " +
                        " \r\n Parametri obbligatori per la stampa:  \r\n " +
                        " 1 - Filename - FileName=PercorsoFile \r\n " +
                        " \r\n Parametri non obbligatori :\r\n " +
                        " 2 - Printer Name - PrinterName=NomePrinter \r\n " +
                        "  3 - Copies - Copies=NumeroDiCopie \r\n " +
                        " 4 - PaperSize - PaperSize=FormatoFoglio  \r\n " +
                        " 5 - PaperSource - PaperSource=VassoioStampante  \r\n " +
                        " 6 - Landscape - Landscape=true  \r\n "
                        , "Info parametri");
                    return;
                }

                PdfPrint pdfPrint = GetLicensedPdfPrint();

                // The returned path is empty when no non-empty FileName= argument was given, and
                // an empty path then fails the existence check below.
                string filename = SetSettings(ref pdfPrint, args);
                
                if (!System.IO.File.Exists(filename))
                    throw new Exception("File non esistente");

                pdfPrint.Print(filename, null);
            }
            catch (Exception Ex)
            {
                throw Ex;
            }

        }

        private static string SetSettings(ref PdfPrint printLibrary, string[] args)
        {
            string filename = string.Empty;
            // Defaults to one copy, and a Copies= value that is not a number, such as "Copies=abc",
            // also yields 1.
            int copies = 1;
            string size = string.Empty;
            string source = string.Empty;

            string originalDefaultPrinter = new System.Drawing.Printing.PrinterSettings().PrinterName;
            string printer = originalDefaultPrinter;

            string IsLandscape = string.Empty;

            // Each argument is matched by substring in this order, and the first matching branch
            // wins. A later duplicate overwrites an earlier value. For example, "PrinterName=HP"
            // sets printer to "HP", while an empty "PrinterName=" is ignored and the original
            // default printer is kept.
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].Contains("FileName=") && !string.IsNullOrEmpty(args[i].Replace("FileName=", "")))
                    filename = args[i].Replace("FileName=", "");
                else if (args[i].Contains("PrinterName=") && !string.IsNullOrEmpty(args[i].Replace("PrinterName=", "")))
                    printer = args[i].Replace("PrinterName=", "");
                else if (args[i].Contains("Copies="))
                    copies = int.TryParse(args[i].Replace("Copies=", ""), out int parsed) ? parsed : 1;
                else if (args[i].Contains("PaperSize="))
                    size = args[i].Replace("PaperSize=", "");
                else if (args[i].Contains("PaperSource="))
                    source = args[i].Replace("PaperSource=", "");
                else if (args[i].Contains("Landscape"))
                    IsLandscape = args[i].Replace("Landscape=", "");
            }

            // This must happen before the PrinterSettings below is created, because a new
            // PrinterSettings reads the current default printer's trays and sizes.
            SetDefaultPrinter(printer);

            printLibrary.Copies = (short)copies;

            System.Drawing.Printing.PrinterSettings printerSettings = new System.Drawing.Printing.PrinterSettings();
            printLibrary.Scale = PdfPrintingNet.PdfPrint.ScaleTypes.Fit;

            if (!string.IsNullOrEmpty(source) && printerSettings.PaperSources.Count > 0)
            {
                foreach (System.Drawing.Printing.PaperSource ps in printerSettings.PaperSources)
                {
                    // Trays are matched by exact, case-sensitive SourceName, and with no match the
                    // library's own tray setting is left unchanged.
                    if (ps.SourceName.Equals(source))
                    {
                        printLibrary.PaperSource = ps;
                        break;
                    }
                }
            }

            if (!string.IsNullOrEmpty(size) && printerSettings.PaperSizes.Count > 0)
            {
                foreach (System.Drawing.Printing.PaperSize ps in printerSettings.PaperSizes)
                {
                    // Sizes are matched by the PaperKind enum name, such as "A4", not by the
                    // display PaperName.
                    if (ps.Kind.ToString().Equals(size))
                    {
                        printLibrary.PaperSize = ps;
                        break;
                    }
                }
            }

            // Only the exact lowercase value "true" selects landscape, so "Landscape=True" prints
            // portrait.
            printLibrary.IsLandscape = IsLandscape == "true";
            printLibrary.PrinterName = printer;

            //ripristino il default
            SetDefaultPrinter(originalDefaultPrinter);

            return filename;
        }

        /// <summary>
        /// Creates the PdfPrint instance from a licensee name and key, and Main uses it both for
        /// the settings and for the print.
        /// </summary>
        private static PdfPrint GetLicensedPdfPrint()
        {
            return new PdfPrint("Example Licensee Ltd", "YOUR_LICENSE_KEY");
        }
    }
}
