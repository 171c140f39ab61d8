/*
 * Stand-in for the PdfPrintingNet library, which no package registry serves. It holds the print
 * settings that PdfPrinter gives it. Its licence check accepts no key, so Print always refuses
 * before it prints anything.
 */
using System;
using System.Drawing.Printing;

namespace PdfPrintingNet
{
    public class PdfPrint
    {
        public enum ScaleTypes { Fit }

        public PdfPrint(string licensee, string licenseKey)
        {
        }

        public short Copies { get; set; }
        public ScaleTypes Scale { get; set; }
        public PaperSource PaperSource { get; set; }
        public PaperSize PaperSize { get; set; }
        public bool IsLandscape { get; set; }
        public string PrinterName { get; set; }

        public void Print(string fileName, string password)
        {
            throw new Exception("PdfPrint: la licenza non è valida");
        }
    }
}
