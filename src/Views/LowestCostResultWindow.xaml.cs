/*
 * Presents a lowest-cost sizing result as labelled rows in financial, load, battery and panel
 * cards, plus an installation-area card when area data exists, and exports it as a PDF. ApplyTexts
 * rebuilds every row set from the CostReportContext and prefixes money values with its currency
 * symbol. Export asks for a target path, builds the report on a worker thread through
 * PdfReportService, moves it to the chosen name, and offers to open it. The busy overlay stays up
 * and the export button stays disabled while this runs.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Win32;
using DaltaRen.Desktop.Core;
using DaltaRen.Desktop.Services;

namespace DaltaRen.Desktop.Views
{
    public partial class LowestCostResultWindow : DaltaRenWindow
    {
        private readonly CostReportContext _report;
        private LowestCostResult Result => _report.Result;

        public LowestCostResultWindow(CostReportContext report)
        {
            _report = report;
            InitializeComponent();
        }

        /// <summary>
        /// Joins the currency symbol, one space and the result of DecimalText.Format(value, 2).
        /// </summary>
        private string Money(double value) => _report.Currency.Symbol + " " + DecimalText.Format(value, 2);

        protected override void ApplyTexts()
        {
            Title = T("lowestCostTitle");
            HeaderTitle.Text = T("lowestCostTitle");
            CloseButton.Content = T("close");
            ExportButton.Content = T("exportPDF");
            BusyText.Text = T("creatingPDF");

            FinancialCard.Title = T("financialSummary");
            // Each panel is cleared before it is filled, so a repeated ApplyTexts call replaces
            // the rows instead of appending duplicates.
            FinancialRows.Children.Clear();
            ResultRow.Add(FinancialRows, T("selectedCurrency"), _report.Currency.ReportLabel);
            ResultRow.Add(FinancialRows, T("minimumTotalCost"), Money(Result.MinimumCost));

            LoadCard.Title = T("loadData");
            LoadRows.Children.Clear();
            ResultRow.Add(LoadRows, T("totalEnergyRequired"), DecimalText.Format(Result.TotalPower, 2) + " Wh");
            ResultRow.Add(LoadRows, T("systemVoltage"), DecimalText.Format(Result.SystemVoltage, 2) + " V");
            ResultRow.Add(LoadRows, T("loadCoverage"), DecimalText.Format(Result.LoadEnergyCoverageFactor, 2));
            ResultRow.Add(LoadRows, T("chargingCoverage"), DecimalText.Format(Result.ChargingCoverageFactor, 2));

            BatteryCard.Title = T("batteryConfiguration");
            BatteryRows.Children.Clear();
            ResultRow.Add(BatteryRows, T("capacityAh"), $"{Result.BatteryCapacity} Ah");
            ResultRow.Add(BatteryRows, T("voltageV"), DecimalText.Format(Result.BatteryVoltage, 2) + " V");
            ResultRow.Add(BatteryRows, T("dodAvailable"), DecimalText.Format(Result.BatteryDOD, 2));
            ResultRow.Add(BatteryRows, T("batteryUnitPrice"), Money(Result.BatteryUnitPrice));
            ResultRow.Add(BatteryRows, T("batteriesInSeries"), $"{Result.BatteriesInSeries}");
            ResultRow.Add(BatteryRows, T("parallelBatteryLines"), $"{Result.BatteryLinesParallel}");
            ResultRow.Add(BatteryRows, T("totalBatteries"), $"{Result.TotalBatteries}");

            PanelCard.Title = T("panelConfiguration");
            PanelRows.Children.Clear();
            ResultRow.Add(PanelRows, T("panelPmax"), $"{Result.PanelCapacity} W");
            ResultRow.Add(PanelRows, T("panelVmp"), DecimalText.Format(Result.PanelVoltage, 2) + " V");
            ResultRow.Add(PanelRows, T("panelUnitPrice"), Money(Result.PanelUnitPrice));
            ResultRow.Add(PanelRows, T("panelsInSeries"), $"{Result.PanelsInSeries}");
            ResultRow.Add(PanelRows, T("parallelPanelLines"), $"{Result.PanelLinesParallel}");
            ResultRow.Add(PanelRows, T("totalPanels"), $"{Result.TotalPanels}");

            // Both nullable values must be present; if either is missing, the card is collapsed
            // and its rows are not rebuilt.
            if (Result.UsedArea.HasValue && Result.AreaUtilizationPercent.HasValue)
            {
                AreaCard.Visibility = Visibility.Visible;
                AreaCard.Title = T("installationArea");
                AreaRows.Children.Clear();
                ResultRow.Add(AreaRows, T("usedArea"), DecimalText.Format(Result.UsedArea.Value, 2) + " m²");
                ResultRow.Add(AreaRows, T("areaUtilization"), DecimalText.Format(Result.AreaUtilizationPercent.Value, 2) + "%");
            }
            else
            {
                AreaCard.Visibility = Visibility.Collapsed;
            }
        }

        private async void Export_Click(object sender, RoutedEventArgs e)
        {
            // The suggested file name carries a timestamp to the second, so repeated exports
            // propose distinct names; cancelling the dialog returns before any UI changes.
            var dialog = new SaveFileDialog
            {
                Filter = "PDF (*.pdf)|*.pdf",
                FileName = $"Optimal_Cost_Report_{DateTime.Now:yyyyMMdd_HHmmss}.pdf",
                Title = T("exportPDF"),
            };
            if (dialog.ShowDialog(this) != true) return;

            BusyOverlay.Visibility = Visibility.Visible;
            ExportButton.IsEnabled = false;
            try
            {
                string target = dialog.FileName;
                CostReportContext report = _report;
                await Task.Run(() =>
                {
                    // The generator writes into the chosen folder and returns its own path. If
                    // that path differs from the chosen one, ignoring case, the file is copied
                    // over the target, replacing any existing file, and the generated file is
                    // deleted; for example, choosing report.pdf when the generator produced
                    // other.pdf leaves only report.pdf.
                    string produced = PdfReportService.MakeCostReport(report, Path.GetDirectoryName(target));
                    if (!string.Equals(produced, target, StringComparison.OrdinalIgnoreCase))
                    {
                        File.Copy(produced, target, true);
                        File.Delete(produced);
                    }
                });
                // After the await, execution resumes on the UI thread, so the message box and the
                // control updates run there; OK opens the file through the shell's default
                // handler.
                MessageBoxResult answer = MessageBox.Show(this, T("exportPDF") + "\n\n" + target,
                    DaltaRenBrand.ProgramName, MessageBoxButton.OKCancel, MessageBoxImage.Information);
                if (answer == MessageBoxResult.OK)
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(target)
                    {
                        UseShellExecute = true,
                    });
                }
            }
            catch (Exception exception)
            {
                // Failures from generation, copying, deleting or launching the viewer all end here
                // instead of escaping this async void handler.
                ShowError(exception);
            }
            finally
            {
                // Runs on success, on failure and after the open prompt, so the overlay is always
                // hidden again and the button re-enabled.
                BusyOverlay.Visibility = Visibility.Collapsed;
                ExportButton.IsEnabled = true;
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e) => Close();
    }
}
