/*
 * Shows one message under a localized warning title in a modal dialog. Show builds the window,
 * sets its owner when that is suitable and blocks until OK closes it.
 */
using System.Windows;
using System.Windows.Controls;
using DaltaRen.Desktop.Controls;
using DaltaRen.Desktop.Core;

namespace DaltaRen.Desktop.Views;

public partial class WarningWindow : DaltaRenWindow
{
    private readonly string _message;

    public WarningWindow(string message)
    {
        _message = message ?? "";
        InitializeComponent();
    }

    protected override void ApplyTexts()
    {
        TitleText.Text = T("warning");
        MessageText.Text = _message;
        OkButton.Content = T("ok");
    }

    private void Ok_Click(object sender, RoutedEventArgs e) => Close();

    public static void Show(Window? owner, string message)
    {
        var window = new WarningWindow(message);
        // An owner is set only when it is loaded and is a different window.
        if (owner != null && !ReferenceEquals(owner, window) && owner.IsLoaded)
            window.Owner = owner;
        window.ShowDialog();
    }
}
