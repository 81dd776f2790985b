/*
 * Collects an activation key, sends it to LicenseClient.ActivateAsync, and on success records it
 * with TrialManager and closes with a true DialogResult. While the request is pending, the _busy
 * flag and SetBusy disable every input, so a second activation cannot start. Only the failure path
 * re-enables them. ApplyTexts shows the caller's message key, or the days left when none was
 * given. The email button opens a prefilled mail message that names the edition.
 */
using System.Windows;
using DaltaRen.Desktop.Services;

namespace DaltaRen.Desktop.Views;

public partial class ActivationWindow : DaltaRenWindow
{
    /// <summary>
    /// Key for the message line; an empty string selects the days-left text in ApplyTexts instead.
    /// </summary>
    private readonly string _messageKey;
    /// <summary>
    /// Changed only through SetBusy; it makes Activate_Click ignore clicks while an activation is
    /// being awaited.
    /// </summary>
    private bool _busy;

    public ActivationWindow(string messageKey = "")
    {
        _messageKey = messageKey;
        InitializeComponent();
        Loaded += (_, _) => KeyBox.Focus();
    }

    protected override void ApplyTexts()
    {
        Title = T("licenseTitle");
        TitleText.Text = T("activateProgram");
        MessageText.Text = _messageKey.Length > 0
            ? T(_messageKey)
            : string.Format(T("trialDaysRemaining"), TrialManager.DaysLeft());
        InstructionsText.Text = T("activationInstructions");
        KeyLabel.Text = T("activationKey");
        ActivateButton.Content = T("activateNow");
        EmailButton.Content = T("requestKeyByEmail");
        EmailHintText.Text = T("activationEmailHint");
        CloseButton.Content = T("close");
    }

    private async void Activate_Click(object sender, RoutedEventArgs e)
    {
        if (_busy) return;
        // Whitespace-only input trims to empty and is rejected locally, without contacting the
        // server.
        string key = KeyBox.Text.Trim();
        if (key.Length == 0)
        {
            StatusText.Text = T("activationInvalid");
            KeyBox.Focus();
            return;
        }
        SetBusy(true);
        StatusText.Foreground = (System.Windows.Media.Brush)Application.Current.Resources["TextSecondary"];
        StatusText.Text = T("activationWorking");
        var response = await LicenseClient.ActivateAsync(key);
        if (response.Ok)
        {
            TrialManager.MarkActivated(key);
            StatusText.Foreground = (System.Windows.Media.Brush)Application.Current.Resources["SuccessBrush"];
            StatusText.Text = T("activationSuccess");
            // On a modal window this closes the dialog; the controls stay disabled because busy is
            // cleared only on failure.
            DialogResult = true;
        }
        else
        {
            StatusText.Foreground = (System.Windows.Media.Brush)Application.Current.Resources["ErrorBrush"];
            StatusText.Text = FailureText(response);
            // Re-enabling here lets the user correct the key and try again.
            SetBusy(false);
        }
    }

    private string FailureText(LicenseResponse response)
    {
        // Accepts both short and long spellings of each code; unknown codes show the server's
        // message, or the generic server error when it is blank. For example, "key_used" gives
        // activationUsed, and an unknown code with message "Expired" shows "Expired".
        return response.FailureCode switch
        {
            "invalid" or "invalid_key" => T("activationInvalid"),
            "used" or "key_used" => T("activationUsed"),
            "edition" or "wrong_edition" => T("activationWrongEdition"),
            "offline" => T("activationOffline"),
            "server" or "server_error" or "service_unavailable" => T("activationServerError"),
            _ => string.IsNullOrWhiteSpace(response.Message) ? T("activationServerError") : response.Message
        };
    }

    private void SetBusy(bool busy)
    {
        _busy = busy;
        ActivateButton.IsEnabled = !busy;
        EmailButton.IsEnabled = !busy;
        CloseButton.IsEnabled = !busy;
        KeyBox.IsEnabled = !busy;
    }

    private void Email_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // Percent-encoding keeps spaces and the CRLF intact inside the mailto URI.
            string subject = Uri.EscapeDataString("DaltaRen " + Core.Edition.Suffix + " activation key request");
            string body = Uri.EscapeDataString("DaltaRen edition: " + Core.Edition.Suffix + "\r\nPlease provide an activation key.");
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(
                $"mailto:{"activation@vendor.example"}?subject={subject}&body={body}")
            { UseShellExecute = true });
        }
        catch
        {
            // When no mail handler can be started, the address is shown so the user can write to
            // it by hand.
            StatusText.Text = "activation@vendor.example";
        }
    }

    private void Close_Click(object sender, RoutedEventArgs e) => Close();
}
