/*
 * Calls the program's private static methods by reflection and checks what can be seen from
 * outside: the message Main stops with, the help dialog it opens, the PdfPrint fields SetSettings
 * fills, and whether lpstat reports the same CUPS default printer before and after a run.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using PdfPrintingNet;
using Xunit;

// Runs the program's jobs through Program.Main and SetSettings as Main calls them. .ci/run makes
// the CUPS printer "trays" the default and adds the printer "pdf".
public class ProgramTests
{
    static readonly Type program = Type.GetType("PdfPrinter.Program, PdfPrinter");

    static object Call(string method, params object[] args)
    {
        try
        {
            return program.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        }
        catch (TargetInvocationException e)
        {
            // The program's own exception is rethrown rather than the reflection wrapper, so tests
            // can compare its messages.
            throw e.InnerException;
        }
    }

    /// <summary>
    /// Record.Exception returns null when Main completes, so reading .Message then fails the test.
    /// </summary>
    static Exception Main(params string[] args) =>
        Record.Exception(() => Call("Main", new object[] { args }));

    static PdfPrint Settings(out string filename, params string[] args)
    {
        // The args array travels as one parameter, and call[0] is read after the call because
        // reflection writes back a by-reference argument there.
        var call = new object[] { Call("GetLicensedPdfPrint"), args };
        filename = (string)Call("SetSettings", call);
        return (PdfPrint)call[0];
    }

    static string CupsDefault() =>
        Process.Start(new ProcessStartInfo("lpstat", "-d") { RedirectStandardOutput = true, UseShellExecute = false })
            .StandardOutput.ReadToEnd();

    [Fact]
    public void NoArgumentStops()
    {
        Assert.Equal("Per stampare è necessario passare almeno il path del file", Main().Message);
    }

    [Fact]
    public void HelpOpensInfoBox()
    {
        Exception error = null;
        // Main runs on its own thread because the dialog blocks until it is closed. The loop polls
        // the open forms 100 times, 100 ms apart, so it waits about ten seconds in all.
        var main = new Thread(() => error = Main("/?"));
        main.Start();
        Form box = null;
        for (int i = 0; i < 100 && box == null; i++, Thread.Sleep(100))
            box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Info parametri");
        Assert.NotNull(box);
        // The form belongs to Main's thread, so Close must go through Invoke.
        box.Invoke((Action)box.Close);
        Assert.True(main.Join(10000));
        Assert.Null(error);
    }

    [Fact]
    public void PrintEndsAtLicenceRefusal()
    {
        string file = Path.GetTempFileName();
        // The PDF is minimal, with an empty page tree, so the file exists and the run goes on to
        // the licence check.
        File.WriteAllText(file, "%PDF-1.4\n1 0 obj<</Type/Catalog/Pages 2 0 R>>endobj\n2 0 obj<</Type/Pages/Kids[]/Count 0>>endobj\ntrailer<</Root 1 0 R>>\n%%EOF\n");
        string before = CupsDefault();

        Exception error = Main("FileName=" + file, "PrinterName=trays", "Copies=2", "PaperSize=A4", "PaperSource=Cassette", "Landscape=true");

        Assert.Contains("licenza", error.Message);
        // The default printer must be the same even though printing threw.
        Assert.Equal(before, CupsDefault());
    }

    [Fact]
    public void SetSettingsFillsPdfPrint()
    {
        string filename;
        PdfPrint print = Settings(out filename, "FileName=a.pdf", "PrinterName=trays", "Copies=3", "PaperSize=Letter", "PaperSource=Cassette", "Landscape=true");

        Assert.Equal("a.pdf", filename);
        Assert.Equal(3, print.Copies);
        Assert.Equal("US Letter", print.PaperSize.PaperName);
        Assert.Equal("Cassette", print.PaperSource.SourceName);
        Assert.True(print.IsLandscape);
        Assert.Equal("trays", print.PrinterName);
        Assert.Equal(PdfPrint.ScaleTypes.Fit, print.Scale);
    }

    [Fact]
    public void MissingFileStops()
    {
        Assert.Equal("File non esistente", Main("FileName=/nonexistent.pdf").Message);
        // With no FileName argument, Main gives the same error.
        Assert.Equal("File non esistente", Main("PrinterName=trays").Message);
    }

    [Fact]
    public void SetSettingsCommentedCases()
    {
        string filename;
        PdfPrint print = Settings(out filename, "Copies=abc", "Landscape=True", "PaperSize=Letters", "PaperSource=cassette");

        // "abc", "True", "Letters" and "cassette" match nothing, so Copies stays 1, landscape
        // stays off and both paper fields stay null.
        Assert.Equal(1, print.Copies);
        Assert.False(print.IsLandscape);
        Assert.Null(print.PaperSize);
        Assert.Null(print.PaperSource);
    }

    [Fact]
    public void PrinterNameIsSetAndDefaultRestored()
    {
        string before = CupsDefault(), filename;

        Assert.Equal("pdf", Settings(out filename, "PrinterName=pdf").PrinterName);
        Assert.Equal(before, CupsDefault());
        // An empty name gives the CUPS default, "trays".
        Assert.Equal("trays", Settings(out filename, "PrinterName=").PrinterName);
    }
}
