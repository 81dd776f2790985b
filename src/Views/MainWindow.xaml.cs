/*
 * Gathers the solar design inputs from NumericField controls, checks them with CalculationEngine
 * and opens the sizing, all-results, cost, activation, notice and help dialogs as modal children
 * of this window. The constructor registers each field in _fields under the key the validation
 * reports, so errors returned by CalculationEngine.ValidateMain land on the matching field. The
 * energy panel works apart from that path: it checks only load power and usage hours, keeps its
 * last result in two nullable fields and redraws it whenever texts are reapplied. On Windows build
 * 22000 or later the title bar gets dark-mode colours through the DWM API once the native handle
 * exists.
 */
using DaltaRen.Desktop.Controls;
using DaltaRen.Desktop.Core;
using DaltaRen.Desktop.Services;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace DaltaRen.Desktop.Views;

public partial class MainWindow : DaltaRenWindow
{
    /// <summary>
    /// DWM window attribute identifiers handed to DwmSetWindowAttribute by SetCaptionAttribute.
    /// </summary>
    private const int DwmaUseImmersiveDarkMode = 20;
    private const int DwmaCaptionColor = 35;
    private const int DwmaTextColor = 36;

    /// <summary>
    /// Maps validation keys to their controls; Validate and ClearErrors work only through this map,
    /// so a field left out of it never shows a validation error or receives focus.
    /// </summary>
    private readonly Dictionary<string, NumericField> _fields = new();
    /// <summary>
    /// Last successful energy demand in Wh and its system voltage; both stay null until
    /// CalculateEnergy_Click succeeds, and RefreshEnergyBox hides the result box while either one
    /// is null.
    /// </summary>
    private double? _calculatedEnergy;
    private double? _calculatedVoltage;

    [DllImport("dwmapi.dll", EntryPoint = "DwmSetWindowAttribute", ExactSpelling = true)]
    private static extern int DwmSetWindowAttribute(nint handle, int attribute, ref int value, int valueSize);

    public MainWindow()
    {
        InitializeComponent();
        SetupLanguageSelector(LanguageBox);
        LowestCostButton.Visibility = Edition.HasLowestCost ? Visibility.Visible : Visibility.Collapsed;
        // Each key must equal the key CalculationEngine.ValidateMain reports for that input,
        // otherwise Validate drops the message for it.
        _fields["loadPower"] = LoadPowerField;
        _fields["usageHours"] = UsageHoursField;
        _fields["inverterEfficiency"] = InverterEfficiencyField;
        _fields["pvdcMaximum"] = PvdcMaximumField;
        _fields["pvdcMinimum"] = PvdcMinimumField;
        _fields["batteryCapacity"] = BatteryCapacityField;
        _fields["batteryVoltage"] = BatteryVoltageField;
        _fields["batteryEfficiency"] = BatteryEfficiencyField;
        _fields["batteryDOD"] = BatteryDodField;
        _fields["panelCapacity"] = PanelCapacityField;
        _fields["panelVoltage"] = PanelVoltageField;
        _fields["panelEnvironmentFactor"] = PanelEnvironmentField;
        _fields["peakSunHours"] = PeakSunHoursField;
        _fields["electricalEfficiency"] = ElectricalEfficiencyField;
        _fields["chargingCoverageTarget"] = ChargingCoverageField;
        // Clears any error shown under the minimum whenever the maximum is edited, because the
        // PVDC order error shown there depends on the two values together.
        PvdcMaximumField.ValueEdited += (_, _) => PvdcMinimumField.Error = "";
    }

    private void MainWindow_SourceInitialized(object sender, EventArgs e)
    {
        // Leaves the system-drawn title bar alone before build 22000 and in high-contrast mode.
        // The window handle exists from SourceInitialized onward, which is why the styling runs in
        // this handler.
        if (!OperatingSystem.IsWindowsVersionAtLeast(10, 0, 22000, 0) || SystemParameters.HighContrast) return;
        var handle = new WindowInteropHelper(this).Handle;
        SetCaptionAttribute(handle, DwmaUseImmersiveDarkMode, 1);
        SetCaptionAttribute(handle, DwmaCaptionColor, ColorRef(16, 26, 43));
        SetCaptionAttribute(handle, DwmaTextColor, ColorRef(232, 239, 249));
    }

    /// <summary>
    /// Packs the channels in Win32 COLORREF order with red in the low byte: ColorRef(1, 2, 3) gives
    /// 1 + 2×256 + 3×65536 = 197121.
    /// </summary>
    private static int ColorRef(byte red, byte green, byte blue) => red | green << 8 | blue << 16;

    private static void SetCaptionAttribute(nint handle, int attribute, int value)
    {
        // The value goes by reference because the native call reads it through a pointer, with
        // sizeof(int) as the size it reads.
        DwmSetWindowAttribute(handle, attribute, ref value, sizeof(int));
    }

    /// <summary>
    /// Sets every visible string from the current UI language; RefreshEnergyBox at the end rewrites
    /// the energy lines so an existing result follows a language change.
    /// </summary>
    protected override void ApplyTexts()
    {
        Title = T("appTitle");
        HeaderTitle.Text = T("appTitle");
        LoadCard.Title = T("loadData");
        LoadPowerField.Label = T("powerW");
        UsageHoursField.Label = T("usageHours");
        CalculateEnergyButton.Content = T("calculateEnergy");
        InverterCard.Title = T("inverterSpecifications");
        InverterEfficiencyField.Label = T("inverterEfficiency");
        PvdcMaximumField.Label = T("pvdcMaximum");
        PvdcMinimumField.Label = T("pvdcMinimum");
        BatteryCard.Title = T("batterySetup");
        BatteryCapacityField.Label = T("capacityAh");
        BatteryVoltageField.Label = T("voltageV");
        BatteryEfficiencyField.Label = T("batteryEfficiency");
        BatteryDodField.Label = T("dodAvailable");
        PanelCard.Title = T("solarPanels");
        PanelCapacityField.Label = T("panelPmax");
        PanelVoltageField.Label = T("panelVmp");
        PanelEnvironmentField.Label = T("environmentFactor");
        EnvironmentCard.Title = T("environmentLosses");
        PeakSunHoursField.Label = T("peakSunHours");
        ElectricalEfficiencyField.Label = T("electricalEfficiency");
        ChargingCoverageField.Label = T("chargingCoverageTarget");
        ActionsTitle.Text = T("calculations");
        MinimumButton.Content = T("minimumRequirements");
        MaximumButton.Content = T("maximumRequirements");
        LowestCostButton.Content = T("lowestCost");
        AllResultsButton.Content = T("allResults");
        PrintButton.Content = T("printResults");
        LicenseButton.ToolTip = T("activateProgram");
        RefreshEnergyBox();
    }

    private DesignInputs ReadInputs() => new()
    {
        LoadPower = LoadPowerField.Value, UsageHours = UsageHoursField.Value, InverterEfficiency = InverterEfficiencyField.Value,
        PvdcMaximum = PvdcMaximumField.Value, PvdcMinimum = PvdcMinimumField.Value,
        BatteryCapacity = BatteryCapacityField.Value, BatteryVoltage = BatteryVoltageField.Value,
        BatteryEfficiency = BatteryEfficiencyField.Value, BatteryDOD = BatteryDodField.Value,
        PanelCapacity = PanelCapacityField.Value, PanelVoltage = PanelVoltageField.Value,
        PanelEnvironmentFactor = PanelEnvironmentField.Value, PeakSunHours = PeakSunHoursField.Value,
        ElectricalEfficiency = ElectricalEfficiencyField.Value, ChargingCoverageTarget = ChargingCoverageField.Value
    };

    private void ClearErrors() { foreach (var f in _fields.Values) f.Error = ""; }

    private bool Validate()
    {
        // Old messages are cleared first so a field that is now valid loses its earlier error.
        ClearErrors();
        var errors = CalculationEngine.ValidateMain(ReadInputs(), UiLanguage);
        foreach (var (key, message) in errors)
            if (_fields.TryGetValue(key, out var field)) field.Error = message;
        if (errors.Count > 0)
        {
            // Focus goes to the first key in ordinal order, not the first field on screen; for
            // example batteryCapacity precedes loadPower. A key with no control in _fields still
            // fails validation but shows nothing and takes no focus.
            var first = errors.Keys.OrderBy(k => k, StringComparer.Ordinal).First();
            if (_fields.TryGetValue(first, out var focus)) focus.Focus();
            return false;
        }
        return true;
    }

    private void CalculateEnergy_Click(object sender, RoutedEventArgs e)
    {
        var load = DecimalText.Parse(LoadPowerField.Value);
        // The pattern is not > 0 also catches a null parse result, so unparseable text, zero and
        // negatives all stop here; empty text gets the required message, anything else
        // greaterThanZero.
        if (load is not > 0)
        {
            LoadPowerField.Error = string.IsNullOrEmpty(LoadPowerField.Value) ? T("required") : T("greaterThanZero");
            LoadPowerField.Focus();
            return;
        }
        var hours = DecimalText.Parse(UsageHoursField.Value);
        if (hours is not > 0)
        {
            UsageHoursField.Error = string.IsNullOrEmpty(UsageHoursField.Value) ? T("required") : T("greaterThanZero");
            UsageHoursField.Focus();
            return;
        }
        // Both errors are cleared only once both values have passed.
        LoadPowerField.Error = "";
        UsageHoursField.Error = "";
        // Energy is watts times hours, for example 500 W × 4 h = 2000 Wh; the voltage is then
        // derived from that energy by CalculationEngine.
        _calculatedEnergy = load.Value * hours.Value;
        _calculatedVoltage = CalculationEngine.SystemVoltage(_calculatedEnergy.Value);
        RefreshEnergyBox();
    }

    private void RefreshEnergyBox()
    {
        if (_calculatedEnergy is not { } e || _calculatedVoltage is not { } v)
        {
            EnergyResultBox.Visibility = Visibility.Collapsed;
            return;
        }
        // Both lines use DecimalText.Format with two decimals and the label in the current
        // language.
        EnergyText.Text = $"{T("energyDemand")}: {DecimalText.Format(e, 2)} Wh";
        VoltageText.Text = $"{T("systemVoltage")}: {DecimalText.Format(v, 2)} V";
        EnergyResultBox.Visibility = Visibility.Visible;
    }

    private void Minimum_Click(object sender, RoutedEventArgs e) => Calculate(SizingMode.Minimum);
    private void Maximum_Click(object sender, RoutedEventArgs e) => Calculate(SizingMode.Maximum);

    private void Calculate(SizingMode mode)
    {
        // Validation runs before the inputs are read; an exception from the engine or the result
        // window is reported through ShowError instead of escaping the click handler.
        if (!Validate()) return;
        try
        {
            var result = CalculationEngine.CalculateSizing(ReadInputs(), mode, UiLanguage);
            new SizingResultWindow(result) { Owner = this }.ShowDialog();
        }
        catch (Exception ex) { ShowError(ex); }
    }

    private void AllResults_Click(object sender, RoutedEventArgs e)
    {
        if (!Validate()) return;
        try
        {
            // One read of the inputs feeds both the engine and the window, so the window shows
            // exactly the values that were calculated.
            var inputs = ReadInputs();
            var results = CalculationEngine.CalculateAll(inputs, UiLanguage);
            new AllResultsWindow(inputs, results) { Owner = this }.ShowDialog();
        }
        catch (Exception ex) { ShowError(ex); }
    }

    private void LowestCost_Click(object sender, RoutedEventArgs e)
    {
        // No validation runs here; whatever ConstantsIfComplete returns is stored in the shared
        // State and also handed to the cost window.
        State.TransferredConstants = CalculationEngine.ConstantsIfComplete(ReadInputs());
        new CostAnalysisWindow(State.TransferredConstants) { Owner = this }.ShowDialog();
    }

    private void Info_Click(object sender, RoutedEventArgs e)
    {
        // The notice state is reopened before the notice window is shown.
        State.ReopenMethodologyNotice();
        new MethodologyNoticeWindow { Owner = this }.ShowDialog();
    }

    private void License_Click(object sender, RoutedEventArgs e)
    {
        // An activation for the current edition only brings a warning; otherwise the activation
        // dialog opens centred on this window with an empty string argument.
        if (TrialManager.Record.IsActivatedForCurrentEdition)
        {
            ShowWarning(T("licenseAlreadyActivated"));
            return;
        }
        new ActivationWindow("") { Owner = this, WindowStartupLocation = WindowStartupLocation.CenterOwner }.ShowDialog();
    }

    /// <summary>
    /// Each help button opens HelpAdviceWindow for its own section with this window as owner.
    /// </summary>
    private void InverterHelp_Requested(object sender, RoutedEventArgs e) => HelpAdviceWindow.Show(this, HelpTopic.Inverter);
    private void BatteryHelp_Requested(object sender, RoutedEventArgs e) => HelpAdviceWindow.Show(this, HelpTopic.Battery);
    private void PanelHelp_Requested(object sender, RoutedEventArgs e) => HelpAdviceWindow.Show(this, HelpTopic.Panels);
    private void EnvironmentHelp_Requested(object sender, RoutedEventArgs e) => HelpAdviceWindow.Show(this, HelpTopic.Environment);
}
