/*
 * Holds the data passed between input, calculation and display in solar-and-battery sizing.
 * DesignInputs keeps every field as typed text, SystemConstants holds the parsed numbers, and
 * SizingResult, paired as minimum and maximum in AllSizingResults, carries the computed counts and
 * energies. PanelOption and BatteryOption are editable rows whose setters go through the inherited
 * Set. CostPanel and CostBattery carry a selected size with its numbers parsed, and a
 * LowestCostRequest bundles these with the constants and limits. The resulting LowestCostResult,
 * together with a currency and text descriptions, forms a CostReportContext. DaltaRenException
 * separates validation failures from the case where no combination qualifies.
 */
namespace DaltaRen.Desktop.Core;

// ----- Raw inputs (text as typed by the user) -------------------------------

/// <summary>Raw design inputs exactly as typed.</summary>
public sealed class DesignInputs
{
    public string LoadPower { get; set; } = "";
    public string UsageHours { get; set; } = "";
    public string InverterEfficiency { get; set; } = "";
    public string PvdcMaximum { get; set; } = "";
    public string PvdcMinimum { get; set; } = "";
    public string BatteryCapacity { get; set; } = "";
    public string BatteryVoltage { get; set; } = "";
    public string BatteryEfficiency { get; set; } = "";
    public string BatteryDOD { get; set; } = "";
    public string PanelCapacity { get; set; } = "";
    public string PanelVoltage { get; set; } = "";
    public string PanelEnvironmentFactor { get; set; } = "";
    public string PeakSunHours { get; set; } = "";
    public string ElectricalEfficiency { get; set; } = "";
    public string ChargingCoverageTarget { get; set; } = "";

    /// <summary>
    /// MemberwiseClone makes a shallow copy, but every member is an immutable string, so setting a
    /// property on the copy leaves the original unchanged.
    /// </summary>
    public DesignInputs Clone() => (DesignInputs)MemberwiseClone();
}

// ----- Parsed constants -----------------------------------------------------

/// <summary>The parsed numeric constants a calculation needs.</summary>
public sealed class SystemConstants
{
    public double LoadPower { get; init; }
    public double UsageHours { get; init; }
    public double TotalPower { get; init; }
    public double SystemVoltage { get; init; }
    public double InverterEfficiency { get; init; }
    public double PvdcMinimum { get; init; }
    public double PvdcMaximum { get; init; }
    public double BatteryEfficiency { get; init; }
    public double PeakSunHours { get; init; }
    public double PanelEnvironmentFactor { get; init; }
    public double ElectricalEfficiency { get; init; }
    /// <summary>
    /// The battery and panel values from here down are nullable, unlike the fields above, so any
    /// code reading them must handle null.
    /// </summary>
    public int? BatteryCapacity { get; init; }
    public double? BatteryVoltage { get; init; }
    public double? BatteryDOD { get; init; }
    public int? PanelCapacity { get; init; }
    public double? PanelVoltage { get; init; }
}

// ----- Results --------------------------------------------------------------

public sealed class SizingResult
{
    public SizingMode Mode { get; init; }
    public double TotalEnergyRequired { get; init; }
    public double SystemVoltage { get; init; }
    public int BatteriesInSeries { get; init; }
    public int BatteryLinesParallel { get; init; }
    public int TotalBatteries { get; init; }
    public double EnergyDrawnFromBatteries { get; init; }
    public double EnergyDeliveredToLoad { get; init; }
    public double LoadEnergyCoverageFactor { get; init; }
    public int PanelsInSeries { get; init; }
    public int PanelLinesParallel { get; init; }
    public int TotalPanels { get; init; }
    public double HarvestedSolarEnergy { get; init; }
    public double ChargingCoverageFactor { get; init; }
}

/// <summary>
/// Both properties default to null! and are init-only, so creating the object without setting them
/// leaves nulls behind a non-nullable type.
/// </summary>
public sealed class AllSizingResults
{
    public SizingResult Minimum { get; init; } = null!;
    public SizingResult Maximum { get; init; } = null!;
}

// ----- Options (selectable cells) -------------------------------------------

public sealed class PanelOption : Observable
{
    private bool _isSelected;
    private string _voltage = "";
    private string _price = "";

    /// <summary>
    /// Writes the backing fields directly instead of going through the properties, so construction
    /// does not pass through Set.
    /// </summary>
    public PanelOption(int capacityWatts, bool isSelected = false, string voltage = "", string price = "")
    {
        CapacityWatts = capacityWatts;
        _isSelected = isSelected;
        _voltage = voltage;
        _price = price;
    }

    /// <summary>
    /// The capacity is fixed once constructed; Title formats it, so 450 becomes "450 W".
    /// </summary>
    public int CapacityWatts { get; }
    public string Title => $"{CapacityWatts} W";

    public bool IsSelected { get => _isSelected; set => Set(ref _isSelected, value); }
    /// <summary>
    /// Voltage and price stay as typed text here; the parsed numbers live in CostPanel.
    /// </summary>
    public string Voltage { get => _voltage; set => Set(ref _voltage, value); }
    public string Price { get => _price; set => Set(ref _price, value); }
}

/// <summary>
/// Works like PanelOption with an extra DOD text field; Title turns 200 into "200 Ah".
/// </summary>
public sealed class BatteryOption : Observable
{
    private bool _isSelected;
    private string _voltage = "";
    private string _dod = "";
    private string _price = "";

    /// <summary>
    /// Assigns the fields directly, as the panel constructor does, so construction does not pass
    /// through Set.
    /// </summary>
    public BatteryOption(int capacityAh, bool isSelected = false, string voltage = "", string dod = "", string price = "")
    {
        CapacityAh = capacityAh;
        _isSelected = isSelected;
        _voltage = voltage;
        _dod = dod;
        _price = price;
    }

    /// <summary>
    /// Capacity is fixed after construction; only selection, voltage, DOD and price can be edited.
    /// </summary>
    public int CapacityAh { get; }
    public string Title => $"{CapacityAh} Ah";

    public bool IsSelected { get => _isSelected; set => Set(ref _isSelected, value); }
    public string Voltage { get => _voltage; set => Set(ref _voltage, value); }
    public string DOD { get => _dod; set => Set(ref _dod, value); }
    public string Price { get => _price; set => Set(ref _price, value); }
}

// ----- Lowest-cost request/result -------------------------------------------

/// <summary>A selected panel size with its parsed voltage and unit price.</summary>
public sealed record CostPanel(int CapacityWatts, double Voltage, double Price);

/// <summary>A selected battery size with its parsed voltage, depth of discharge and unit price.</summary>
public sealed record CostBattery(int CapacityAh, double Voltage, double DOD, double Price);

/// <summary>
/// Panels and Batteries default to empty lists, while Constants defaults to null! and must be
/// supplied at creation. Each nullable limit sits beside the enum that selects its control mode.
/// </summary>
public sealed class LowestCostRequest
{
    public double InstallationCostPerPanel { get; init; }
    public IReadOnlyList<CostPanel> Panels { get; init; } = new List<CostPanel>();
    public IReadOnlyList<CostBattery> Batteries { get; init; } = new List<CostBattery>();
    public SystemConstants Constants { get; init; } = null!;
    public LoadEnergyCoverageControl LoadEnergyCoverageControl { get; init; }
    public double? MinimumLoadEnergyCoverage { get; init; }
    public double? MaximumLoadEnergyCoverage { get; init; }
    public ChargingCoverageControl ChargingCoverageControl { get; init; }
    public double? CustomMinimumChargingCoverage { get; init; }
    /// <summary>
    /// AvailableArea and OnePanelArea are nullable, so code reading them must handle a missing
    /// value.
    /// </summary>
    public AreaControl AreaControl { get; init; }
    public double? AvailableArea { get; init; }
    public double? OnePanelArea { get; init; }
}

/// <summary>
/// Every field except UsedArea and AreaUtilizationPercent is a plain value; those two are nullable
/// and may be left unset.
/// </summary>
public sealed class LowestCostResult
{
    public double MinimumCost { get; init; }
    public double TotalPower { get; init; }
    public double SystemVoltage { get; init; }
    public int PanelCapacity { get; init; }
    public double PanelVoltage { get; init; }
    public double PanelUnitPrice { get; init; }
    public int PanelsInSeries { get; init; }
    public int PanelLinesParallel { get; init; }
    public int TotalPanels { get; init; }
    public int BatteryCapacity { get; init; }
    public double BatteryVoltage { get; init; }
    public double BatteryDOD { get; init; }
    public double BatteryUnitPrice { get; init; }
    public int BatteriesInSeries { get; init; }
    public int BatteryLinesParallel { get; init; }
    public int TotalBatteries { get; init; }
    public double ChargingCoverageFactor { get; init; }
    public double LoadEnergyCoverageFactor { get; init; }
    public double? UsedArea { get; init; }
    public double? AreaUtilizationPercent { get; init; }
    public BatterySizingMethod SizingMethod { get; init; }
}

// ----- Currency / cost-report context ---------------------------------------

public sealed class CurrencyOption
{
    public string CountryCode { get; init; } = "";
    public string CountryName { get; init; } = "";
    public string CurrencyName { get; init; } = "";
    public string CurrencyCode { get; init; } = "";
    public string Symbol { get; init; } = "";

    /// <summary>
    /// Joins country and currency codes, so the fallback gives "US_USD". Two countries sharing a
    /// currency still get distinct ids.
    /// </summary>
    public string Id => CountryCode + "_" + CurrencyCode;
    /// <summary>
    /// The symbol is left out when it matches the code, ignoring case. The fallback gives "US
    /// Dollar • USD • $", but a symbol of "usd" would give "US Dollar • USD".
    /// </summary>
    public string Details => string.Equals(Symbol, CurrencyCode, StringComparison.OrdinalIgnoreCase)
        ? CurrencyName + " • " + CurrencyCode
        : CurrencyName + " • " + CurrencyCode + " • " + Symbol;
    /// <summary>
    /// For the fallback this reads "United States — USD ($)".
    /// </summary>
    public string ReportLabel => $"{CountryName} — {CurrencyCode} ({Symbol})";

    /// <summary>
    /// The expression body builds a new instance on every read, so two reads are never the same
    /// reference.
    /// </summary>
    public static CurrencyOption Fallback => new()
    {
        CountryCode = "US", CountryName = "United States", CurrencyName = "US Dollar", CurrencyCode = "USD", Symbol = "$",
    };
}

public sealed class CostReportContext
{
    public double InstallationCostPerPanel { get; init; }
    /// <summary>
    /// A context created without a currency reports in the US-dollar fallback.
    /// </summary>
    public CurrencyOption Currency { get; init; } = CurrencyOption.Fallback;
    public SystemConstants Constants { get; init; } = null!;
    public string LoadCoverageDescription { get; init; } = "";
    public string ChargingCoverageDescription { get; init; } = "";
    public string AreaDescription { get; init; } = "";
    /// <summary>
    /// Result and Constants default to null!, so both must be set at creation.
    /// </summary>
    public LowestCostResult Result { get; init; } = null!;
}

/// <summary>Calculation failures are user-facing; this distinguishes a validation problem from a merely "no eligible combination" one.</summary>
public class DaltaRenException : Exception
{
    /// <summary>
    /// True only for instances made by NoResults.
    /// </summary>
    public bool IsNoResults { get; }

    /// <summary>
    /// The constructor is private, so instances come only from the two factory methods below.
    /// </summary>
    private DaltaRenException(string message, bool isNoResults) : base(message) => IsNoResults = isNoResults;
    public static DaltaRenException Validation(string message) => new(message, false);
    /// <summary>
    /// The message is looked up under the "noResults" key in the given language, while Validation
    /// uses its message text as passed.
    /// </summary>
    public static DaltaRenException NoResults(AppLanguage language) => new(L10n.T("noResults", language), true);
}
