/*
 * Shows minimum and maximum sizing results side by side and exports them as a PDF report.
 * ApplyTexts rebuilds every row from the inputs and results given to the constructor. Export_Click
 * asks for a target path and generates the report on a worker thread while a busy overlay covers
 * the window. It then moves the file to the chosen name and offers to open it.
 */
using System.Diagnostics;
using System.IO;
using System.Windows;
using Microsoft.Win32;
using DaltaRen.Desktop.Core;
using DaltaRen.Desktop.Services;

namespace DaltaRen.Desktop.Views;

public partial class AllResultsWindow : DaltaRenWindow
{
    private readonly DesignInputs _inputs;
    private readonly AllSizingResults _results;

    public AllResultsWindow(DesignInputs inputs, AllSizingResults results)
    {
        _inputs = inputs;
        _results = results;
        InitializeComponent();
    }

    protected override void ApplyTexts()
    {
        Title = T("allResults");
        HeaderTitle.Text = T("allResults");
        CloseButton.Content = T("close");
        ExportButton.Content = T("printResults");
        BusyText.Text = T("creatingPDF");

        // Summary rows read only the minimum result; the battery and panel cards below compare
        // both results.
        SizingResult minimum = _results.Minimum;
        SizingResult maximum = _results.Maximum;

        SummaryCard.Title = T("allResults");
        // Clearing first means that another ApplyTexts call replaces the rows instead of appending
        // duplicates.
        SummaryRows.Children.Clear();
        ResultRow.Add(SummaryRows, T("totalEnergyRequired"), DecimalText.Format(minimum.TotalEnergyRequired, 2) + " Wh");
        ResultRow.Add(SummaryRows, T("systemVoltage"), DecimalText.Format(minimum.SystemVoltage, 2) + " V");
        ResultRow.Add(SummaryRows, T("batteriesInSeries"), $"{minimum.BatteriesInSeries}");

        BatteryCard.Title = T("batteryConfiguration");
        BatteryRows.Children.Clear();
        // Header row with an empty label and the two column titles; the last argument is true only
        // for these header rows.
        ResultRow.AddComparison(BatteryRows, "", T("minimum"), T("maximum"), true);
        ResultRow.AddComparison(BatteryRows, T("parallelBatteryLines"), $"{minimum.BatteryLinesParallel}", $"{maximum.BatteryLinesParallel}", false);
        ResultRow.AddComparison(BatteryRows, T("totalBatteries"), $"{minimum.TotalBatteries}", $"{maximum.TotalBatteries}", false);
        ResultRow.AddComparison(BatteryRows, T("loadCoverage"), DecimalText.Format(minimum.LoadEnergyCoverageFactor, 2), DecimalText.Format(maximum.LoadEnergyCoverageFactor, 2), false);
        ResultRow.AddComparison(BatteryRows, T("energyDrawn"), DecimalText.Format(minimum.EnergyDrawnFromBatteries, 2), DecimalText.Format(maximum.EnergyDrawnFromBatteries, 2), false);
        ResultRow.AddComparison(BatteryRows, T("energyDelivered"), DecimalText.Format(minimum.EnergyDeliveredToLoad, 2), DecimalText.Format(maximum.EnergyDeliveredToLoad, 2), false);

        PanelCard.Title = T("panelConfiguration");
        PanelRows.Children.Clear();
        ResultRow.AddComparison(PanelRows, "", T("minimum"), T("maximum"), true);
        ResultRow.AddComparison(PanelRows, T("panelsInSeries"), $"{minimum.PanelsInSeries}", $"{maximum.PanelsInSeries}", false);
        ResultRow.AddComparison(PanelRows, T("parallelPanelLines"), $"{minimum.PanelLinesParallel}", $"{maximum.PanelLinesParallel}", false);
        ResultRow.AddComparison(PanelRows, T("totalPanels"), $"{minimum.TotalPanels}", $"{maximum.TotalPanels}", false);
        ResultRow.AddComparison(PanelRows, T("chargingCoverage"), DecimalText.Format(minimum.ChargingCoverageFactor, 2), DecimalText.Format(maximum.ChargingCoverageFactor, 2), false);
        ResultRow.AddComparison(PanelRows, T("harvestedEnergy"), DecimalText.Format(minimum.HarvestedSolarEnergy, 2), DecimalText.Format(maximum.HarvestedSolarEnergy, 2), false);
    }

    private async void Export_Click(object sender, RoutedEventArgs e)
    {
        var dialog = new SaveFileDialog
        {
            Filter = "PDF (*.pdf)|*.pdf",
            FileName = $"DaltaRen_System_Report_{DateTime.Now:yyyyMMdd_HHmmss}.pdf",
            Title = T("printResults")
        };
        // Cancelling the save dialog leaves before any UI state changes.
        if (dialog.ShowDialog(this) != true) return;
        BusyOverlay.Visibility = Visibility.Visible;
        ExportButton.IsEnabled = false;
        try
        {
            string target = dialog.FileName;
            // Copying the fields to locals lets the Task.Run lambda capture the values rather than
            // the window.
            DesignInputs inputs = _inputs;
            AllSizingResults results = _results;
            await Task.Run(() =>
            {
                // The service picks its own file name inside the chosen folder. When that name
                // differs case-insensitively from the user's choice, the file is copied over the
                // target and the generated copy is deleted.
                string generated = PdfReportService.MakeMainReport(inputs, results, Path.GetDirectoryName(target));
                if (!string.Equals(generated, target, StringComparison.OrdinalIgnoreCase))
                {
                    File.Copy(generated, target, overwrite: true);
                    File.Delete(generated);
                }
            });
            // Runs on the UI thread after the await, where showing a message box is allowed.
            OfferToOpen(target);
        }
        catch (Exception ex)
        {
            // Failures from generation or copying are reported here, and the finally block
            // restores the overlay and button in every case.
            ShowError(ex);
        }
        finally
        {
            BusyOverlay.Visibility = Visibility.Hidden;
            ExportButton.IsEnabled = true;
        }
    }

    internal void OfferToOpen(string path)
    {
        // The file is opened only if the user confirms with OK.
        if (MessageBox.Show(this, T("exportPDF") + "\n\n" + path, DaltaRenBrand.ProgramName,
            MessageBoxButton.OKCancel, MessageBoxImage.Information) != MessageBoxResult.OK)
        {
            return;
        }
        try
        {
            // With UseShellExecute the shell opens the PDF in its associated program; a launch
            // failure becomes a warning instead of an exception.
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        }
        catch (Exception ex)
        {
            ShowWarning(ex.Message);
        }
    }

    private void Close_Click(object sender, RoutedEventArgs e) => Close();
}
