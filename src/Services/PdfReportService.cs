/*
 * Builds one-page PDF reports, one for a sizing result and one for a lowest-cost result, by
 * placing text and filled bands on a PdfCanvas at fixed point coordinates. Both public methods
 * follow the same path. The branded header returns the first free y, then each section header and
 * row advances that y down the page. The footer is drawn last at fixed positions, and the page is
 * saved to a timestamped path that is returned to the caller. The header sits near y 24 and the
 * footer near PageHeight, so y grows downward from the top edge.
 */
using System.IO;
using DaltaRen.Desktop.Core;

namespace DaltaRen.Desktop.Services;

public static class PdfReportService
{
    /// <summary>
    /// 595 by 842 points is the A4 page size in PDF units.
    /// </summary>
    private const double PageWidth = 595;
    private const double PageHeight = 842;
    /// <summary>
    /// Left and RightColumn are the x positions DrawTwoColumns uses for its two columns; the detail
    /// rows in MakeMainReport place their second column at 320 instead.
    /// </summary>
    private const double Left = 50;
    private const double RightColumn = 300;

    /// <summary>
    /// Design inputs arrive as strings and are cleaned with Fix, while the sizing results are
    /// numbers and go through DecimalText.Format. Returns the full path of the saved file.
    /// </summary>
    public static string MakeMainReport(DesignInputs inputs, AllSizingResults results, string? folder = null)
    {
        var canvas = new PdfCanvas(PageWidth, PageHeight);
        var y = DrawBrandHeader(canvas, "Solar System Analysis Report");

        y = DrawSectionHeader(canvas, "1. Design Inputs", y);
        // Fix shows typed Arabic-Indic digits and decimal commas as Latin numerals, e.g. "١٢٫٥"
        // becomes "12.5".
        DrawTwoColumns(canvas, "Load Power: " + Fix(inputs.LoadPower) + " W", "Usage: " + Fix(inputs.UsageHours) + " Hours", ref y);
        DrawTwoColumns(canvas, "Inverter Eff: " + Fix(inputs.InverterEfficiency), "Battery Cap: " + Fix(inputs.BatteryCapacity) + " Ah", ref y);
        DrawTwoColumns(canvas, "Battery Eff: " + Fix(inputs.BatteryEfficiency), "Battery DOD: " + Fix(inputs.BatteryDOD), ref y);
        DrawTwoColumns(canvas, $"PVDC: {Fix(inputs.PvdcMinimum)} - {Fix(inputs.PvdcMaximum)} V", "Panel: " + Fix(inputs.PanelCapacity) + " W", ref y);
        DrawTwoColumns(canvas, "Panel Vmp: " + Fix(inputs.PanelVoltage) + " V", "Environment: " + Fix(inputs.PanelEnvironmentFactor), ref y);
        DrawTwoColumns(canvas, "Peak Sun Hours: " + Fix(inputs.PeakSunHours), "Electrical Eff: " + Fix(inputs.ElectricalEfficiency), ref y);
        // The odd last input goes in the left column by itself, and the extra 10 points after the
        // 20-point row step separate it from the next section.
        canvas.Text("Charging Coverage Limit: " + Fix(inputs.ChargingCoverageTarget), Left, y, 12, false);
        y += 30;

        y = DrawSectionHeader(canvas, "2. System Requirements", y);
        // This section reads only from results.Minimum.
        DrawTwoColumns(canvas, "Total Energy: " + DecimalText.Format(results.Minimum.TotalEnergyRequired, 2) + " Wh", "System Voltage: " + DecimalText.Format(results.Minimum.SystemVoltage, 2) + " V", ref y);
        canvas.Text($"Batteries in Series: {results.Minimum.BatteriesInSeries}", Left, y, 12, false);
        y += 30;

        y = DrawSectionHeader(canvas, "3. Detailed Configurations", y);
        // The bold column headings sit at 50 and 300, but the values below them are drawn at 50
        // and 320.
        DrawTwoColumns(canvas, "MINIMUM REQUIREMENTS", "MAXIMUM REQUIREMENTS", ref y, true);

        // Each tuple holds a label, the minimum text and the maximum text. Integer counts are
        // interpolated directly, while doubles go through Format with 2 decimals, which prints
        // whole values bare (3.0 gives "3") and others padded (1.5 gives "1.50").
        var rows = new[]
        {
            ("Battery Lines Parallel", $"{results.Minimum.BatteryLinesParallel}", $"{results.Maximum.BatteryLinesParallel}"),
            ("Total Batteries", $"{results.Minimum.TotalBatteries}", $"{results.Maximum.TotalBatteries}"),
            ("Load Energy Coverage", DecimalText.Format(results.Minimum.LoadEnergyCoverageFactor, 2), DecimalText.Format(results.Maximum.LoadEnergyCoverageFactor, 2)),
            ("Usable Battery Energy", DecimalText.Format(results.Minimum.EnergyDrawnFromBatteries, 2), DecimalText.Format(results.Maximum.EnergyDrawnFromBatteries, 2)),
            ("Energy to Load", DecimalText.Format(results.Minimum.EnergyDeliveredToLoad, 2), DecimalText.Format(results.Maximum.EnergyDeliveredToLoad, 2)),
            ("Panels in Series", $"{results.Minimum.PanelsInSeries}", $"{results.Maximum.PanelsInSeries}"),
            ("Panel Lines Parallel", $"{results.Minimum.PanelLinesParallel}", $"{results.Maximum.PanelLinesParallel}"),
            ("Total Panels", $"{results.Minimum.TotalPanels}", $"{results.Maximum.TotalPanels}"),
            ("Charging Coverage", DecimalText.Format(results.Minimum.ChargingCoverageFactor, 2), DecimalText.Format(results.Maximum.ChargingCoverageFactor, 2)),
            ("Harvested Energy", DecimalText.Format(results.Minimum.HarvestedSolarEnergy, 2), DecimalText.Format(results.Maximum.HarvestedSolarEnergy, 2))
        };

        // The label is repeated in both columns, so each row needs no separate header, and each
        // row takes 20 points.
        foreach (var (label, min, max) in rows)
        {
            canvas.Text(label + ": " + min, Left, y, 12, false);
            canvas.Text(label + ": " + max, 320, y, 12, false);
            y += 20;
        }

        // The footer is drawn at its fixed positions whatever y has reached.
        DrawFooter(canvas);
        var path = BuildPath("DaltaRen_System_Report", folder);
        canvas.Save(path, "DaltaRen Solar System Analysis Report", DaltaRenBrand.ProgramName);
        return path;
    }

    /// <summary>
    /// Same layout approach as MakeMainReport. r is the optimised result, c holds the base
    /// constants, and the currency symbol is read once for every Money call.
    /// </summary>
    public static string MakeCostReport(CostReportContext report, string? folder = null)
    {
        var canvas = new PdfCanvas(PageWidth, PageHeight);
        var r = report.Result;
        var c = report.Constants;
        var symbol = report.Currency.Symbol;
        var y = DrawBrandHeader(canvas, "Lowest-Cost System Report");

        y = DrawSectionHeader(canvas, "1. Financial Summary", y);
        canvas.Text("Currency: " + report.Currency.ReportLabel, Left, y, 12);
        y += 20;
        // The total cost is the only line drawn bold in the success colour.
        canvas.Text("Minimum Total Cost: " + Money(symbol, r.MinimumCost), Left, y, 12, true, PdfColor.Success);
        y += 30;

        y = DrawSectionHeader(canvas, "2. Base Parameters", y);
        DrawTwoColumns(canvas, "Load Power: " + DecimalText.Format(c.LoadPower, 2) + " W", "Usage: " + DecimalText.Format(c.UsageHours, 2) + " Hours", ref y);
        DrawTwoColumns(canvas, "Inverter Eff: " + DecimalText.Format(c.InverterEfficiency, 2), "Battery Eff: " + DecimalText.Format(c.BatteryEfficiency, 2), ref y);
        DrawTwoColumns(canvas, $"PVDC: {DecimalText.Format(c.PvdcMinimum, 2)} - {DecimalText.Format(c.PvdcMaximum, 2)} V", "Peak Sun Hours: " + DecimalText.Format(c.PeakSunHours, 2), ref y);
        DrawTwoColumns(canvas, "Panel Environment: " + DecimalText.Format(c.PanelEnvironmentFactor, 2), "Electrical Eff: " + DecimalText.Format(c.ElectricalEfficiency, 2), ref y);
        canvas.Text("Panel Installation Cost: " + Money(symbol, report.InstallationCostPerPanel), Left, y, 12);
        y += 30;

        y = DrawSectionHeader(canvas, "3. Optimization Constraints", y);
        // The constraint texts are preformatted strings taken from the report context and printed
        // as given.
        DrawTwoColumns(canvas, "Load Coverage: " + report.LoadCoverageDescription, "Charging Coverage: " + report.ChargingCoverageDescription, ref y);
        canvas.Text("Area Limit: " + report.AreaDescription, Left, y, 12);
        y += 30;

        y = DrawSectionHeader(canvas, "4. System Configuration", y);
        DrawTwoColumns(canvas, "Total Energy: " + DecimalText.Format(r.TotalPower, 2) + " Wh", "System Voltage: " + DecimalText.Format(r.SystemVoltage, 2) + " V", ref y);
        DrawTwoColumns(canvas, "Load Coverage: " + DecimalText.Format(r.LoadEnergyCoverageFactor, 2), "Charging Coverage: " + DecimalText.Format(r.ChargingCoverageFactor, 2), ref y);
        // An 8-point gap before each sub-heading sets the battery and solar blocks apart from the
        // rows above.
        y += 8;
        canvas.Text("Selected Battery Array", Left, y, 12, true);
        y += 20;
        // BatteryCapacity and, below, PanelCapacity are interpolated as they are, without going
        // through Format.
        DrawTwoColumns(canvas, $"Spec: {r.BatteryCapacity} Ah | {DecimalText.Format(r.BatteryVoltage, 2)} V | DOD {DecimalText.Format(r.BatteryDOD, 2)}", "Unit Price: " + Money(symbol, r.BatteryUnitPrice), ref y);
        DrawTwoColumns(canvas, $"{r.BatteriesInSeries} Series x {r.BatteryLinesParallel} Parallel", $"Total: {r.TotalBatteries} Batteries", ref y);
        y += 8;
        canvas.Text("Selected Solar Array", Left, y, 12, true);
        y += 20;
        DrawTwoColumns(canvas, $"Spec: {r.PanelCapacity} W | Vmp {DecimalText.Format(r.PanelVoltage, 2)} V", "Unit Price: " + Money(symbol, r.PanelUnitPrice), ref y);
        DrawTwoColumns(canvas, $"{r.PanelsInSeries} Series x {r.PanelLinesParallel} Parallel", $"Total: {r.TotalPanels} Panels", ref y);

        // The footprint block is drawn only when both area values are present; otherwise the page
        // ends after the solar array rows.
        if (r.UsedArea.HasValue && r.AreaUtilizationPercent.HasValue)
        {
            y += 8;
            canvas.Text("Installation Footprint", Left, y, 12, true);
            y += 20;
            DrawTwoColumns(canvas, "Used Area: " + DecimalText.Format(r.UsedArea.Value, 2) + " m2", "Area Utilization: " + DecimalText.Format(r.AreaUtilizationPercent.Value, 2) + "%", ref y);
        }

        DrawFooter(canvas);
        var path = BuildPath("Optimal_Cost_Report", folder);
        canvas.Save(path, "DaltaRen Lowest-Cost System Report", DaltaRenBrand.ProgramName);
        return path;
    }

    /// <summary>
    /// If normalising leaves nothing, e.g. "N/A" becomes "", the original text is shown so a
    /// non-numeric input still appears. A null value prints as empty.
    /// </summary>
    private static string Fix(string value)
    {
        var normalized = DecimalText.Normalize(value ?? "");
        return string.IsNullOrEmpty(normalized) ? value ?? "" : normalized;
    }

    /// <summary>
    /// Draws a navy band from y 24 to 132 with a 6-point lime strip at its left edge. When a logo
    /// exists, it is placed 80 by 80 and the text block moves right from 60 to 142. The method
    /// returns 164, the y where the first section header goes.
    /// </summary>
    private static double DrawBrandHeader(PdfCanvas canvas, string title)
    {
        canvas.FillRect(28, 24, 539, 108, PdfColor.Navy);
        canvas.FillRect(28, 24, 6, 108, PdfColor.Lime);
        var logo = EditionAssets.LogoJpeg();
        var textLeft = 60.0;
        if (logo is not null)
        {
            canvas.DrawJpeg(logo.Bytes, logo.PixelWidth, logo.PixelHeight, 48, 38, 80, 80);
            textLeft = 142;
        }
        canvas.Text(DaltaRenBrand.ProgramName, textLeft, 42, 20, true, PdfColor.White);
        canvas.Text(title, textLeft, 69, 14, true, PdfColor.Lime);
        canvas.Text(DaltaRenBrand.Website, textLeft, 96, 10.5, false, PdfColor.White);
        canvas.Text("Email: contact@solarcalc.example", 340, 96, 10.5, false, PdfColor.White);
        canvas.Text("Generated: " + GeneratedAt(), textLeft, 114, 9.5, false, PdfColor.FromBytes(203, 213, 225));
        return 164;
    }

    /// <summary>
    /// The band starts 16 points above y and the title 10 above it. The returned y is 25 further
    /// down: for y 164 the band spans 148 to 174, the title sits at 154 and the next row at 189.
    /// </summary>
    private static double DrawSectionHeader(PdfCanvas canvas, string title, double y)
    {
        canvas.FillRect(42, y - 16, 511, 26, PdfColor.Cloud);
        canvas.FillRect(42, y - 16, 6, 26, PdfColor.Amber);
        canvas.Text(title, 58, y - 10, 13, true, PdfColor.Slate);
        return y + 25;
    }

    /// <summary>
    /// y is passed by ref and advanced by 20, so callers can chain rows without tracking the
    /// spacing.
    /// </summary>
    private static void DrawTwoColumns(PdfCanvas canvas, string first, string second, ref double y, bool bold = false)
    {
        canvas.Text(first, Left, y, 12, bold);
        canvas.Text(second, RightColumn, y, 12, bold);
        y += 20;
    }

    private static void DrawFooter(PdfCanvas canvas)
    {
        // The rule spans x 42 to 553, the same width as the section bands (42 plus 511).
        canvas.Line(42, 770, 553, 770, PdfColor.FooterLine);
        canvas.TextCentered(DaltaRenBrand.PdfGuidanceLine1, 782, 8.2, PdfColor.FooterText);
        canvas.TextCentered(DaltaRenBrand.PdfGuidanceLine2, 793, 8.2, PdfColor.FooterText);
        canvas.TextCentered(DaltaRenBrand.ProgramName + "  -  " + DaltaRenBrand.Website + "  -  Email: contact@solarcalc.example", 811, 9, PdfColor.FooterText);
        canvas.TextCentered("Generated: " + GeneratedAt(), 825, 8.5, PdfColor.FooterMuted);
    }

    /// <summary>
    /// The en-US culture keeps day and month names in English whatever the user's culture is. Local
    /// time is used. The header and the footer each call this separately.
    /// </summary>
    private static string GeneratedAt() => DateTime.Now.ToString("dddd, dd MMMM yyyy - HH:mm:ss", System.Globalization.CultureInfo.GetCultureInfo("en-US"));
    /// <summary>
    /// An empty or null symbol falls back to "$", and the amount always gets two decimals unless it
    /// is whole.
    /// </summary>
    private static string Money(string symbol, double value) => (string.IsNullOrEmpty(symbol) ? "$" : symbol) + " " + DecimalText.Format(value, 2);

    private static string BuildPath(string name, string? folder)
    {
        // With no folder given, reports go to a DaltaRen subfolder of the temp directory, which is
        // created on demand.
        var directory = folder ?? Path.Combine(Path.GetTempPath(), "DaltaRen");
        Directory.CreateDirectory(directory);
        // Unix seconds give each save a different file name when saves happen in different
        // seconds.
        var stamp = DateTimeOffset.Now.ToUnixTimeSeconds();
        return Path.Combine(directory, $"{name}_{stamp}.pdf");
    }
}
