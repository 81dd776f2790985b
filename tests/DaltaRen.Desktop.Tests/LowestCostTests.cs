/*
 * Checks the lowest-cost search. It tries each candidate battery at the floor and at the ceiling
 * of the needed parallel lines, adds panels until charging coverage is met, and applies the
 * coverage and area limits. It keeps the cheapest system, breaking ties by fewer batteries, then
 * fewer panels. It also checks which bad requests are reported as input errors and which as an
 * empty search.
 */
using DaltaRen.Desktop.Core;

namespace DaltaRen.Desktop.Tests;

/// <summary>
/// On the main form of SizingTests: 3000 Wh at 48 V, 4 batteries of 12 V in series. A 200 Ah
/// battery needs 0.77 lines (floor and ceiling both 1: 4 batteries, 4800 Wh drawn); a 100 Ah one
/// 1.54 (floor 1: coverage 0.72; ceiling 2: 8 batteries, coverage 1.44). A 400 W, 40 V panel gives
/// 1440 Wh, so 4800 Wh drawn needs 4 panels for a charging coverage of at least 1.
/// </summary>
public class LowestCostTests
{
    /// <summary>
    /// Built once from the complete main-form inputs, so the null-forgiving operator holds.
    /// </summary>
    private static readonly SystemConstants Constants = CalculationEngine.ConstantsIfComplete(SizingTests.Inputs())!;
    /// <summary>
    /// 400 W, 40 V, priced 120.
    /// </summary>
    private static readonly CostPanel Panel = new(400, 40, 120);

    /// <summary>
    /// Takes only the overrides set on `with`. Anything left unset falls back to zero installation
    /// cost, "at least one" for both coverages, and unlimited area.
    /// </summary>
    private static LowestCostResult Lowest(CostBattery[] batteries, LowestCostRequest? with = null) =>
        CalculationEngine.CalculateLowestCost(new LowestCostRequest
        {
            Constants = Constants,
            Panels = [Panel],
            Batteries = batteries,
            InstallationCostPerPanel = with?.InstallationCostPerPanel ?? 0,
            LoadEnergyCoverageControl = with?.LoadEnergyCoverageControl ?? LoadEnergyCoverageControl.AtLeastOne,
            MinimumLoadEnergyCoverage = with?.MinimumLoadEnergyCoverage,
            MaximumLoadEnergyCoverage = with?.MaximumLoadEnergyCoverage,
            ChargingCoverageControl = with?.ChargingCoverageControl ?? ChargingCoverageControl.AtLeastOne,
            CustomMinimumChargingCoverage = with?.CustomMinimumChargingCoverage,
            AreaControl = with?.AreaControl ?? AreaControl.Unlimited,
            AvailableArea = with?.AvailableArea,
            OnePanelArea = with?.OnePanelArea,
        }, AppLanguage.English);

    [Fact]
    public void MainFormPrefillsTheCostForm()
    {
        var constants = CalculationEngine.ConstantsIfComplete(SizingTests.Inputs());
        Assert.NotNull(constants);
        Assert.Equal((3000, 48), (constants.TotalPower, constants.SystemVoltage));
        Assert.Equal((100, 12.0, 0.5), (constants.BatteryCapacity, constants.BatteryVoltage, constants.BatteryDOD));
        Assert.Equal((400, 40.0), (constants.PanelCapacity, constants.PanelVoltage));

        // A non-integer panel capacity and an unoffered battery voltage only clear their own
        // constants, and the rest stays usable.
        var partial = SizingTests.Inputs();
        partial.PanelCapacity = "400.5";
        partial.BatteryVoltage = "36";
        constants = CalculationEngine.ConstantsIfComplete(partial);
        Assert.NotNull(constants);
        Assert.Null(constants.PanelCapacity);
        Assert.Null(constants.BatteryVoltage);

        // A maximum of 90 falls below the minimum of 100, and this inconsistency voids the whole
        // set.
        partial.PvdcMaximum = "90";
        Assert.Null(CalculationEngine.ConstantsIfComplete(partial));
    }

    [Fact]
    public void CheapestSystemWins()
    {
        var result = Lowest([new CostBattery(200, 12, 0.5, 300), new CostBattery(100, 12, 0.5, 140)],
            new LowestCostRequest { InstallationCostPerPanel = 10 });

        // 8 × 140 + 4 × (120 + 10) = 1640 beats 4 × 300 + 520 = 1720.
        Assert.Equal(1640, result.MinimumCost, 6);
        // The 100 Ah battery needs 1.54 lines, and the ceiling of 2 lines holds 8 batteries. The
        // 4800 Wh they give needs 4 panels in one series line.
        Assert.Equal((100, 8, 2), (result.BatteryCapacity, result.TotalBatteries, result.BatteryLinesParallel));
        Assert.Equal((4, 1, 4), (result.PanelsInSeries, result.PanelLinesParallel, result.TotalPanels));
        Assert.Equal(BatterySizingMethod.Ceiling, result.SizingMethod);
        Assert.Null(result.UsedArea);
    }

    [Fact]
    public void TiesGoToFewestBatteriesThenToCeiling()
    {
        // Both cost 1680: 4 × 300 + 480 and 8 × 150 + 480.
        var result = Lowest([new CostBattery(100, 12, 0.5, 150), new CostBattery(200, 12, 0.5, 300)]);
        Assert.Equal((200, 4), (result.BatteryCapacity, result.TotalBatteries));
        // For 200 Ah, floor and ceiling both give 1 line, so the tie between identical systems
        // resolves to Ceiling.
        Assert.Equal(BatterySizingMethod.Ceiling, result.SizingMethod);

        // Equal costs fall to fewer batteries, then to fewer panels. The 100.5 entry loses on cost
        // despite having only 2 batteries, so cost is compared first.
        var candidates = new List<LowestCostResult>
        {
            new() { MinimumCost = 100, TotalBatteries = 4, TotalPanels = 6 },
            new() { MinimumCost = 100, TotalBatteries = 4, TotalPanels = 5 },
            new() { MinimumCost = 100.5, TotalBatteries = 2, TotalPanels = 2 },
        };
        Assert.Same(candidates[1], CalculationEngine.SelectBest(candidates));
    }

    [Fact]
    public void LoadCoverageRangeKeepsOnlySystemsInside()
    {
        // With a 0.5–1 range, the 100 Ah ceiling (coverage 1.44) falls outside and only the floor
        // remains.
        var result = Lowest([new CostBattery(100, 12, 0.5, 140)], new LowestCostRequest
        {
            LoadEnergyCoverageControl = LoadEnergyCoverageControl.Range,
            MinimumLoadEnergyCoverage = 0.5,
            MaximumLoadEnergyCoverage = 1,
        });

        // Only the floor (coverage 0.72) is inside; its 2400 Wh needs 3 panels.
        Assert.Equal(BatterySizingMethod.Floor, result.SizingMethod);
        Assert.Equal(0.72, result.LoadEnergyCoverageFactor, 6);
        Assert.Equal((4, 3), (result.TotalBatteries, result.TotalPanels));

        // A range whose minimum equals its maximum is refused with its own message, not reported
        // as an empty result.
        var error = Assert.Throws<DaltaRenException>(() => Lowest([new CostBattery(100, 12, 0.5, 140)], new LowestCostRequest
        {
            LoadEnergyCoverageControl = LoadEnergyCoverageControl.Range,
            MinimumLoadEnergyCoverage = 1,
            MaximumLoadEnergyCoverage = 1,
        }));
        Assert.Equal(L10n.T("loadCoverageRange", AppLanguage.English), error.Message);
    }

    [Fact]
    public void CustomChargingMinimumAddsPanels()
    {
        // 1.5 × 4800 / 1440 = 5 panels.
        var result = Lowest([new CostBattery(200, 12, 0.5, 300)], new LowestCostRequest
        {
            ChargingCoverageControl = ChargingCoverageControl.CustomMinimum,
            CustomMinimumChargingCoverage = 1.5,
        });
        // Five panels give 5 × 1440 / 4800 = 1.5.
        Assert.Equal((5, 1.5), (result.TotalPanels, result.ChargingCoverageFactor));

        // A custom charging minimum below 1 is refused outright.
        var error = Assert.Throws<DaltaRenException>(() => Lowest([new CostBattery(200, 12, 0.5, 300)], new LowestCostRequest
        {
            ChargingCoverageControl = ChargingCoverageControl.CustomMinimum,
            CustomMinimumChargingCoverage = 0.9,
        }));
        Assert.Equal(L10n.T("chargingAtLeastOne", AppLanguage.English), error.Message);
    }

    [Fact]
    public void AreaLimitDropsLayoutsThatDoNotFit()
    {
        var battery = new CostBattery(200, 12, 0.5, 300);
        // Four panels of 2 m² use 8 of the 10 m², which is 80 %.
        var result = Lowest([battery], new LowestCostRequest { AreaControl = AreaControl.Limited, AvailableArea = 10, OnePanelArea = 2 });
        Assert.Equal(8, result.UsedArea);
        Assert.Equal(80, result.AreaUtilizationPercent);

        // Seven m² fits only 3 panels, but 4 are needed, so no layout survives.
        var error = Assert.Throws<DaltaRenException>(() =>
            Lowest([battery], new LowestCostRequest { AreaControl = AreaControl.Limited, AvailableArea = 7, OnePanelArea = 2 }));
        Assert.True(error.IsNoResults);
        Assert.Equal(L10n.T("noResults", AppLanguage.English), error.Message);
    }

    [Fact]
    public void NothingToChooseIsReported()
    {
        // 100 W for 5 h is a 12 V system: a 24 V battery is skipped, leaving nothing.
        var small = SizingTests.Inputs();
        small.LoadPower = "100";
        small.UsageHours = "5";
        // The request is built directly here, so the request's own defaults apply instead of the
        // helper's.
        var error = Assert.Throws<DaltaRenException>(() => CalculationEngine.CalculateLowestCost(new LowestCostRequest
        {
            Constants = CalculationEngine.ConstantsIfComplete(small)!,
            Panels = [Panel],
            Batteries = [new CostBattery(200, 24, 0.5, 300)],
        }, AppLanguage.English));
        Assert.True(error.IsNoResults);

        // An empty battery list and an unoffered voltage are input errors, so IsNoResults stays
        // false for them, unlike an empty search.
        error = Assert.Throws<DaltaRenException>(() => Lowest([]));
        Assert.Equal(L10n.T("selectBattery", AppLanguage.English), error.Message);
        error = Assert.Throws<DaltaRenException>(() => Lowest([new CostBattery(200, 36, 0.5, 300)]));
        Assert.Equal(L10n.T("batteryVoltageOptions", AppLanguage.English), error.Message);
        Assert.False(error.IsNoResults);
    }
}
