/*
 * Sizes an off-grid solar system (battery bank and panel array) from the user's form entries, and
 * searches catalogues of panels and batteries for the cheapest workable pair. ValidateMain turns
 * the raw text fields into a map of localized messages keyed by field name. CalculateSizing reruns
 * that check and throws on the first message before any arithmetic, so both it and CalculateAll
 * accept only fully valid input. ConstantsIfComplete builds a SystemConstants record, and
 * CalculateLowestCost takes such a record with catalogue lists and applies its own range checks.
 * SystemVoltage is the shared rule that fixes the bank voltage from daily energy in every path.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DaltaRen.Desktop.Core;

public static class CalculationEngine
{
    /// <summary>
    /// Picks the bank voltage from daily energy (load × hours), with each bound inclusive: 1000
    /// gives 12, 1500 gives 24, and 2500 gives 48.
    /// </summary>
    public static double SystemVoltage(double totalEnergy)
    {
        if (totalEnergy <= 1000) return 12;
        if (totalEnergy <= 2000) return 24;
        return 48;
    }

    /// <summary>
    /// Returns one localized message per failing field, keyed by the same names used in the
    /// dictionary below; an empty result means every field passed. Later cross-field checks
    /// overwrite an earlier message for the same key, so each key carries at most the last error
    /// found.
    /// </summary>
    public static Dictionary<string, string> ValidateMain(DesignInputs inputs, AppLanguage language)
    {
        var values = new Dictionary<string, string>
        {
            ["loadPower"] = inputs.LoadPower,
            ["usageHours"] = inputs.UsageHours,
            ["inverterEfficiency"] = inputs.InverterEfficiency,
            ["pvdcMaximum"] = inputs.PvdcMaximum,
            ["pvdcMinimum"] = inputs.PvdcMinimum,
            ["batteryCapacity"] = inputs.BatteryCapacity,
            ["batteryVoltage"] = inputs.BatteryVoltage,
            ["batteryEfficiency"] = inputs.BatteryEfficiency,
            ["batteryDOD"] = inputs.BatteryDOD,
            ["panelCapacity"] = inputs.PanelCapacity,
            ["panelVoltage"] = inputs.PanelVoltage,
            ["panelEnvironmentFactor"] = inputs.PanelEnvironmentFactor,
            ["peakSunHours"] = inputs.PeakSunHours,
            ["electricalEfficiency"] = inputs.ElectricalEfficiency,
            ["chargingCoverageTarget"] = inputs.ChargingCoverageTarget
        };
        // These keys are ratios and must fall in (0, 1]; for example, 0.85 passes and 85 fails
        // with betweenZeroAndOne.
        var fractions = new HashSet<string> { "inverterEfficiency", "batteryEfficiency", "batteryDOD", "panelEnvironmentFactor", "electricalEfficiency" };
        var errors = new Dictionary<string, string>();
        foreach (var (key, raw) in values)
        {
            // Null or empty text gets only the "required" message; the numeric checks are skipped
            // for that key.
            if (string.IsNullOrEmpty(raw)) { errors[key] = L10n.T("required", language); continue; }
            var value = DecimalText.Parse(raw);
            // Only the first failing rule in this chain is recorded: unparsable first, then
            // non-positive, then above 1 for the ratio keys.
            if (value is null) errors[key] = L10n.T("validNumber", language);
            else if (value <= 0) errors[key] = L10n.T("greaterThanZero", language);
            else if (fractions.Contains(key) && value > 1) errors[key] = L10n.T("betweenZeroAndOne", language);
        }
        // Runs even when either bound already failed the per-field check, so pvdcOrder can replace
        // an earlier greaterThanZero message on pvdcMinimum.
        var minimumPvdc = DecimalText.Parse(inputs.PvdcMinimum);
        var maximumPvdc = DecimalText.Parse(inputs.PvdcMaximum);
        if (minimumPvdc is not null && maximumPvdc is not null && minimumPvdc >= maximumPvdc)
            errors["pvdcMinimum"] = L10n.T("pvdcOrder", language);
        var voltage = DecimalText.Parse(inputs.BatteryVoltage);
        if (voltage is not null)
        {
            // Exact equality on the parsed number, so 12.5 or 24.0001 is rejected with
            // batteryVoltageOptions.
            if (voltage is not (12 or 24 or 48))
                errors["batteryVoltage"] = L10n.T("batteryVoltageOptions", language);
            else
            {
                var load = DecimalText.Parse(inputs.LoadPower);
                var hours = DecimalText.Parse(inputs.UsageHours);
                // The battery may not exceed the bank voltage. For example, load 300 and hours 5
                // give 1500, which maps to 24, so a 48 V battery is flagged. The check is skipped
                // when load or hours does not parse.
                if (load is not null && hours is not null && voltage > SystemVoltage(load.Value * hours.Value))
                    errors["batteryVoltage"] = L10n.T("batteryVoltageSystem", language);
            }
        }
        var target = DecimalText.Parse(inputs.ChargingCoverageTarget);
        // The charging target must cover at least the energy drawn each day; for example, 0.8
        // replaces any earlier message with chargingAtLeastOne.
        if (target is not null && target < 1) errors["chargingCoverageTarget"] = L10n.T("chargingAtLeastOne", language);
        return errors;
    }

    /// <summary>
    /// Returns null, without messages, unless every value the cost search needs parses and is in
    /// range. The battery and panel entries are optional: an unusable entry becomes null in the
    /// record instead of blocking it.
    /// </summary>
    public static SystemConstants? ConstantsIfComplete(DesignInputs inputs)
    {
        var load = DecimalText.Parse(inputs.LoadPower);
        var hours = DecimalText.Parse(inputs.UsageHours);
        var efficiency = DecimalText.Parse(inputs.InverterEfficiency);
        var minimumPvdc = DecimalText.Parse(inputs.PvdcMinimum);
        var maximumPvdc = DecimalText.Parse(inputs.PvdcMaximum);
        var batteryEfficiency = DecimalText.Parse(inputs.BatteryEfficiency);
        var sunHours = DecimalText.Parse(inputs.PeakSunHours);
        var environmentFactor = DecimalText.Parse(inputs.PanelEnvironmentFactor);
        var electricalEfficiency = DecimalText.Parse(inputs.ElectricalEfficiency);
        // The pattern "is not > 0" is also true for null, so each of these clauses rejects both a
        // missing value and a non-positive one.
        if (load is not > 0 || hours is not > 0 || efficiency is not > 0 || efficiency > 1 || minimumPvdc is not > 0 ||
            maximumPvdc is null || maximumPvdc <= minimumPvdc || batteryEfficiency is not > 0 || batteryEfficiency > 1 ||
            sunHours is not > 0 || environmentFactor is not > 0 || environmentFactor > 1 || electricalEfficiency is not > 0 || electricalEfficiency > 1)
            return null;
        var totalPower = load.Value * hours.Value;
        var batteryCapacity = DecimalText.Parse(inputs.BatteryCapacity);
        // Kept only when it is a positive whole number: 100 stays 100, while 100.5 or 0 becomes
        // null.
        var integerBatteryCapacity = batteryCapacity is > 0 && Math.Round(batteryCapacity.Value) == batteryCapacity.Value
            ? (int?)batteryCapacity.Value : null;
        var batteryVoltage = DecimalText.Parse(inputs.BatteryVoltage);
        // The DOD is kept only inside (0, 1]; for example, 0.5 is kept and 1.2 becomes null.
        var batteryDod = DecimalText.Parse(inputs.BatteryDOD) is > 0 and <= 1
            ? DecimalText.Parse(inputs.BatteryDOD) : null;
        var panelCapacity = DecimalText.Parse(inputs.PanelCapacity);
        var integerPanelCapacity = panelCapacity is > 0 && Math.Round(panelCapacity.Value) == panelCapacity.Value
            ? (int?)panelCapacity.Value : null;
        var panelVoltage = DecimalText.Parse(inputs.PanelVoltage);
        return new SystemConstants
        {
            LoadPower = load.Value, UsageHours = hours.Value, TotalPower = totalPower,
            SystemVoltage = SystemVoltage(totalPower), InverterEfficiency = efficiency.Value,
            PvdcMinimum = minimumPvdc.Value, PvdcMaximum = maximumPvdc.Value,
            BatteryEfficiency = batteryEfficiency.Value, PeakSunHours = sunHours.Value,
            PanelEnvironmentFactor = environmentFactor.Value, ElectricalEfficiency = electricalEfficiency.Value,
            BatteryCapacity = integerBatteryCapacity,
            BatteryVoltage = batteryVoltage is 12 or 24 or 48 ? batteryVoltage : null,
            BatteryDOD = batteryDod,
            PanelCapacity = integerPanelCapacity, PanelVoltage = panelVoltage is > 0 ? panelVoltage : null
        };
    }

    /// <summary>
    /// Sizes one design in the given mode, where Minimum truncates the battery line count and any
    /// other mode rounds it up. Every problem surfaces as a thrown DaltaRenException, never as a
    /// return value.
    /// </summary>
    public static SizingResult CalculateSizing(DesignInputs inputs, SizingMode mode, AppLanguage language)
    {
        var errors = ValidateMain(inputs, language);
        // Sorting the keys ordinally makes the reported message stable: batteryCapacity sorts
        // before loadPower, so a failure in batteryCapacity is shown first.
        if (errors.Count > 0)
            throw DaltaRenException.Validation(errors.OrderBy(e => e.Key, StringComparer.Ordinal).First().Value);
        var load = DecimalText.Parse(inputs.LoadPower);
        var hours = DecimalText.Parse(inputs.UsageHours);
        var efficiency = DecimalText.Parse(inputs.InverterEfficiency);
        var batteryEfficiency = DecimalText.Parse(inputs.BatteryEfficiency);
        var capacity = DecimalText.Parse(inputs.BatteryCapacity);
        var voltage = DecimalText.Parse(inputs.BatteryVoltage);
        var dod = DecimalText.Parse(inputs.BatteryDOD);
        var sunHours = DecimalText.Parse(inputs.PeakSunHours);
        var environmentFactor = DecimalText.Parse(inputs.PanelEnvironmentFactor);
        var electricalEfficiency = DecimalText.Parse(inputs.ElectricalEfficiency);
        var panelVoltage = DecimalText.Parse(inputs.PanelVoltage);
        var panelCapacity = DecimalText.Parse(inputs.PanelCapacity);
        var maximum = DecimalText.Parse(inputs.PvdcMaximum);
        var minimum = DecimalText.Parse(inputs.PvdcMinimum);
        var target = DecimalText.Parse(inputs.ChargingCoverageTarget);
        // Every field must have parsed before the arithmetic below reads .Value from it.
        if (load is null || hours is null || efficiency is null || batteryEfficiency is null || capacity is null ||
            voltage is null || dod is null || sunHours is null || environmentFactor is null || electricalEfficiency is null ||
            panelVoltage is null || panelCapacity is null || maximum is null || minimum is null || target is null)
            throw DaltaRenException.Validation(L10n.T("enterAllValues", language));
        var totalEnergy = load.Value * hours.Value;
        var systemVoltage = SystemVoltage(totalEnergy);
        if (voltage.Value > systemVoltage)
            throw DaltaRenException.Validation(L10n.T("batteryVoltageSystem", language));
        // Series count is bank voltage over battery voltage; for example, 48 / 12 gives 4, and 24
        // / 48 truncates to 0 and is rejected on the next line.
        var batteriesInSeries = (int)(systemVoltage / voltage.Value);
        if (batteriesInSeries < 1 || Math.Abs(batteriesInSeries * voltage.Value - systemVoltage) >= 0.0000001)
            throw DaltaRenException.Validation(L10n.T("batteryVoltageDividesSystem", language));
        // Daily energy divided by the usable energy of one parallel line. For example, 2000 / (0.9
        // × 0.9 × 100 × 24 × 0.5) = 2000 / 972 ≈ 2.06, which gives 2 lines in Minimum mode and 3
        // otherwise.
        var rawBatteryLines = totalEnergy / (efficiency.Value * batteryEfficiency.Value * capacity.Value * systemVoltage * dod.Value);
        var batteryLines = mode == SizingMode.Minimum ? (int)rawBatteryLines : (int)Math.Ceiling(rawBatteryLines);
        // Keeps at least one line; a raw value of 0.4 truncates to 0 in Minimum mode and is raised
        // to 1.
        batteryLines = Math.Max(1, batteryLines);
        var totalBatteries = batteryLines * batteriesInSeries;
        // Energy the bank supplies at its depth of discharge. For example, 12 V × 4 batteries ×
        // 100 Ah × 0.5 = 2400; only inverter efficiency is then applied, giving 2160 delivered and
        // coverage 2160 / 2000 = 1.08.
        var drawn = voltage.Value * totalBatteries * capacity.Value * dod.Value;
        var delivered = drawn * efficiency.Value;
        var coverage = delivered / totalEnergy;
        // The string voltage must stay 20% inside the controller limits. For example, a minimum of
        // 100 and a maximum of 450 allow 120 to 360, so 40 V panels need 3 to 9 per string.
        var requiredVoltage = 1.2 * minimum.Value;
        var allowedVoltage = 0.8 * maximum.Value;
        var minPanels = (int)Math.Ceiling(requiredVoltage / panelVoltage.Value);
        var maxPanels = (int)Math.Floor(allowedVoltage / panelVoltage.Value);
        if (minPanels < 1 || minPanels > maxPanels)
            throw DaltaRenException.Validation(L10n.T("correctedPvdcEmpty", language));
        // panelFactor is one panel's daily yield before electrical losses: 5 sun hours × 300 W ×
        // 0.8 = 1200, or 1080 after an electrical efficiency of 0.9.
        var panelFactor = sunHours.Value * panelCapacity.Value * environmentFactor.Value;
        var panelOutput = panelFactor * electricalEfficiency.Value;
        if (panelFactor <= 0 || panelOutput <= 0)
            throw DaltaRenException.Validation(L10n.T("positiveSolarValues", language));
        // minLines is really the smallest panel count that meets the target, for example ceil(1 ×
        // 2400 / 1080) = 3. endLine bounds how many parallel strings are tried: ceil(3 / 3) + 1 =
        // 2.
        var minLines = Math.Max(1, (int)Math.Ceiling(target.Value * drawn / panelOutput));
        var endLine = Math.Max(1, (int)Math.Ceiling((double)minLines / minPanels) + 1);
        var chosenPanels = 0; var chosenLines = 0; double harvested = 0; double chargingCoverage = 0;
        // Fewest parallel strings are tried first, then the shortest string within that count, and
        // the first match wins. With the numbers above, 1 string of 3 panels harvests 3600, and
        // 3600 × 0.9 / 2400 = 1.35 meets the target, so the search stops at once.
        for (var line = 1; line <= endLine && chosenPanels == 0; line++)
            for (var n = minPanels; n <= maxPanels; n++)
            {
                var total = line * n;
                var harvestedCandidate = total * panelFactor;
                var candidateCoverage = harvestedCandidate * electricalEfficiency.Value / drawn;
                if (candidateCoverage >= target.Value)
                {
                    chosenPanels = n; chosenLines = line; harvested = harvestedCandidate; chargingCoverage = candidateCoverage;
                    break;
                }
            }
        // Thrown when no string length within the voltage window reaches the target in up to
        // endLine parallel strings.
        if (chosenPanels == 0 || chosenLines == 0) throw DaltaRenException.NoResults(language);
        return new SizingResult
        {
            Mode = mode, TotalEnergyRequired = totalEnergy, SystemVoltage = systemVoltage,
            BatteriesInSeries = batteriesInSeries, BatteryLinesParallel = batteryLines, TotalBatteries = totalBatteries,
            EnergyDrawnFromBatteries = drawn, EnergyDeliveredToLoad = delivered, LoadEnergyCoverageFactor = coverage,
            PanelsInSeries = chosenPanels, PanelLinesParallel = chosenLines, TotalPanels = chosenPanels * chosenLines,
            HarvestedSolarEnergy = harvested, ChargingCoverageFactor = chargingCoverage
        };
    }

    /// <summary>
    /// Runs the full validation and sizing twice; an exception from either mode propagates, so no
    /// partial result is returned.
    /// </summary>
    public static AllSizingResults CalculateAll(DesignInputs inputs, AppLanguage language) =>
        new()
        {
            Minimum = CalculateSizing(inputs, SizingMode.Minimum, language),
            Maximum = CalculateSizing(inputs, SizingMode.Maximum, language)
        };

    /// <summary>
    /// Finds the cheapest catalogue pairing for already-parsed constants, such as those from
    /// ConstantsIfComplete. Invalid settings throw, while each panel/battery pair that cannot work
    /// is skipped. If no pair survives, NoResults is thrown.
    /// </summary>
    public static LowestCostResult CalculateLowestCost(LowestCostRequest request, AppLanguage language)
    {
        var c = request.Constants;
        if (c.LoadPower <= 0 || c.UsageHours <= 0 || c.TotalPower <= 0 || c.SystemVoltage <= 0)
            throw DaltaRenException.Validation(L10n.T("positiveBaseValues", language));
        if (c.InverterEfficiency <= 0 || c.InverterEfficiency > 1 || c.BatteryEfficiency <= 0 || c.BatteryEfficiency > 1 ||
            c.PanelEnvironmentFactor <= 0 || c.PanelEnvironmentFactor > 1 || c.ElectricalEfficiency <= 0 || c.ElectricalEfficiency > 1 || c.PeakSunHours <= 0)
            throw DaltaRenException.Validation(L10n.T("checkEfficiencies", language));
        if (c.PvdcMaximum <= c.PvdcMinimum || c.PvdcMinimum <= 0)
            throw DaltaRenException.Validation(L10n.T("pvdcOrder", language));
        if (request.InstallationCostPerPanel < 0)
            throw DaltaRenException.Validation(L10n.T("installationNonNegative", language));
        if (request.Panels.Count == 0) throw DaltaRenException.Validation(L10n.T("selectPanel", language));
        if (request.Batteries.Count == 0) throw DaltaRenException.Validation(L10n.T("selectBattery", language));
        foreach (var panel in request.Panels)
            if (panel.Voltage <= 0 || panel.Price <= 0)
                throw DaltaRenException.Validation(L10n.T("panelPriceVoltage", language));
        foreach (var battery in request.Batteries)
        {
            if (battery.Voltage is not (12 or 24 or 48))
                throw DaltaRenException.Validation(L10n.T("batteryVoltageOptions", language));
            if (battery.DOD is <= 0 or > 1)
                throw DaltaRenException.Validation(L10n.T("batteryDodRange", language));
            if (battery.Price <= 0)
                throw DaltaRenException.Validation(L10n.T("batteryPrice", language));
        }
        double minimumCoverage, requiredCoverage;
        // AtLeastOne keeps any bank with coverage of 1 or more and no upper bound. A custom range
        // needs 0 < minimum < maximum, and coverage must lie inside it with both ends included.
        if (request.LoadEnergyCoverageControl == LoadEnergyCoverageControl.AtLeastOne)
        {
            minimumCoverage = 1; requiredCoverage = double.PositiveInfinity;
        }
        else
        {
            var minimum = request.MinimumLoadEnergyCoverage;
            var maximum = request.MaximumLoadEnergyCoverage;
            if (minimum is null or <= 0 || maximum is null || maximum <= minimum)
                throw DaltaRenException.Validation(L10n.T("loadCoverageRange", language));
            minimumCoverage = minimum.Value; requiredCoverage = maximum.Value;
        }
        double requiredChargingCoverage;
        if (request.ChargingCoverageControl == ChargingCoverageControl.AtLeastOne)
            requiredChargingCoverage = 1;
        else
        {
            var value = request.CustomMinimumChargingCoverage;
            // A custom charging target below 1 is rejected the same way as in ValidateMain.
            if (value is null or < 1) throw DaltaRenException.Validation(L10n.T("chargingAtLeastOne", language));
            requiredChargingCoverage = value.Value;
        }
        double? availableArea, onePanelArea;
        // With unlimited area, neither the used area nor the utilization is reported for any
        // candidate.
        if (request.AreaControl == AreaControl.Unlimited) { availableArea = null; onePanelArea = null; }
        else
        {
            if (request.AvailableArea is null or <= 0 || request.OnePanelArea is null or <= 0)
                throw DaltaRenException.Validation(L10n.T("positiveArea", language));
            availableArea = request.AvailableArea; onePanelArea = request.OnePanelArea;
        }
        // The voltage window is checked once for all panels; a panel whose own string range is
        // empty is skipped silently further down.
        var requiredVoltage = 1.2 * c.PvdcMinimum;
        var allowedVoltage = 0.8 * c.PvdcMaximum;
        if (requiredVoltage > allowedVoltage)
            throw DaltaRenException.Validation(L10n.T("correctedPvdcEmpty", language));
        var floorCandidates = new List<LowestCostResult>();
        var ceilingCandidates = new List<LowestCostResult>();
        foreach (var panel in request.Panels)
        {
            var minimumPanels = (int)Math.Ceiling(requiredVoltage / panel.Voltage);
            var maximumPanels = (int)Math.Floor(allowedVoltage / panel.Voltage);
            if (minimumPanels < 1 || minimumPanels > maximumPanels) continue;
            foreach (var battery in request.Batteries)
            {
                // Unlike CalculateSizing, a battery rated above the bank voltage is skipped rather
                // than raising an error.
                if (c.SystemVoltage < battery.Voltage) continue;
                var batteriesInSeries = (int)(c.SystemVoltage / battery.Voltage);
                if (batteriesInSeries < 1 || Math.Abs(batteriesInSeries * battery.Voltage - c.SystemVoltage) > 0.0000001) continue;
                // The same line formula as CalculateSizing, with both rounding choices tried. A
                // whole-number value such as 3.0 yields 3 lines for both, so the same pairing
                // appears in both candidate lists.
                var rawLines = c.TotalPower / (c.InverterEfficiency * c.BatteryEfficiency * battery.CapacityAh * c.SystemVoltage * battery.DOD);
                (BatterySizingMethod, int)[] methods =
                {
                    (BatterySizingMethod.Floor, Math.Max(1, (int)rawLines)),
                    (BatterySizingMethod.Ceiling, Math.Max(1, (int)Math.Ceiling(rawLines)))
                };
                foreach (var (method, batteryLines) in methods)
                {
                    var totalBatteries = batteryLines * batteriesInSeries;
                    var drawn = battery.Voltage * totalBatteries * battery.CapacityAh * battery.DOD;
                    var delivered = drawn * c.InverterEfficiency;
                    var coverage = delivered / c.TotalPower;
                    if (coverage < minimumCoverage || coverage > requiredCoverage) continue;
                    // Electrical efficiency is folded in here, so harvested / drawn below equals
                    // the charging coverage CalculateSizing computes.
                    var panelFactor = c.PeakSunHours * panel.CapacityWatts * c.PanelEnvironmentFactor * c.ElectricalEfficiency;
                    if (panelFactor <= 0 || drawn <= 0) continue;
                    // Same panel-count estimate and string search as CalculateSizing, using the
                    // charging target from the request.
                    var minLines = Math.Max(1, (int)Math.Ceiling(requiredChargingCoverage * drawn / panelFactor));
                    var endLine = Math.Max(1, (int)Math.Ceiling((double)minLines / minimumPanels) + 1);
                    var chosenPanels = 0; var chosenLines = 0; double chargingCoverage = 0;
                    for (var line = 1; line <= endLine && chosenPanels == 0; line++)
                        for (var n = minimumPanels; n <= maximumPanels; n++)
                        {
                            var total = line * n;
                            var harvestedCandidate = total * panelFactor;
                            var candidateCoverage = harvestedCandidate / drawn;
                            if (candidateCoverage >= requiredChargingCoverage)
                            {
                                chosenPanels = n; chosenLines = line; chargingCoverage = candidateCoverage;
                                break;
                            }
                        }
                    if (chosenPanels == 0 || chosenLines == 0) continue;
                    var totalPanels = chosenPanels * chosenLines;
                    // With area limited, both area values are set, so usedArea and areaPercent are
                    // always filled; 30 panels × 2 m² on 80 m² give 60 m² and 75%.
                    double? usedArea = onePanelArea is null ? null : totalPanels * onePanelArea.Value;
                    double? areaPercent = usedArea is null || availableArea is null ? null : usedArea.Value * 100 / availableArea.Value;
                    // Using exactly the available area is still allowed; only a larger area is
                    // rejected.
                    if (availableArea is not null && usedArea is not null && usedArea > availableArea) continue;
                    // Installation is charged per panel only. For example, 6 batteries at 200 plus
                    // 3 panels at (150 + 50) give 1200 + 600 = 1800.
                    var cost = battery.Price * totalBatteries + (panel.Price + request.InstallationCostPerPanel) * totalPanels;
                    var result = new LowestCostResult
                    {
                        MinimumCost = cost, TotalPower = c.TotalPower, SystemVoltage = c.SystemVoltage,
                        PanelCapacity = panel.CapacityWatts, PanelVoltage = panel.Voltage, PanelUnitPrice = panel.Price,
                        PanelsInSeries = chosenPanels, PanelLinesParallel = chosenLines, TotalPanels = totalPanels,
                        BatteryCapacity = battery.CapacityAh, BatteryVoltage = battery.Voltage, BatteryDOD = battery.DOD,
                        BatteryUnitPrice = battery.Price, BatteriesInSeries = batteriesInSeries, BatteryLinesParallel = batteryLines,
                        TotalBatteries = totalBatteries, ChargingCoverageFactor = chargingCoverage,
                        LoadEnergyCoverageFactor = coverage, UsedArea = usedArea, AreaUtilizationPercent = areaPercent,
                        SizingMethod = method
                    };
                    if (method == BatterySizingMethod.Ceiling) ceilingCandidates.Add(result);
                    else floorCandidates.Add(result);
                }
            }
        }
        // The best candidate is found separately for each rounding method, then the cheaper one is
        // kept, and a cost tie goes to the rounded-up result.
        var ceilingBest = SelectBest(ceilingCandidates);
        var floorBest = SelectBest(floorCandidates);
        if (ceilingBest == null && floorBest == null) throw DaltaRenException.NoResults(language);
        else if (floorBest == null) return ceilingBest;
        else if (ceilingBest == null) return floorBest;
        return ceilingBest.MinimumCost <= floorBest.MinimumCost ? ceilingBest : floorBest;
    }

    /// <summary>
    /// Costs within 1e-7 of the minimum count as equal; ties go to fewer batteries, then fewer
    /// panels. Any tie still left keeps the first candidate in input order, which follows the panel
    /// list first and then the battery list.
    /// </summary>
    internal static LowestCostResult? SelectBest(List<LowestCostResult> candidates)
    {
        if (candidates.Count == 0) return null;
        var minimum = candidates.Min(r => r.MinimumCost);
        return candidates.Where(r => Math.Abs(r.MinimumCost - minimum) < 0.0000001)
            .OrderBy(r => r.TotalBatteries).ThenBy(r => r.TotalPanels).First();
    }
}
