/*
 * Checks the main sizing. The total energy picks the system voltage, battery lines are truncated
 * in Minimum mode and rounded up in Maximum, and panels are added until the charging target is
 * met. Inputs() is the shared form used here and by the cost and report tests. Validation is also
 * checked: each error sits on its field, and the first error by key order is the one thrown. Typed
 * text with Arabic-Indic digits or decimal commas is parsed as numbers.
 */
using DaltaRen.Desktop.Core;

namespace DaltaRen.Desktop.Tests;

public class SizingTests
{
    /// <summary>
    /// 500 W for 6 h is 3000 Wh, so 48 V and four 12 V batteries in series; 100 Ah strings give
    /// 3000 / (0.9 × 0.9 × 100 × 48 × 0.5) ≈ 1.54 parallel lines; 40 V panels fit 3 to 8 in series
    /// in 120–320 V, each giving 5 × 400 × 0.8 = 1600 Wh before electrical losses.
    /// </summary>
    internal static DesignInputs Inputs() => new()
    {
        LoadPower = "500", UsageHours = "6", InverterEfficiency = "0.9", PvdcMaximum = "400", PvdcMinimum = "100",
        BatteryCapacity = "100", BatteryVoltage = "12", BatteryEfficiency = "0.9", BatteryDOD = "0.5",
        PanelCapacity = "400", PanelVoltage = "40", PanelEnvironmentFactor = "0.8", PeakSunHours = "5",
        ElectricalEfficiency = "0.9", ChargingCoverageTarget = "1.1",
    };

    [Fact]
    public void EnergyDemandPicksTheSystemVoltage()
    {
        // The thresholds shown: 1000 Wh gives 12 V, just above 1000 up to 2000 gives 24 V, and
        // 3000 gives 48 V.
        Assert.Equal(48, CalculationEngine.SystemVoltage(500 * 6));
        Assert.Equal(12, CalculationEngine.SystemVoltage(1000));
        Assert.Equal(24, CalculationEngine.SystemVoltage(1000.5));
        Assert.Equal(24, CalculationEngine.SystemVoltage(2000));
    }

    [Fact]
    public void MinimumTruncatesBatteryLinesAndTakesFewestPanels()
    {
        var result = CalculationEngine.CalculateSizing(Inputs(), SizingMode.Minimum, AppLanguage.English);

        Assert.Equal(3000, result.TotalEnergyRequired);
        Assert.Equal(48, result.SystemVoltage);
        // The 1.54 lines are truncated to 1. Four batteries hold 4 × 100 × 12 = 4800 Wh, and half
        // of that (DOD 0.5) is the 2400 Wh drawn. At 0.9 efficiency that delivers 2160 Wh, which
        // is 0.72 of 3000.
        Assert.Equal((4, 1, 4), (result.BatteriesInSeries, result.BatteryLinesParallel, result.TotalBatteries));
        Assert.Equal(2400, result.EnergyDrawnFromBatteries, 6);
        Assert.Equal(2160, result.EnergyDeliveredToLoad, 6);
        Assert.Equal(0.72, result.LoadEnergyCoverageFactor, 6);
        // 3 panels give 3 × 1440 / 2400 = 1.8, the first count to reach 1.1.
        Assert.Equal((3, 1, 3), (result.PanelsInSeries, result.PanelLinesParallel, result.TotalPanels));
        // Three panels × 1600 Wh = 4800 Wh before losses; after the 0.9 electrical efficiency,
        // each gives 1440.
        Assert.Equal(4800, result.HarvestedSolarEnergy, 6);
        Assert.Equal(1.8, result.ChargingCoverageFactor, 6);
    }

    [Fact]
    public void MaximumRoundsBatteryLinesUp()
    {
        var result = CalculationEngine.CalculateSizing(Inputs(), SizingMode.Maximum, AppLanguage.English);

        // Two lines hold 8 batteries: 4800 Wh drawn, 4320 Wh delivered, 4320 / 3000 = 1.44.
        Assert.Equal((2, 8), (result.BatteryLinesParallel, result.TotalBatteries));
        Assert.Equal(1.44, result.LoadEnergyCoverageFactor, 6);
        // 4800 Wh drawn needs 4 × 1440 / 4800 = 1.2 ≥ 1.1.
        Assert.Equal((4, 1, 4), (result.PanelsInSeries, result.PanelLinesParallel, result.TotalPanels));
        Assert.Equal(1.2, result.ChargingCoverageFactor, 6);
    }

    [Fact]
    public void AllResultsHoldMinimumBesideMaximum()
    {
        var all = CalculationEngine.CalculateAll(Inputs(), AppLanguage.English);

        Assert.Equal(SizingMode.Minimum, all.Minimum.Mode);
        Assert.Equal(SizingMode.Maximum, all.Maximum.Mode);
        Assert.Equal((4, 8), (all.Minimum.TotalBatteries, all.Maximum.TotalBatteries));
    }

    [Fact]
    public void SizingRejectsWhatCannotBeBuilt()
    {
        var tooHigh = Inputs();
        // A 350 V panel cannot fit even once in the 120–320 V window.
        tooHigh.PanelVoltage = "350";
        var error = Assert.Throws<DaltaRenException>(() => CalculationEngine.CalculateSizing(tooHigh, SizingMode.Minimum, AppLanguage.English));
        Assert.Equal(L10n.T("correctedPvdcEmpty", AppLanguage.English), error.Message);
        Assert.False(error.IsNoResults);

        // The blank hours alone would give "required", but the batteryDOD error sorts first.
        var invalid = Inputs();
        invalid.UsageHours = "";
        invalid.BatteryDOD = "2";
        // The first error by key order is the one thrown.
        error = Assert.Throws<DaltaRenException>(() => CalculationEngine.CalculateSizing(invalid, SizingMode.Maximum, AppLanguage.French));
        Assert.Equal(L10n.T("betweenZeroAndOne", AppLanguage.French), error.Message);
    }

    [Fact]
    public void ValidationPutsEachMessageOnItsField()
    {
        var inputs = Inputs();
        inputs.LoadPower = "";
        inputs.UsageHours = "abc";
        inputs.PeakSunHours = "0";
        inputs.InverterEfficiency = "1.2";
        // A minimum equal to the 400 V maximum breaks the order.
        inputs.PvdcMinimum = "400";
        inputs.ChargingCoverageTarget = "0.9";

        var errors = CalculationEngine.ValidateMain(inputs, AppLanguage.English);

        Assert.Equal(L10n.T("required", AppLanguage.English), errors["loadPower"]);
        Assert.Equal(L10n.T("validNumber", AppLanguage.English), errors["usageHours"]);
        Assert.Equal(L10n.T("greaterThanZero", AppLanguage.English), errors["peakSunHours"]);
        Assert.Equal(L10n.T("betweenZeroAndOne", AppLanguage.English), errors["inverterEfficiency"]);
        Assert.Equal(L10n.T("pvdcOrder", AppLanguage.English), errors["pvdcMinimum"]);
        Assert.Equal(L10n.T("chargingAtLeastOne", AppLanguage.English), errors["chargingCoverageTarget"]);
        // Exactly one error per changed field, and none from the others.
        Assert.Equal(6, errors.Count);
        Assert.Empty(CalculationEngine.ValidateMain(Inputs(), AppLanguage.English));
    }

    [Fact]
    public void BatteryVoltageMustBeOfferedAndFitTheSystem()
    {
        var odd = Inputs();
        odd.BatteryVoltage = "36";
        // 36 V is not among the offered battery voltages.
        Assert.Equal(L10n.T("batteryVoltageOptions", AppLanguage.Arabic), CalculationEngine.ValidateMain(odd, AppLanguage.Arabic)["batteryVoltage"]);

        // 100 W for 5 h is 500 Wh, a 12 V system: a 24 V battery cannot fit.
        var small = Inputs();
        small.LoadPower = "100";
        small.UsageHours = "5";
        small.BatteryVoltage = "24";
        Assert.Equal(L10n.T("batteryVoltageSystem", AppLanguage.English), CalculationEngine.ValidateMain(small, AppLanguage.English)["batteryVoltage"]);
    }

    [Fact]
    public void ArabicIndicDigitsAndDecimalCommasAreNumbers()
    {
        var inputs = Inputs();
        inputs.LoadPower = "٥٠٠";
        // A decimal comma and the Arabic decimal separator are both read as a decimal point.
        inputs.InverterEfficiency = "0,9";
        inputs.BatteryDOD = "٠٫٥";

        Assert.Empty(CalculationEngine.ValidateMain(inputs, AppLanguage.English));
        Assert.Equal(3000, CalculationEngine.CalculateSizing(inputs, SizingMode.Minimum, AppLanguage.English).TotalEnergyRequired);
    }

    [Fact]
    public void DecimalTextNormalizesTypedText()
    {
        // Arabic-Indic digits become ASCII and a comma becomes a point. A second point is dropped,
        // along with trailing letters. A leading minus is kept and gets a 0 before a bare point,
        // while a minus elsewhere is dropped. Text with no digits parses to null.
        Assert.Equal("12.5", DecimalText.Normalize("١٢,٥"));
        Assert.Equal("1.23", DecimalText.Normalize("1.2.3"));
        Assert.Equal("12", DecimalText.Normalize("12 kW"));
        Assert.Equal("-0.5", DecimalText.Normalize("-.5"));
        Assert.Equal("5", DecimalText.Normalize("5-"));
        Assert.Null(DecimalText.Parse("-"));
        Assert.Null(DecimalText.Parse("kW"));
        // A value within rounding of an integer prints as the integer, and others print with two
        // decimals.
        Assert.Equal("3", DecimalText.Format(3.0000000001));
        Assert.Equal("2.50", DecimalText.Format(2.5));
    }
}
