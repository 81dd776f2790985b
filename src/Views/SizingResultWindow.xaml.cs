/*
 * Shows the figures of one SizingResult in three cards: load data, battery configuration and panel
 * configuration. ApplyTexts builds the window title and every row from localized keys through T.
 * _result is set before InitializeComponent, so any ApplyTexts call made while the window
 * initializes already sees it.
 */
using System.Windows;
using System.Windows.Controls;
using DaltaRen.Desktop.Controls;
using DaltaRen.Desktop.Core;

namespace DaltaRen.Desktop.Views;

public partial class SizingResultWindow : DaltaRenWindow
{
    private readonly SizingResult _result;

    public SizingResultWindow(SizingResult result)
    {
        _result = result;
        InitializeComponent();
    }

    protected override void ApplyTexts()
    {
        // Minimum mode picks the minimum title; every other mode falls back to the maximum title.
        var title = T(_result.Mode == SizingMode.Minimum ? "minimumRequirements" : "maximumRequirements");
        Title = title;
        HeaderTitle.Text = title;
        CloseButton.Content = T("close");

        LoadCard.Title = T("loadData");
        // Clearing first lets a repeated ApplyTexts call replace the rows instead of appending
        // duplicates.
        LoadRows.Children.Clear();
        // Energies and voltages show two decimals plus a unit, counts show as plain integers, and
        // coverage factors have no unit.
        ResultRow.Add(LoadRows, T("totalEnergyRequired"), DecimalText.Format(_result.TotalEnergyRequired, 2) + " Wh");
        ResultRow.Add(LoadRows, T("systemVoltage"), DecimalText.Format(_result.SystemVoltage, 2) + " V");

        BatteryCard.Title = T("batteryConfiguration");
        BatteryRows.Children.Clear();
        ResultRow.Add(BatteryRows, T("batteriesInSeries"), $"{_result.BatteriesInSeries}");
        ResultRow.Add(BatteryRows, T("parallelBatteryLines"), $"{_result.BatteryLinesParallel}");
        ResultRow.Add(BatteryRows, T("totalBatteries"), $"{_result.TotalBatteries}");
        ResultRow.Add(BatteryRows, T("energyDrawn"), DecimalText.Format(_result.EnergyDrawnFromBatteries, 2) + " Wh");
        ResultRow.Add(BatteryRows, T("energyDelivered"), DecimalText.Format(_result.EnergyDeliveredToLoad, 2) + " Wh");
        ResultRow.Add(BatteryRows, T("loadCoverage"), DecimalText.Format(_result.LoadEnergyCoverageFactor, 2));

        PanelCard.Title = T("panelConfiguration");
        PanelRows.Children.Clear();
        ResultRow.Add(PanelRows, T("panelsInSeries"), $"{_result.PanelsInSeries}");
        ResultRow.Add(PanelRows, T("parallelPanelLines"), $"{_result.PanelLinesParallel}");
        ResultRow.Add(PanelRows, T("totalPanels"), $"{_result.TotalPanels}");
        ResultRow.Add(PanelRows, T("harvestedEnergy"), DecimalText.Format(_result.HarvestedSolarEnergy, 2) + " Wh");
        ResultRow.Add(PanelRows, T("chargingCoverage"), DecimalText.Format(_result.ChargingCoverageFactor, 2));
    }

    private void Close_Click(object sender, RoutedEventArgs e) => Close();
}
