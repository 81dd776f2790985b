using System.Windows;
using DaltaRen.Desktop.Services;
using DaltaRen.Desktop.Views;

namespace DaltaRen.Desktop;

/// <summary>
/// The start: the licence gate, the activation window when access is denied, the methodology
/// notice unless it is hidden, then the main window.
/// </summary>
public partial class App : Application
{
    protected override async void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        var progress = new LicenseProgressWindow();
        progress.Show();
        StartupLicenseResult result;
        try { result = await StartupLicense.CheckAsync(); }
        finally { progress.Close(); }
        // Only a granted result or an activation that closes with success goes past the gate.
        if (!result.AccessGranted && new ActivationWindow(result.MessageKey).ShowDialog() != true)
        {
            Shutdown();
            return;
        }
        if (!AppState.Current.MethodologyNoticeHidden)
            new MethodologyNoticeWindow().ShowDialog();
        var main = new MainWindow();
        MainWindow = main;
        ShutdownMode = ShutdownMode.OnMainWindowClose;
        main.Show();
    }
}
