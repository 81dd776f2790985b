using System.IO;
using System.Text.Json;
using DaltaRen.Desktop.Core;

namespace DaltaRen.Desktop.Services;

/// <summary>
/// The program's saved settings (language, currency, methodology notice) and the state the
/// windows share. The settings live in a small file in the user's application-data folder; a
/// missing or unreadable file gives English, no saved currency and the notice shown.
/// </summary>
public sealed class AppState
{
    private AppLanguage _language;

    public static AppState Current { get; } = Load();

    internal static string SettingsPath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DaltaRen", "settings.json");

    public event EventHandler? LanguageChanged;

    /// <summary>
    /// A new value is saved at once and raises LanguageChanged; the same value does nothing.
    /// </summary>
    public AppLanguage Language
    {
        get => _language;
        set
        {
            if (_language == value) return;
            _language = value;
            Save();
            LanguageChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public string? SavedCurrencyCountry { get; private set; }
    public string? SavedCurrencyCode { get; private set; }
    public bool MethodologyNoticeHidden { get; private set; }

    /// <summary>
    /// Constants handed from the main window to the lowest-cost window; null when the main form
    /// was incomplete.
    /// </summary>
    public SystemConstants? TransferredConstants { get; set; }

    public void SaveCurrency(CurrencyOption option)
    {
        SavedCurrencyCountry = option.CountryCode;
        SavedCurrencyCode = option.CurrencyCode;
        Save();
    }

    /// <summary>
    /// Clears the "do not show again" choice so that it can be made again.
    /// </summary>
    public void ReopenMethodologyNotice()
    {
        MethodologyNoticeHidden = false;
        Save();
    }

    public void AcceptMethodologyNotice(bool doNotShowAgain)
    {
        MethodologyNoticeHidden = doNotShowAgain;
        Save();
    }

    public static AppState Load()
    {
        var state = new AppState();
        try
        {
            var saved = JsonSerializer.Deserialize<SavedSettings>(File.ReadAllText(SettingsPath));
            if (saved is null) return state;
            state._language = AppLanguageInfo.FromCode(saved.Language);
            state.SavedCurrencyCountry = saved.CurrencyCountry;
            state.SavedCurrencyCode = saved.CurrencyCode;
            state.MethodologyNoticeHidden = saved.HideMethodologyNotice;
        }
        catch (Exception error) when (error is IOException or UnauthorizedAccessException or JsonException) { }
        return state;
    }

    /// <summary>
    /// A failed write is ignored: the settings still hold for this session.
    /// </summary>
    private void Save()
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsPath)!);
            File.WriteAllText(SettingsPath, JsonSerializer.Serialize(new SavedSettings
            {
                Language = _language.Code(),
                CurrencyCountry = SavedCurrencyCountry,
                CurrencyCode = SavedCurrencyCode,
                HideMethodologyNotice = MethodologyNoticeHidden,
            }));
        }
        catch (Exception error) when (error is IOException or UnauthorizedAccessException) { }
    }

    private sealed class SavedSettings
    {
        public string Language { get; set; } = "en";
        public string? CurrencyCountry { get; set; }
        public string? CurrencyCode { get; set; }
        public bool HideMethodologyNotice { get; set; }
    }
}
