/*
 * A WPF window that collects the inputs for a lowest-cost solar design and passes them to
 * CalculationEngine.CalculateLowestCost. The inputs are load and efficiency values, lists of
 * candidate panels and batteries with voltage and price, optional coverage and area limits, and a
 * currency. The _panels and _batteries lists hold all row state. RenderPanels and RenderBatteries
 * discard and rebuild their rows from those lists, and the row handlers write edits back into the
 * options. Every edit ends in UpdateCalculateState, which runs FindMissingRequirement to enable
 * the Calculate button. Calculate_Click then re-parses everything, builds the request and shows
 * the result window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DaltaRen.Desktop.Controls;
using DaltaRen.Desktop.Core;
using DaltaRen.Desktop.Services;

namespace DaltaRen.Desktop.Views;

public partial class CostAnalysisWindow : DaltaRenWindow
{
    /// <summary>
    /// Default panel capacities in watts. They seed _panels unselected, and RestorePanels_Click
    /// re-adds any of them that are missing.
    /// </summary>
    private static readonly int[] DefaultPanels = [150, 200, 250, 300, 350, 400, 450, 500];
    /// <summary>
    /// Default battery capacities in amp-hours. They seed _batteries and are used the same way by
    /// RestoreBatteries_Click.
    /// </summary>
    private static readonly int[] DefaultBatteries = [100, 120, 150, 170, 200, 250, 300];

    /// <summary>
    /// The working panel list, kept in ascending CapacityWatts order by sorting after every insert.
    /// The add paths never insert a second option with a capacity already present.
    /// </summary>
    private readonly List<PanelOption> _panels = [];
    private readonly List<BatteryOption> _batteries = [];
    /// <summary>
    /// False until the first RebuildCurrencies call. That first call takes the initial option from
    /// State, and later calls keep the user's current choice.
    /// </summary>
    private bool _currencyInitialized;
    private IReadOnlyList<CurrencyOption> _currencies = [];
    /// <summary>
    /// Starts as the fallback so the price labels and headers have a symbol before the catalog is
    /// built in the Loaded handler.
    /// </summary>
    private CurrencyOption _selectedCurrency = CurrencyOption.Fallback;

    /// <summary>
    /// prefill may be null, in which case every default row starts unselected and the design fields
    /// keep their initial values.
    /// </summary>
    public CostAnalysisWindow(SystemConstants? prefill)
    {
        InitializeComponent();
        SetupLanguageSelector(LanguageBox);
        HeaderLogo.Source = EditionAssets.LogoForUi();
        AddPanelButton.Visibility = AddBatteryButton.Visibility = Edition.HasCustomComponents ? Visibility.Visible : Visibility.Collapsed;
        // Only fills the option lists here. No rows are rendered until the Loaded handler runs.
        BuildDefaults(prefill);
        PrefillFields(prefill);
        WatchFields();
        // On load the localized currency catalog is built first, so the rows rendered next show
        // the selected currency's symbol in their price labels.
        Loaded += (_, _) => { RebuildCurrencies(); RenderPanels(); RenderBatteries(); UpdateCalculateState(); };
        // A language switch rebuilds the currency list, whose names are localized, and re-renders
        // the rows so their field labels pick up the new texts, until the window is closed.
        EventHandler onLanguageChanged = (_, _) => { RebuildCurrencies(); RenderPanels(); RenderBatteries(); UpdateCalculateState(); };
        State.LanguageChanged += onLanguageChanged;
        // Unsubscribing on close keeps State from holding a reference to this window and from
        // re-rendering it after it is gone.
        Closed += (_, _) => State.LanguageChanged -= onLanguageChanged;
    }

    /// <summary>
    /// Seeds both lists with unselected defaults that have empty voltage, DOD and price, then
    /// selects or inserts the prefilled component. For example, a prefill of 380 W at 24 V matches
    /// no default, so a selected 380 W option is added and the sort places it between 350 and 400.
    /// </summary>
    private void BuildDefaults(SystemConstants? prefill)
    {
        _panels.AddRange(DefaultPanels.Select(watts => new PanelOption(watts, false, "", "")));
        _batteries.AddRange(DefaultBatteries.Select(ah => new BatteryOption(ah, false, "", "", "")));
        // A panel is preselected only when both capacity and voltage are present; if either is
        // null, no panel row is touched.
        if (prefill?.PanelCapacity is { } panelCapacity && prefill.PanelVoltage is { } voltage)
        {
            var existing = _panels.FirstOrDefault(p => p.CapacityWatts == panelCapacity);
            // An existing default row is reused rather than duplicated, which keeps capacities
            // unique in the list.
            if (existing is not null) { existing.IsSelected = true; existing.Voltage = DecimalText.Format(voltage, 2); }
            else { _panels.Add(new PanelOption(panelCapacity, true, DecimalText.Format(voltage, 2), "")); _panels.Sort((a, b) => a.CapacityWatts.CompareTo(b.CapacityWatts)); }
        }
        // A battery needs capacity, voltage and DOD all present before it is preselected.
        if (prefill?.BatteryCapacity is { } batteryCapacity && prefill.BatteryVoltage is { } batteryVoltage && prefill.BatteryDOD is { } dod)
        {
            var existing = _batteries.FirstOrDefault(b => b.CapacityAh == batteryCapacity);
            if (existing is not null) { existing.IsSelected = true; existing.Voltage = DecimalText.Format(batteryVoltage, 2); existing.DOD = DecimalText.Format(dod, 2); }
            else { _batteries.Add(new BatteryOption(batteryCapacity, true, DecimalText.Format(batteryVoltage, 2), DecimalText.Format(dod, 2), "")); _batteries.Sort((a, b) => a.CapacityAh.CompareTo(b.CapacityAh)); }
        }
    }

    /// <summary>
    /// Copies the nine design constants into their fields, each formatted with two decimals.
    /// Installation cost, coverage and area fields are left as they are.
    /// </summary>
    private void PrefillFields(SystemConstants? c)
    {
        if (c is null) return;
        LoadPowerField.Value = DecimalText.Format(c.LoadPower, 2);
        UsageHoursField.Value = DecimalText.Format(c.UsageHours, 2);
        InverterEfficiencyField.Value = DecimalText.Format(c.InverterEfficiency, 2);
        BatteryEfficiencyField.Value = DecimalText.Format(c.BatteryEfficiency, 2);
        PvdcMinimumField.Value = DecimalText.Format(c.PvdcMinimum, 2);
        PvdcMaximumField.Value = DecimalText.Format(c.PvdcMaximum, 2);
        PeakSunHoursField.Value = DecimalText.Format(c.PeakSunHours, 2);
        PanelEnvironmentField.Value = DecimalText.Format(c.PanelEnvironmentFactor, 2);
        ElectricalEfficiencyField.Value = DecimalText.Format(c.ElectricalEfficiency, 2);
    }

    /// <summary>
    /// Sets every localized static text. Price headers and the installation cost label append the
    /// current currency symbol, so they depend on _selectedCurrency at the time of the call.
    /// </summary>
    protected override void ApplyTexts()
    {
        Title = T("lowestCostTitle");
        HeaderTitle.Text = T("lowestCostTitle");
        CalculateButton.Content = T("calculateLowestCost");
        CurrencyPanel.ToolTip = T("selectedCurrency");
        ChangeCurrencyButton.Content = T("change");
        ChangeCurrencyButton.ToolTip = T("currencySaved");
        RequiredCard.Title = T("requiredDesignData");
        LoadPowerField.Label = T("powerW");
        UsageHoursField.Label = T("usageHours");
        InverterEfficiencyField.Label = T("inverterEfficiency");
        BatteryEfficiencyField.Label = T("batteryEfficiency");
        PvdcMinimumField.Label = T("pvdcMinimum");
        PvdcMaximumField.Label = T("pvdcMaximum");
        PeakSunHoursField.Label = T("peakSunHours");
        PanelEnvironmentField.Label = T("environmentFactor");
        ElectricalEfficiencyField.Label = T("electricalEfficiency");
        PanelsCard.Title = T("availablePanels");
        PanelsColumnCapacity.Text = T("panelPmax");
        PanelsColumnVoltage.Text = T("panelVmp");
        // The symbol is appended in parentheses, so a currency change must refresh this header
        // too, which RefreshCurrencyTexts does.
        PanelsColumnPrice.Text = T("unitPrice") + " (" + _selectedCurrency.Symbol + ")";
        AddPanelButton.Content = "+ " + T("addCustomPanel");
        RestorePanelsButton.Content = "↺ " + T("restoreDefaults");
        BatteriesCard.Title = T("availableBatteries");
        BatteriesColumnCapacity.Text = T("capacityAh");
        BatteriesColumnVoltage.Text = T("voltageV");
        BatteriesColumnDod.Text = T("dodAvailable");
        BatteriesColumnPrice.Text = T("unitPrice") + " (" + _selectedCurrency.Symbol + ")";
        AddBatteryButton.Content = "+ " + T("addCustomBattery");
        RestoreBatteriesButton.Content = "↺ " + T("restoreDefaults");
        InstallationCostField.Label = T("installationCost") + " (" + _selectedCurrency.Symbol + ")";
        LoadCoverageCard.Title = T("loadCoverageControl");
        LoadCoverageAtLeastOne.Content = T("requireAtLeastOne");
        LoadCoverageRange.Content = T("specifiedRange");
        MinimumLoadCoverageField.Label = T("minimum");
        MaximumLoadCoverageField.Label = T("maximum");
        ChargingCard.Title = T("chargingControl");
        ChargingAtLeastOne.Content = T("requireAtLeastOne");
        ChargingCustom.Content = T("customMinimum");
        MinimumChargingCoverageField.Label = T("minimum");
        AreaCard.Title = T("availableArea");
        AreaUnlimited.Content = T("unlimitedArea");
        AreaLimited.Content = T("limitedArea");
        AvailableAreaField.Label = T("availableArea");
        OnePanelAreaField.Label = T("onePanelArea");
        // Also updates the country name and details, which only change with the currency.
        RefreshCurrencyTexts();
    }

    /// <summary>
    /// Reloads the catalog in the UI language, which yields new option objects. It then restores
    /// the selection and re-renders both lists, because each row's price label embeds the symbol.
    /// </summary>
    private void RebuildCurrencies()
    {
        var previous = _selectedCurrency;
        _currencies = CurrencyCatalog.Options(UiLanguage);
        if (!_currencyInitialized)
        {
            // First run: the starting currency comes from CurrencyCatalog.InitialOption using
            // State.
            _selectedCurrency = CurrencyCatalog.InitialOption(_currencies, State);
            _currencyInitialized = true;
        }
        else
        {
            // Matched by country and currency codes rather than by reference, because the rebuilt
            // list holds new objects. If no option matches, it falls back to the initial option.
            _selectedCurrency = _currencies.FirstOrDefault(option =>
                option.CountryCode == previous.CountryCode && option.CurrencyCode == previous.CurrencyCode)
                ?? CurrencyCatalog.InitialOption(_currencies, State);
        }
        RefreshCurrencyTexts();
        RenderPanels();
        RenderBatteries();
    }

    /// <summary>
    /// Updates only the currency-dependent texts, so a currency change does not need a full
    /// ApplyTexts pass.
    /// </summary>
    private void RefreshCurrencyTexts()
    {
        CurrencyCountryText.Text = _selectedCurrency.CountryName;
        CurrencyDetailsText.Text = _selectedCurrency.Details;
        InstallationCostField.Label = T("installationCost") + " (" + _selectedCurrency.Symbol + ")";
        PanelsColumnPrice.Text = T("unitPrice") + " (" + _selectedCurrency.Symbol + ")";
        BatteriesColumnPrice.Text = T("unitPrice") + " (" + _selectedCurrency.Symbol + ")";
    }

    /// <summary>
    /// A null result from the picker means it was closed without a choice, and nothing changes. A
    /// chosen currency is saved through State.SaveCurrency.
    /// </summary>
    private void ChangeCurrency_Click(object sender, RoutedEventArgs e)
    {
        var selected = CurrencyPickerWindow.Pick(this, _currencies, _selectedCurrency.Id);
        if (selected is null) return;
        _selectedCurrency = selected;
        State.SaveCurrency(selected);
        // Only labels change: prices already typed keep their numbers and are not converted to the
        // new currency.
        RefreshCurrencyTexts();
        RenderPanels();
        RenderBatteries();
    }

    /// <summary>
    /// Rebuilds every panel row from _panels. The controls are throwaway; the state lives in each
    /// PanelOption, so rebuilding loses no entered values.
    /// </summary>
    private void RenderPanels()
    {
        PanelsList.Children.Clear();
        foreach (var panel in _panels)
        {
            var row = new Grid { Margin = new Thickness(0, 0, 0, 5) };
            // Column layout: 78 px checkbox, flexible voltage field, 6 px gap, flexible price
            // field, 26 px remove button.
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(78) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(6) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(26) });

            var check = new CheckBox { Content = $"{panel.CapacityWatts} W", IsChecked = panel.IsSelected, VerticalAlignment = VerticalAlignment.Center, Style = (Style)Application.Current.Resources["ThemedCheckBox"] };
            // Toggling rebuilds the whole list, so the row's fields pick up the new IsEnabled
            // value and the button state is rechecked.
            check.Checked += (_, _) => { panel.IsSelected = true; RenderPanels(); };
            check.Unchecked += (_, _) => { panel.IsSelected = false; RenderPanels(); };
            row.Children.Add(check);

            // Fields of an unselected row are disabled but keep their values, so selecting the row
            // again restores what was typed.
            var voltage = new NumericField { Label = T("panelVmp"), ShowLabel = false, Value = panel.Voltage, IsEnabled = panel.IsSelected };
            // An edit is written back to the option and revalidated without rebuilding the list.
            voltage.ValueEdited += (_, _) => { panel.Voltage = voltage.Value; UpdateCalculateState(); };
            Grid.SetColumn(voltage, 1);
            row.Children.Add(voltage);

            var price = new NumericField { Label = T("unitPrice") + " (" + _selectedCurrency.Symbol + ")", ShowLabel = false, Value = panel.Price, IsEnabled = panel.IsSelected };
            price.ValueEdited += (_, _) => { panel.Price = price.Value; UpdateCalculateState(); };
            Grid.SetColumn(price, 3);
            row.Children.Add(price);

            var remove = new Button { Style = (Style)Application.Current.Resources["RemoveButton"], VerticalAlignment = VerticalAlignment.Center };
            // Removes any row, default or custom. RestorePanels_Click can bring back defaults, but
            // only as new blank, unselected options.
            remove.Click += (_, _) => { _panels.Remove(panel); RenderPanels(); };
            Grid.SetColumn(remove, 4);
            row.Children.Add(remove);
            PanelsList.Children.Add(row);
        }
        // Runs after every rebuild because a selection or removal can change which requirement is
        // missing.
        UpdateCalculateState();
    }

    /// <summary>
    /// Same rebuild pattern as RenderPanels, with an extra DOD column. The columns are 82 px
    /// checkbox, voltage, 6 px gap, DOD, 6 px gap, price and a 26 px remove button.
    /// </summary>
    private void RenderBatteries()
    {
        BatteriesList.Children.Clear();
        foreach (var battery in _batteries)
        {
            var row = new Grid { Margin = new Thickness(0, 0, 0, 5) };
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(82) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(6) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(6) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(26) });

            var check = new CheckBox { Content = $"{battery.CapacityAh} Ah", IsChecked = battery.IsSelected, VerticalAlignment = VerticalAlignment.Center, Style = (Style)Application.Current.Resources["ThemedCheckBox"] };
            check.Checked += (_, _) => { battery.IsSelected = true; RenderBatteries(); };
            check.Unchecked += (_, _) => { battery.IsSelected = false; RenderBatteries(); };
            row.Children.Add(check);
            var voltage = new NumericField { Label = T("voltageV"), ShowLabel = false, Value = battery.Voltage, IsEnabled = battery.IsSelected };
            voltage.ValueEdited += (_, _) => { battery.Voltage = voltage.Value; UpdateCalculateState(); };
            Grid.SetColumn(voltage, 1);
            row.Children.Add(voltage);
            var dod = new NumericField { Label = T("dodAvailable"), ShowLabel = false, Value = battery.DOD, IsEnabled = battery.IsSelected };
            dod.ValueEdited += (_, _) => { battery.DOD = dod.Value; UpdateCalculateState(); };
            Grid.SetColumn(dod, 3);
            row.Children.Add(dod);
            var price = new NumericField { Label = T("unitPrice") + " (" + _selectedCurrency.Symbol + ")", ShowLabel = false, Value = battery.Price, IsEnabled = battery.IsSelected };
            price.ValueEdited += (_, _) => { battery.Price = price.Value; UpdateCalculateState(); };
            Grid.SetColumn(price, 5);
            row.Children.Add(price);
            var remove = new Button { Style = (Style)Application.Current.Resources["RemoveButton"], VerticalAlignment = VerticalAlignment.Center };
            remove.Click += (_, _) => { _batteries.Remove(battery); RenderBatteries(); };
            Grid.SetColumn(remove, 6);
            row.Children.Add(remove);
            BatteriesList.Children.Add(row);
        }
        UpdateCalculateState();
    }

    /// <summary>
    /// Asks for a capacity and inserts a new selected panel with blank voltage and price, so
    /// Calculate stays disabled until both are filled. The button is only shown when
    /// Edition.HasCustomComponents is true.
    /// </summary>
    private void AddPanel_Click(object sender, RoutedEventArgs e)
    {
        var capacity = AddCapacityWindow.Ask(this, AddItemKind.Panel);
        if (capacity is null) return;
        // A capacity already in the list is ignored without any message, which keeps capacities
        // unique.
        if (_panels.Any(p => p.CapacityWatts == capacity)) return;
        _panels.Add(new PanelOption(capacity.Value, true, "", ""));
        // Re-sorting keeps the rendered rows in ascending wattage.
        _panels.Sort((a, b) => a.CapacityWatts.CompareTo(b.CapacityWatts));
        RenderPanels();
    }

    private void AddBattery_Click(object sender, RoutedEventArgs e)
    {
        // A null result means the dialog was cancelled, and nothing is added.
        var capacity = AddCapacityWindow.Ask(this, AddItemKind.Battery);
        if (capacity is null) return;
        if (_batteries.Any(b => b.CapacityAh == capacity)) return;
        _batteries.Add(new BatteryOption(capacity.Value, true, "", "", ""));
        _batteries.Sort((a, b) => a.CapacityAh.CompareTo(b.CapacityAh));
        RenderBatteries();
    }

    /// <summary>
    /// Re-adds only the default capacities that are absent, as blank and unselected options. Rows
    /// still present, including custom ones and their values, are kept. For example, if 200 W and
    /// 300 W were removed, only those two come back.
    /// </summary>
    private void RestorePanels_Click(object sender, RoutedEventArgs e)
    {
        foreach (var watts in DefaultPanels.Where(w => _panels.All(p => p.CapacityWatts != w))) _panels.Add(new PanelOption(watts, false, "", ""));
        _panels.Sort((a, b) => a.CapacityWatts.CompareTo(b.CapacityWatts));
        RenderPanels();
    }

    private void RestoreBatteries_Click(object sender, RoutedEventArgs e)
    {
        foreach (var ah in DefaultBatteries.Where(a => _batteries.All(b => b.CapacityAh != a))) _batteries.Add(new BatteryOption(ah, false, "", "", ""));
        _batteries.Sort((a, b) => a.CapacityAh.CompareTo(b.CapacityAh));
        RenderBatteries();
    }

    /// <summary>
    /// The null guard covers calls made while InitializeComponent is still building the tree, such
    /// as radio button Checked events raised from XAML.
    /// </summary>
    private void UpdateCalculateState()
    {
        if (CalculateButton is null || CalculateHintBar is null) return;
        // A non-null result is a localized message that serves as the tooltip and the hint bar
        // text. Null means every rule passed.
        var missing = FindMissingRequirement();
        CalculateButton.IsEnabled = missing is null;
        CalculateButton.ToolTip = missing;
        CalculateHintText.Text = missing ?? "";
        CalculateHintBar.Visibility = missing is null ? Visibility.Collapsed : Visibility.Visible;
    }

    /// <summary>
    /// Checks the rules in a fixed order and returns only the first failure, so the user sees one
    /// problem at a time. The order is design fields, PV DC order, installation cost, panels,
    /// batteries, then the optional controls.
    /// </summary>
    private string? FindMissingRequirement()
    {
        // Efficiencies and the environment factor must lie in (0, 1]. For example, 1.05 fails
        // IsFraction and yields enterAllValues.
        if (!IsPositive(LoadPowerField) || !IsPositive(UsageHoursField) || !IsPositive(PeakSunHoursField) ||
            !IsFraction(InverterEfficiencyField) || !IsFraction(BatteryEfficiencyField) ||
            !IsFraction(PanelEnvironmentField) || !IsFraction(ElectricalEfficiencyField) ||
            !IsPositive(PvdcMinimumField) || !IsPositive(PvdcMaximumField))
            return T("enterAllValues");

        var pvdcMin = DecimalText.Parse(PvdcMinimumField.Value);
        var pvdcMax = DecimalText.Parse(PvdcMaximumField.Value);
        // PV DC maximum must be strictly greater, so a minimum of 100 with a maximum of 100 yields
        // pvdcOrder.
        if (pvdcMin is null || pvdcMax is null || pvdcMax <= pvdcMin) return T("pvdcOrder");

        // Installation cost is optional. A blank value is later treated as 0, but a negative or
        // unparsable one blocks calculation.
        if (!string.IsNullOrWhiteSpace(InstallationCostField.Value))
        {
            var cost = DecimalText.Parse(InstallationCostField.Value);
            if (cost is null || cost < 0) return T("installationNonNegative");
        }

        var panels = _panels.Where(panel => panel.IsSelected).ToList();
        if (panels.Count == 0) return T("selectPanel");
        foreach (var panel in panels)
        {
            var voltage = DecimalText.Parse(panel.Voltage);
            var price = DecimalText.Parse(panel.Price);
            // The `is not > 0` pattern rejects both null, meaning empty or unparsable text, and
            // non-positive values.
            if (voltage is not > 0 || price is not > 0) return T("panelPriceVoltage");
        }

        var batteries = _batteries.Where(battery => battery.IsSelected).ToList();
        if (batteries.Count == 0) return T("selectBattery");
        foreach (var battery in batteries)
        {
            var voltage = DecimalText.Parse(battery.Voltage);
            // Only 12, 24 or 48 are accepted. A null parse is unequal to all three, so an empty
            // voltage also yields batteryVoltageOptions.
            if (voltage != 12 && voltage != 24 && voltage != 48) return T("batteryVoltageOptions");
            var dod = DecimalText.Parse(battery.DOD);
            // DOD is a fraction in (0, 1]. For example, 0.8 passes while a percentage such as 80
            // fails.
            if (dod is not > 0 || dod > 1) return T("batteryDodRange");
            var price = DecimalText.Parse(battery.Price);
            if (price is not > 0) return T("batteryPrice");
        }

        // The bounds are checked only in range mode. The minimum must be positive and the maximum
        // strictly larger, so 1 to 1 fails.
        if (LoadCoverageRange.IsChecked == true)
        {
            var min = DecimalText.Parse(MinimumLoadCoverageField.Value);
            var max = DecimalText.Parse(MaximumLoadCoverageField.Value);
            if (min is not > 0 || max is null || max <= min) return T("loadCoverageRange");
        }
        if (ChargingCustom.IsChecked == true)
        {
            var min = DecimalText.Parse(MinimumChargingCoverageField.Value);
            // A custom charging minimum below 1, such as 0.5, is rejected.
            if (min is not >= 1) return T("chargingAtLeastOne");
        }
        if (AreaLimited.IsChecked == true)
        {
            var area = DecimalText.Parse(AvailableAreaField.Value);
            var onePanelArea = DecimalText.Parse(OnePanelAreaField.Value);
            if (area is not > 0 || onePanelArea is not > 0) return T("positiveArea");
        }
        return null;
    }

    /// <summary>
    /// Text that fails to parse gives null, which does not match `&gt; 0`, so it counts as invalid.
    /// </summary>
    private static bool IsPositive(NumericField field) => DecimalText.Parse(field.Value) is > 0;
    /// <summary>
    /// Accepts exactly 1 and rejects 0, matching the (0, 1] range used for efficiencies.
    /// </summary>
    private static bool IsFraction(NumericField field) => DecimalText.Parse(field.Value) is > 0 and <= 1;

    /// <summary>
    /// Hooks the fixed input fields. Row fields are hooked separately each time RenderPanels or
    /// RenderBatteries builds them.
    /// </summary>
    private void WatchFields()
    {
        foreach (var field in new[] { LoadPowerField, UsageHoursField, InverterEfficiencyField, BatteryEfficiencyField,
            PvdcMinimumField, PvdcMaximumField, PeakSunHoursField, PanelEnvironmentField, ElectricalEfficiencyField,
            InstallationCostField, MinimumLoadCoverageField, MaximumLoadCoverageField, MinimumChargingCoverageField,
            AvailableAreaField, OnePanelAreaField })
            field.ValueEdited += (_, _) => UpdateCalculateState();
    }

    /// <summary>
    /// Shows the min/max box only in range mode. The null guard covers the event firing during
    /// InitializeComponent before the box exists.
    /// </summary>
    private void LoadCoverage_Changed(object sender, RoutedEventArgs e)
    {
        if (LoadCoverageRangeBox is null) return;
        LoadCoverageRangeBox.Visibility = LoadCoverageRange.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
        UpdateCalculateState();
    }

    /// <summary>
    /// The minimum charging field is shown only for the custom option. Hiding it does not clear its
    /// value.
    /// </summary>
    private void Charging_Changed(object sender, RoutedEventArgs e)
    {
        if (MinimumChargingCoverageField is null) return;
        MinimumChargingCoverageField.Visibility = ChargingCustom.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
        UpdateCalculateState();
    }

    /// <summary>
    /// The area inputs appear only when the limited option is checked, and validation follows the
    /// same check.
    /// </summary>
    private void Area_Changed(object sender, RoutedEventArgs e)
    {
        if (AreaBox is null) return;
        AreaBox.Visibility = AreaLimited.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
        UpdateCalculateState();
    }

    /// <summary>
    /// Re-parses and re-validates the design fields on its own instead of trusting the button
    /// state, and throws a validation exception that Calculate_Click shows. In `is not &gt; 0 or
    /// &gt; 1`, `not` binds tighter than `or`, so null, values of 0 or below, and values above 1
    /// all fail.
    /// </summary>
    private SystemConstants BuildConstants()
    {
        var loadPower = DecimalText.Parse(LoadPowerField.Value);
        var usageHours = DecimalText.Parse(UsageHoursField.Value);
        var inverterEfficiency = DecimalText.Parse(InverterEfficiencyField.Value);
        var batteryEfficiency = DecimalText.Parse(BatteryEfficiencyField.Value);
        var pvdcMinimum = DecimalText.Parse(PvdcMinimumField.Value);
        var pvdcMaximum = DecimalText.Parse(PvdcMaximumField.Value);
        var peakSunHours = DecimalText.Parse(PeakSunHoursField.Value);
        var panelEnvironment = DecimalText.Parse(PanelEnvironmentField.Value);
        var electricalEfficiency = DecimalText.Parse(ElectricalEfficiencyField.Value);
        if (loadPower is not > 0 || usageHours is not > 0 || inverterEfficiency is not > 0 or > 1 || batteryEfficiency is not > 0 or > 1 ||
            pvdcMinimum is not > 0 || pvdcMaximum is null || pvdcMaximum <= pvdcMinimum || peakSunHours is not > 0 ||
            panelEnvironment is not > 0 or > 1 || electricalEfficiency is not > 0 or > 1)
            throw DaltaRenException.Validation(T("enterAllValues"));
        // The check above has excluded null for every value used here. Total energy is load times
        // hours, so 500 W for 6 h gives 3000.
        var totalPower = loadPower!.Value * usageHours!.Value;
        return new SystemConstants
        {
            LoadPower = loadPower.Value,
            UsageHours = usageHours.Value,
            TotalPower = totalPower,
            SystemVoltage = CalculationEngine.SystemVoltage(totalPower),
            InverterEfficiency = inverterEfficiency!.Value,
            PvdcMinimum = pvdcMinimum!.Value,
            PvdcMaximum = pvdcMaximum.Value,
            BatteryEfficiency = batteryEfficiency!.Value,
            PeakSunHours = peakSunHours!.Value,
            PanelEnvironmentFactor = panelEnvironment!.Value,
            ElectricalEfficiency = electricalEfficiency!.Value
        };
    }

    /// <summary>
    /// Builds the request from the selected rows and current controls, runs the engine and shows
    /// the result modally. Any exception from parsing, validation or calculation is passed to
    /// ShowError.
    /// </summary>
    private void Calculate_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            var constants = BuildConstants();
            var panels = new List<CostPanel>();
            foreach (var option in _panels.Where(p => p.IsSelected))
            {
                var voltage = DecimalText.Parse(option.Voltage);
                var price = DecimalText.Parse(option.Price);
                // Panel and battery values are parsed again here; only a null parse is rejected,
                // and the range rules stay in FindMissingRequirement.
                if (voltage is null || price is null) throw DaltaRenException.Validation(T("panelPriceVoltage"));
                panels.Add(new CostPanel(option.CapacityWatts, voltage.Value, price.Value));
            }
            var batteries = new List<CostBattery>();
            foreach (var option in _batteries.Where(b => b.IsSelected))
            {
                var voltage = DecimalText.Parse(option.Voltage);
                var dod = DecimalText.Parse(option.DOD);
                var price = DecimalText.Parse(option.Price);
                if (voltage is null || dod is null || price is null) throw DaltaRenException.Validation(T("batteryDodRange"));
                batteries.Add(new CostBattery(option.CapacityAh, voltage.Value, dod.Value, price.Value));
            }
            // A blank cost becomes "0", and text that cannot be parsed also falls back to 0
            // through the null-coalescing operator.
            var installationCost = DecimalText.Parse(string.IsNullOrWhiteSpace(InstallationCostField.Value) ? "0" : InstallationCostField.Value) ?? 0;
            var request = new LowestCostRequest
            {
                Constants = constants,
                Panels = panels,
                Batteries = batteries,
                InstallationCostPerPanel = installationCost,
                LoadEnergyCoverageControl = LoadCoverageRange.IsChecked == true ? LoadEnergyCoverageControl.Range : LoadEnergyCoverageControl.AtLeastOne,
                MinimumLoadEnergyCoverage = DecimalText.Parse(MinimumLoadCoverageField.Value),
                MaximumLoadEnergyCoverage = DecimalText.Parse(MaximumLoadCoverageField.Value),
                ChargingCoverageControl = ChargingCustom.IsChecked == true ? ChargingCoverageControl.CustomMinimum : ChargingCoverageControl.AtLeastOne,
                CustomMinimumChargingCoverage = DecimalText.Parse(MinimumChargingCoverageField.Value),
                AreaControl = AreaLimited.IsChecked == true ? AreaControl.Limited : AreaControl.Unlimited,
                AvailableArea = DecimalText.Parse(AvailableAreaField.Value),
                OnePanelArea = DecimalText.Parse(OnePanelAreaField.Value)
            };
            // The UI language is passed along with the request.
            var result = CalculationEngine.CalculateLowestCost(request, UiLanguage);
            // The report context carries display strings for the chosen limits: the coverage range
            // as normalized min and max, otherwise fixed literal text such as "≥ 1" or
            // "Unlimited".
            var context = new CostReportContext
            {
                Currency = _selectedCurrency,
                Constants = constants,
                InstallationCostPerPanel = installationCost,
                LoadCoverageDescription = LoadCoverageRange.IsChecked == true
                    ? DecimalText.Normalize(MinimumLoadCoverageField.Value) + " – " + DecimalText.Normalize(MaximumLoadCoverageField.Value)
                    : "≥ 1",
                ChargingCoverageDescription = ChargingCustom.IsChecked == true
                    ? "Min " + DecimalText.Normalize(MinimumChargingCoverageField.Value)
                    : "≥ 1",
                AreaDescription = AreaLimited.IsChecked == true
                    ? DecimalText.Normalize(AvailableAreaField.Value) + " m²"
                    : "Unlimited",
                Result = result
            };
            // Opened modally with this window as owner, so control returns here when the result
            // window closes.
            new LowestCostResultWindow(context) { Owner = this }.ShowDialog();
        }
        catch (Exception exception) { ShowError(exception); }
    }

    /// <summary>
    /// Calls State.ReopenMethodologyNotice and then shows the methodology notice as a modal child
    /// window.
    /// </summary>
    private void Info_Click(object sender, RoutedEventArgs e)
    {
        State.ReopenMethodologyNotice();
        new MethodologyNoticeWindow { Owner = this }.ShowDialog();
    }
}
