/*
 * Builds, for each app language, a list of country and currency entries from the regions .NET
 * culture data knows, then adds hand-written essentials for any country that list lacks. Options
 * builds the list once per language and caches it; InitialOption and Filter both work on a list
 * obtained from Options. InitialOption picks the starting entry from the saved state, and Filter
 * narrows the list by a search query.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using DaltaRen.Desktop.Core;

namespace DaltaRen.Desktop.Services;

/// <summary>
/// Builds the country and currency list for the picker, with English country and currency names,
/// picks the starting entry, and searches the list.
/// </summary>
public static class CurrencyCatalog
{
    /// <summary>
    /// Keyed by language and filled only by Options; a stored list is returned as is for the rest
    /// of the process, so later changes to the essentials or the culture data are not seen.
    /// </summary>
    private static readonly Dictionary<AppLanguage, IReadOnlyList<CurrencyOption>> Cache = new();
    /// <summary>
    /// Hand-written entries that keep these countries in the list when RegionInfo cannot build
    /// them; their codes are also fed into the region set, so RegionInfo gets the first chance.
    /// </summary>
    private static readonly CurrencyOption[] Essentials =
    [
        new() { CountryCode = "US", CountryName = "United States", CurrencyName = "US Dollar", CurrencyCode = "USD", Symbol = "$" },
        new() { CountryCode = "IQ", CountryName = "Iraq", CurrencyName = "Iraqi Dinar", CurrencyCode = "IQD", Symbol = "د.ع" },
        new() { CountryCode = "GB", CountryName = "United Kingdom", CurrencyName = "Pound Sterling", CurrencyCode = "GBP", Symbol = "£" },
        new() { CountryCode = "DE", CountryName = "Germany", CurrencyName = "Euro", CurrencyCode = "EUR", Symbol = "€" },
        new() { CountryCode = "FR", CountryName = "France", CurrencyName = "Euro", CurrencyCode = "EUR", Symbol = "€" },
        new() { CountryCode = "TR", CountryName = "Türkiye", CurrencyName = "Turkish Lira", CurrencyCode = "TRY", Symbol = "₺" },
        new() { CountryCode = "SA", CountryName = "Saudi Arabia", CurrencyName = "Saudi Riyal", CurrencyCode = "SAR", Symbol = "ر.س" },
        new() { CountryCode = "AE", CountryName = "United Arab Emirates", CurrencyName = "UAE Dirham", CurrencyCode = "AED", Symbol = "د.إ" },
        new() { CountryCode = "EG", CountryName = "Egypt", CurrencyName = "Egyptian Pound", CurrencyCode = "EGP", Symbol = "ج.م" },
        new() { CountryCode = "JO", CountryName = "Jordan", CurrencyName = "Jordanian Dinar", CurrencyCode = "JOD", Symbol = "د.ا" },
        new() { CountryCode = "KW", CountryName = "Kuwait", CurrencyName = "Kuwaiti Dinar", CurrencyCode = "KWD", Symbol = "د.ك" },
        new() { CountryCode = "QA", CountryName = "Qatar", CurrencyName = "Qatari Riyal", CurrencyCode = "QAR", Symbol = "ر.ق" },
        new() { CountryCode = "OM", CountryName = "Oman", CurrencyName = "Omani Rial", CurrencyCode = "OMR", Symbol = "ر.ع" },
        new() { CountryCode = "BH", CountryName = "Bahrain", CurrencyName = "Bahraini Dinar", CurrencyCode = "BHD", Symbol = "د.ب" },
        new() { CountryCode = "LB", CountryName = "Lebanon", CurrencyName = "Lebanese Pound", CurrencyCode = "LBP", Symbol = "ل.ل" },
        new() { CountryCode = "SY", CountryName = "Syria", CurrencyName = "Syrian Pound", CurrencyCode = "SYP", Symbol = "ل.س" },
        new() { CountryCode = "IR", CountryName = "Iran", CurrencyName = "Iranian Rial", CurrencyCode = "IRR", Symbol = "﷼" },
        new() { CountryCode = "IN", CountryName = "India", CurrencyName = "Indian Rupee", CurrencyCode = "INR", Symbol = "₹" },
        new() { CountryCode = "PK", CountryName = "Pakistan", CurrencyName = "Pakistani Rupee", CurrencyCode = "PKR", Symbol = "₨" },
        new() { CountryCode = "CN", CountryName = "China", CurrencyName = "Renminbi", CurrencyCode = "CNY", Symbol = "¥" },
        new() { CountryCode = "JP", CountryName = "Japan", CurrencyName = "Japanese Yen", CurrencyCode = "JPY", Symbol = "¥" },
        new() { CountryCode = "RU", CountryName = "Russia", CurrencyName = "Russian Ruble", CurrencyCode = "RUB", Symbol = "₽" },
        new() { CountryCode = "CA", CountryName = "Canada", CurrencyName = "Canadian Dollar", CurrencyCode = "CAD", Symbol = "$" },
        new() { CountryCode = "AU", CountryName = "Australia", CurrencyName = "Australian Dollar", CurrencyCode = "AUD", Symbol = "$" },
        new() { CountryCode = "MA", CountryName = "Morocco", CurrencyName = "Moroccan Dirham", CurrencyCode = "MAD", Symbol = "د.م" },
        new() { CountryCode = "DZ", CountryName = "Algeria", CurrencyName = "Algerian Dinar", CurrencyCode = "DZD", Symbol = "د.ج" },
        new() { CountryCode = "TN", CountryName = "Tunisia", CurrencyName = "Tunisian Dinar", CurrencyCode = "TND", Symbol = "د.ت" },
        new() { CountryCode = "LY", CountryName = "Libya", CurrencyName = "Libyan Dinar", CurrencyCode = "LYD", Symbol = "ل.د" },
        new() { CountryCode = "SD", CountryName = "Sudan", CurrencyName = "Sudanese Pound", CurrencyCode = "SDG", Symbol = "ج.س" },
        new() { CountryCode = "YE", CountryName = "Yemen", CurrencyName = "Yemeni Rial", CurrencyCode = "YER", Symbol = "﷼" },
    ];

    public static IReadOnlyList<CurrencyOption> Options(AppLanguage language)
    {
        // A cache hit returns the same list instance each time, so every caller shares one list.
        if (Cache.TryGetValue(language, out var cached)) return cached;
        // The thread UI culture is switched only for the build and restored in finally, even if
        // building throws. The names below are English, which do not follow it.
        var previousCulture = Thread.CurrentThread.CurrentUICulture;
        var options = new List<CurrencyOption>();
        try
        {
            Thread.CurrentThread.CurrentUICulture = ResolveCulture(language);
            // The set drops duplicate region codes coming from cultures of the same country, e.g.
            // en-US and es-US both give "US", which is kept once; iteration is in ordinal order.
            var regionCodes = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
            {
                try
                {
                    // Some culture names make RegionInfo throw ArgumentException, which is
                    // swallowed so the scan continues; codes that are not two letters long, such
                    // as numeric region codes, are left out.
                    var code = new RegionInfo(culture.Name).TwoLetterISORegionName;
                    if (code.Length == 2) regionCodes.Add(code);
                }
                catch (ArgumentException) { }
            }
            // Essentials go through RegionInfo first, so they get the OS's names wherever it knows
            // the region.
            foreach (var essential in Essentials) regionCodes.Add(essential.CountryCode);

            foreach (var code in regionCodes)
            {
                RegionInfo region;
                // A code RegionInfo rejects, possibly one of the essentials, is skipped here; the
                // essentials step below then supplies its entry.
                try { region = new RegionInfo(code); }
                catch (ArgumentException) { continue; }
                // Regions with no ISO currency code produce no entry.
                if (string.IsNullOrWhiteSpace(region.ISOCurrencySymbol)) continue;
                // Keep the native localized display symbol for every currency.
                // The formatter may add directional Unicode marks that are
                // invisible in a picker but become visible clutter elsewhere.
                // Remove those controls without transliterating the original
                // character shapes.
                var symbol = CleanSymbol(region.CurrencySymbol, region.ISOCurrencySymbol);
                // Names go through SafeName, so a blank English name falls back to the native name
                // and then to the ISO code.
                options.Add(new CurrencyOption
                {
                    CountryCode = region.TwoLetterISORegionName,
                    CountryName = SafeName(region.EnglishName, region.NativeName, region.TwoLetterISORegionName),
                    CurrencyName = SafeName(region.CurrencyEnglishName, region.CurrencyNativeName, region.ISOCurrencySymbol),
                    CurrencyCode = region.ISOCurrencySymbol,
                    Symbol = symbol,
                });
            }
        }
        finally
        {
            // Runs before the sort below, so the country-name ordering uses the caller's culture
            // and not the language's culture.
            Thread.CurrentThread.CurrentUICulture = previousCulture;
        }

        // Essentials only fill gaps. A country already built from RegionInfo keeps that
        // entry, and the hand-written one is added only when the country is absent.
        var present = options.Select(option => option.CountryCode).ToHashSet(StringComparer.OrdinalIgnoreCase);
        foreach (var essential in Essentials)
        {
            // HashSet.Add returns false for a country already present, so the test and the insert
            // are one step. DE and FR share EUR but are different countries, so both are added.
            if (present.Add(essential.CountryCode)) options.Add(essential);
        }

        // Keeps the first entry for each Id, compared ignoring case, so entries built from
        // RegionInfo win over essentials appended after them. The list is then sorted by country
        // name in the current culture, with the currency code as the tie-breaker.
        var result = options
            .GroupBy(option => option.Id, StringComparer.OrdinalIgnoreCase)
            .Select(group => group.First())
            .OrderBy(option => option.CountryName, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(option => option.CurrencyCode, StringComparer.OrdinalIgnoreCase)
            .ToList();
        // Guarantees the cached list is never empty.
        if (result.Count == 0) result.Add(CurrencyOption.Fallback);
        Cache[language] = result;
        return result;
    }

    /// <summary>
    /// Preference order: saved country plus code, then the first entry with the saved code, then US
    /// with USD, then any USD entry, then the first entry, then Fallback. For example, with a saved
    /// DE/EUR and no DE entry, the first EUR entry in country-name order is returned.
    /// </summary>
    public static CurrencyOption InitialOption(IReadOnlyList<CurrencyOption> options, AppState state)
    {
        var country = state.SavedCurrencyCountry;
        var code = state.SavedCurrencyCode;
        // An exact match needs both saved values; a saved code without a country still reaches the
        // currency-only step.
        if (!string.IsNullOrEmpty(country) && !string.IsNullOrEmpty(code))
        {
            var exact = options.FirstOrDefault(option =>
                string.Equals(option.CountryCode, country, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(option.CurrencyCode, code, StringComparison.OrdinalIgnoreCase));
            if (exact != null) return exact;
        }
        if (!string.IsNullOrEmpty(code))
        {
            var currencyOnly = options.FirstOrDefault(option =>
                string.Equals(option.CurrencyCode, code, StringComparison.OrdinalIgnoreCase));
            if (currencyOnly != null) return currencyOnly;
        }
        // Fallback is reached only when the list is empty, which cannot happen for a list returned
        // by Options.
        return options.FirstOrDefault(option => string.Equals(option.CountryCode, "US", StringComparison.OrdinalIgnoreCase) &&
                                                string.Equals(option.CurrencyCode, "USD", StringComparison.OrdinalIgnoreCase))
               ?? options.FirstOrDefault(option => option.CurrencyCode == "USD")
               ?? options.FirstOrDefault()
               ?? CurrencyOption.Fallback;
    }

    public static IReadOnlyList<CurrencyOption> Filter(IReadOnlyList<CurrencyOption> options, string? query)
    {
        // A null or whitespace-only query returns the input list itself rather than a copy.
        var text = (query ?? "").Trim();
        if (text.Length == 0) return options;
        // An entry matches when any of its five fields contains the text; the result is a new list
        // in the input order.
        return options.Where(option =>
                Contains(option.CountryName, text) ||
                Contains(option.CurrencyName, text) ||
                Contains(option.CurrencyCode, text) ||
                Contains(option.CountryCode, text) ||
                Contains(option.Symbol, text))
            .ToList();
    }

    /// <summary>
    /// A culture-aware, case-insensitive substring test under the current culture.
    /// </summary>
    private static bool Contains(string source, string value)
        => source.IndexOf(value, StringComparison.CurrentCultureIgnoreCase) >= 0;

    private static CultureInfo ResolveCulture(AppLanguage language)
    {
        // A code the platform does not recognise falls back to the invariant culture instead of
        // failing the build.
        try { return CultureInfo.GetCultureInfo(AppLanguageInfo.Code(language)); }
        catch (CultureNotFoundException) { return CultureInfo.InvariantCulture; }
    }

    /// <summary>
    /// Returns the first non-blank of primary and fallback, otherwise last. Country and currency
    /// names pass the English name first, so they stay English whatever the UI culture.
    /// </summary>
    private static string SafeName(string primary, string fallback, string last)
    {
        if (!string.IsNullOrWhiteSpace(primary)) return primary;
        return string.IsNullOrWhiteSpace(fallback) ? last : fallback;
    }

    private static string CleanSymbol(string symbol, string currencyCode)
    {
        // Removes the left-to-right mark, the right-to-left mark and the Arabic letter mark, then
        // trims. A symbol made only of such marks ends up empty, and the ISO code is used instead.
        var cleaned = (symbol ?? "")
            .Replace("\u200E", "")
            .Replace("\u200F", "")
            .Replace("\u061C", "")
            .Trim();
        return cleaned.Length == 0 ? currencyCode : cleaned;
    }
}
