/*
 * Writes the system and lowest-cost PDF reports into a temporary folder and reads them back. The
 * check follows the order a PDF reader uses: header and trailer first, then the cross-reference
 * offsets, the title, and the embedded JPEG. The external pdftotext tool then extracts the page
 * text. Each test receives its own folder, which is deleted afterwards.
 */
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using DaltaRen.Desktop.Core;
using DaltaRen.Desktop.Services;

namespace DaltaRen.Desktop.Tests;

public sealed class ReportTests : IDisposable
{
    /// <summary>
    /// Created per test instance, and removed with everything in it by Dispose.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("daltaren-reports-").FullName;

    public void Dispose() => Directory.Delete(_folder, true);

    /// <summary>
    /// Reads the file as a PDF reader starts: the cross-reference table must point at each object,
    /// and the document info must carry the title. Returns the page's text as pdftotext reads it.
    /// </summary>
    private static string ReadPdf(string path, string title)
    {
        // Latin-1 maps each byte to one character, so string indices equal the byte offsets that
        // the xref table records.
        var text = Encoding.Latin1.GetString(File.ReadAllBytes(path));
        Assert.StartsWith("%PDF-1.4", text);
        Assert.EndsWith("%%EOF\n", text);
        var xref = int.Parse(Regex.Match(text, @"startxref\n(\d+)").Groups[1].Value);
        Assert.StartsWith("xref", text[xref..]);
        // Only in-use entries match this pattern, and object 0's free entry is not among them.
        // Entry n therefore belongs to object n + 1.
        var offsets = Regex.Matches(text[xref..], @"(\d{10}) 00000 n").Select(match => int.Parse(match.Groups[1].Value)).ToList();
        for (var index = 0; index < offsets.Count; index++)
            Assert.StartsWith($"{index + 1} 0 obj", text[offsets[index]..]);
        Assert.Contains($"/Title ({title})", text);
        // The page embeds one 512 × 512 JPEG image.
        Assert.Contains("/Subtype /Image /Width 512 /Height 512", text);
        Assert.Contains("/Filter /DCTDecode", text);
        // pdftotext must be on the path. -layout keeps side-by-side columns on one line, and "-"
        // writes the text to standard output.
        using var pdftotext = Process.Start(new ProcessStartInfo("pdftotext", ["-layout", path, "-"]) { RedirectStandardOutput = true })!;
        var page = pdftotext.StandardOutput.ReadToEnd();
        pdftotext.WaitForExit();
        Assert.Equal(0, pdftotext.ExitCode);
        return page;
    }

    [Fact]
    public void SystemReportIsWrittenAndReadable()
    {
        var inputs = SizingTests.Inputs();
        // The Arabic-Indic digits must appear as 500 in the report.
        inputs.LoadPower = "٥٠٠";
        var path = PdfReportService.MakeMainReport(inputs, CalculationEngine.CalculateAll(inputs, AppLanguage.English), _folder);

        Assert.Equal(_folder, Path.GetDirectoryName(path));
        var text = ReadPdf(path, "DaltaRen Solar System Analysis Report");
        Assert.Matches(@"Load Power: 500 W +Usage: 6 Hours", text);
        Assert.Matches(@"MINIMUM REQUIREMENTS +MAXIMUM REQUIREMENTS", text);
        Assert.Matches(@"Total Batteries: 4 +Total Batteries: 8", text);
    }

    [Fact]
    public void CostReportIsWrittenAndReadable()
    {
        var constants = CalculationEngine.ConstantsIfComplete(SizingTests.Inputs())!;
        var result = CalculationEngine.CalculateLowestCost(new LowestCostRequest
        {
            Constants = constants,
            Panels = [new CostPanel(400, 40, 120)],
            Batteries = [new CostBattery(200, 12, 0.5, 300)],
            AreaControl = AreaControl.Limited,
            AvailableArea = 10,
            OnePanelArea = 2,
        }, AppLanguage.English);
        // The expected cost of 1680 is 4 × 300 for the batteries plus 4 × 120 for the panels.
        var path = PdfReportService.MakeCostReport(new CostReportContext
        {
            Constants = constants,
            Result = result,
            LoadCoverageDescription = "≥ 1",
            ChargingCoverageDescription = "≥ 1",
            AreaDescription = "10 m²",
            Currency = CurrencyCatalog.Options(AppLanguage.English).Single(option => option.Id == "IQ_IQD"),
        }, _folder);

        var text = ReadPdf(path, "DaltaRen Lowest-Cost System Report");
        // Every character, including ≥, ² and the Arabic symbol, must come through as itself
        // rather than as '?'.
        Assert.DoesNotContain("?", text);
        Assert.Matches("Load Coverage: ≥ 1 +Charging Coverage: ≥ 1", text);
        Assert.Contains("Area Limit: 10 m²", text);
        // The dinar symbol's letters, right to left: ع is drawn on the left of د.
        var currency = text.Split('\n').Single(line => line.StartsWith("Currency: Iraq — IQD ("));
        // The index of ع must be at least 0, meaning it is present, and no later than that of د.
        Assert.InRange(currency.IndexOf('ع'), 0, currency.IndexOf('د'));
        Assert.Matches(@"^Minimum Total Cost: \S*ع\S*د\S* 1680$", text.Split('\n').Single(line => line.StartsWith("Minimum Total Cost:")));
    }
}
