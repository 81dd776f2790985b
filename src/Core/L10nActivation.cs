/*
 * Looks up the activation window's text by key and language. Each row of the table is an array
 * with one entry per language, and T picks an entry by casting the language to an int. This relies
 * on the enum's integer values following the same order as the array columns. The one-argument
 * overload reads the language from AppState.Current. T does no formatting, so "actTrialDays" comes
 * back with its {0} placeholder still in place for the caller to fill.
 */
using DaltaRen.Desktop.Services;

namespace DaltaRen.Desktop.Core;

/// <summary>
/// Localized strings used by the activation window. Each row holds one entry per language, in the
/// order of AppLanguage. Unknown keys return the key itself. A missing or empty translation falls
/// back to English.
/// </summary>
public static class L10nActivation
{
    /// <summary>
    /// Resolves a key in up to three steps: missing key, then index out of range, then empty entry.
    /// Each step falls back instead of throwing.
    /// </summary>
    public static string T(string key, AppLanguage language)
    {
        // A misspelled key shows on screen as its own name instead of raising an exception.
        if (!Values.TryGetValue(key, out var row)) return key;
        // The enum value is used directly as the column index, so adding a language needs a new
        // entry appended to every row in the same position.
        var index = (int)language;
        // Any index outside the row, such as a language cast to 7 in a four-entry row, is
        // redirected to column 0, the English text.
        if (index < 0 || index >= row.Length) index = 0;
        var value = row[index];
        // row[0] is returned without a check of its own, so an empty English entry would come back
        // as an empty string.
        return string.IsNullOrEmpty(value) ? row[0] : value;
    }

    /// <summary>
    /// The language is read from AppState.Current on every call, so the text follows whatever
    /// language is current at the moment of the call.
    /// </summary>
    public static string T(string key) => T(key, AppState.Current.Language);

    /// <summary>{ English, العربية, Français, Русский } in that array order.</summary>
    private static readonly Dictionary<string, string[]> Values = new()
    {
        ["actTitle"] = new[] { "Activation", "التفعيل", "Activation", "Активация" },
        ["actTrialDays"] = new[] { "Trial period: {0} days remaining.", "الفترة التجريبية: بقي {0} يوماً.", "Période d'essai : {0} jours restants.", "Пробный период: осталось {0} дн." },
        ["actExpired"] = new[] { "The trial period has ended. Enter an activation key to continue.", "انتهت الفترة التجريبية. أدخل رقم التفعيل للمتابعة.", "La période d'essai est terminée. Saisissez une clé d'activation.", "Пробный период завершён. Введите ключ активации." },
        ["actTampered"] = new[] { "The trial could not be verified. Enter an activation key to continue.", "تعذّر التحقق من الفترة التجريبية. أدخل رقم التفعيل للمتابعة.", "Impossible de vérifier la période d'essai. Saisissez une clé.", "Не удалось проверить пробный период. Введите ключ." },
        ["actDeviceId"] = new[] { "Device ID", "معرّف الجهاز", "Identifiant de l'appareil", "Идентификатор устройства" },
        ["actKeyLabel"] = new[] { "Activation key", "رقم التفعيل", "Clé d'activation", "Ключ активации" },
        ["actCopy"] = new[] { "Copy", "نسخ", "Copier", "Копировать" },
        ["actCopied"] = new[] { "Copied", "تم النسخ", "Copié", "Скопировано" },
        ["actPaste"] = new[] { "Paste", "لصق", "Coller", "Вставить" },
        ["actActivate"] = new[] { "Activate", "تفعيل", "Activer", "Активировать" },
        ["actWorking"] = new[] { "Please wait…", "الرجاء الانتظار…", "Veuillez patienter…", "Пожалуйста, подождите…" },
        ["actContinueTrial"] = new[] { "Continue trial", "متابعة التجربة", "Continuer l'essai", "Продолжить пробный период" },
        ["actExit"] = new[] { "Exit", "خروج", "Quitter", "Выход" },
        ["actSuccess"] = new[] { "Activation completed successfully. Thank you.", "تم التفعيل بنجاح. شكراً لك.", "Activation réussie. Merci.", "Активация выполнена успешно. Спасибо." },
        ["actEmpty"] = new[] { "Enter the activation key first.", "أدخل رقم التفعيل أولاً.", "Saisissez d'abord la clé d'activation.", "Сначала введите ключ активации." },
        ["actInvalid"] = new[] { "This activation key is not valid.", "رقم التفعيل غير صحيح.", "Cette clé d'activation n'est pas valide.", "Этот ключ активации недействителен." },
        ["actUsed"] = new[] { "This key is already registered to another device.", "هذا الرقم مسجّل على جهاز آخر.", "Cette clé est déjà enregistrée sur un autre appareil.", "Этот ключ уже привязан к другому устройству." },
        ["actEdition"] = new[] { "This key belongs to a different edition of the program.", "هذا الرقم يخصّ إصداراً آخر من البرنامج.", "Cette clé appartient à une autre édition du programme.", "Этот ключ относится к другой версии программы." },
        ["actOffline"] = new[] { "Could not reach the activation server. Check your internet connection and try again.", "تعذّر الوصول إلى خادم التفعيل. تحقق من اتصال الإنترنت وحاول مرة أخرى.", "Impossible de joindre le serveur d'activation. Vérifiez votre connexion.", "Не удалось связаться с сервером активации. Проверьте подключение." },
        ["actServerError"] = new[] { "A temporary problem occurred. Please try again later.", "حدث خلل مؤقت. حاول مرة أخرى بعد قليل.", "Un problème temporaire est survenu. Réessayez plus tard.", "Возникла временная проблема. Повторите попытку позже." },
        ["actContactHint"] = new[] { "To obtain an activation key, contact us on WhatsApp.", "للحصول على رقم التفعيل، تواصل معنا عبر واتساب.", "Pour obtenir une clé, contactez-nous sur WhatsApp.", "Чтобы получить ключ, свяжитесь с нами в WhatsApp." },
    };
}
