/*
 * Maps each AppLanguage to a lowercase code, an uppercase label and its name written in that
 * language, and parses a code back into a language. Every switch sends any value it does not list
 * to English, so English is the default in both directions.
 */
namespace DaltaRen.Desktop.Core;

/// <summary>
/// Language codes, short labels and native display names for the supported languages.
/// </summary>
public static class AppLanguageInfo
{
    public static IReadOnlyList<AppLanguage> All { get; } =
        [AppLanguage.English, AppLanguage.Arabic, AppLanguage.French, AppLanguage.Russian];

    public static string Code(this AppLanguage language) => language switch
    {
        AppLanguage.Arabic => "ar",
        AppLanguage.French => "fr",
        AppLanguage.Russian => "ru",
        _ => "en",
    };

    public static string ShortLabel(this AppLanguage language) => language switch
    {
        AppLanguage.Arabic => "AR",
        AppLanguage.French => "FR",
        AppLanguage.Russian => "RU",
        _ => "EN",
    };

    public static string NativeName(this AppLanguage language) => language switch
    {
        AppLanguage.Arabic => "العربية",
        AppLanguage.French => "Français",
        AppLanguage.Russian => "Русский",
        _ => "English",
    };

    /// <summary>
    /// Only Arabic counts as right-to-left; each other value gives false.
    /// </summary>
    public static bool IsRightToLeft(this AppLanguage language) => language == AppLanguage.Arabic;

    /// <summary>
    /// Null becomes an empty string and the match ignores case, so "FR" gives French, while null,
    /// "" or "de" all give English.
    /// </summary>
    public static AppLanguage FromCode(string code) => (code ?? "").ToLowerInvariant() switch
    {
        "ar" => AppLanguage.Arabic,
        "fr" => AppLanguage.French,
        "ru" => AppLanguage.Russian,
        _ => AppLanguage.English,
    };
}
