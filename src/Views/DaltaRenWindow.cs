using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using DaltaRen.Desktop.Core;
using DaltaRen.Desktop.Services;

namespace DaltaRen.Desktop.Views;

/// <summary>
/// Base of every window: texts in the chosen language, right-to-left for Arabic, the language
/// selector and the warning dialogs.
/// </summary>
public abstract class DaltaRenWindow : Window
{
    private ComboBox? _languageBox;

    protected DaltaRenWindow()
    {
        Icon = BitmapFrame.Create(new Uri(Edition.IconPath, UriKind.Absolute));
        State.LanguageChanged += OnLanguageChanged;
        Closed += (_, _) => State.LanguageChanged -= OnLanguageChanged;
        Activated += (_, _) => InputLanguageSync.Apply(this, UiLanguage);
    }

    protected AppState State => AppState.Current;

    protected AppLanguage UiLanguage => State.Language;

    protected string T(string key) => L10n.T(key, UiLanguage);

    /// <summary>The current language's place in the language box.</summary>
    private int LanguageIndex => AppLanguageInfo.All.ToList().IndexOf(UiLanguage);

    /// <summary>
    /// Sets every text of the window; runs once the XAML is loaded and after each language change.
    /// </summary>
    protected abstract void ApplyTexts();

    protected override void OnInitialized(EventArgs e)
    {
        base.OnInitialized(e);
        RefreshLanguage();
    }

    /// <summary>
    /// Fills the box with the languages by native name, shows the current one and switches the
    /// program's language on a pick.
    /// </summary>
    protected void SetupLanguageSelector(ComboBox box)
    {
        _languageBox = box;
        box.ItemsSource = AppLanguageInfo.All.Select(language => language.NativeName()).ToList();
        box.SelectedIndex = LanguageIndex;
        box.SelectionChanged += (_, _) =>
        {
            if (box.SelectedIndex >= 0) State.Language = AppLanguageInfo.All[box.SelectedIndex];
        };
    }

    protected void ShowError(Exception error) => WarningWindow.Show(this, error.Message);

    protected void ShowWarning(string message) => WarningWindow.Show(this, message);

    private void RefreshLanguage()
    {
        FlowDirection = UiLanguage.IsRightToLeft() ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
        ApplyTexts();
    }

    private void OnLanguageChanged(object? sender, EventArgs e)
    {
        // Boxes in other open windows follow the pick made in one of them.
        if (_languageBox is not null) _languageBox.SelectedIndex = LanguageIndex;
        RefreshLanguage();
        InputLanguageSync.Apply(this, UiLanguage);
    }
}
