/*
 * Checks the saved settings held by AppState: the chosen currency, the language with its change
 * event, and the methodology notice. It also checks the currency search. Each settings test
 * deletes the settings file first and shares the saved-state collection with the licence tests.
 * WindowRuleTests covers stateless window helpers: keyboard layout choice, caret scrolling, help
 * texts and change notification on candidate rows.
 */
using System.ComponentModel;
using System.Globalization;
using DaltaRen.Desktop.Controls;
using DaltaRen.Desktop.Core;
using DaltaRen.Desktop.Services;
using DaltaRen.Desktop.Views;

namespace DaltaRen.Desktop.Tests;

[Collection(SavedState.Name)]
public sealed class SettingsTests : IDisposable
{
    /// <summary>
    /// With no settings file present, every test starts from the defaults.
    /// </summary>
    public SettingsTests() { if (File.Exists(AppState.SettingsPath)) File.Delete(AppState.SettingsPath); }

    /// <summary>
    /// AppState.Current is shared, so an Arabic language left over from a test would leak into
    /// later ones.
    /// </summary>
    public void Dispose() => AppState.Current.Language = AppLanguage.English;

    [Fact]
    public void CurrencyChoiceIsSavedAndOfferedNextTime()
    {
        var options = CurrencyCatalog.Options(AppLanguage.English);
        // Without a saved currency, the initial choice is US_USD.
        Assert.Equal("US_USD", CurrencyCatalog.InitialOption(options, AppState.Load()).Id);

        var dinar = Assert.Single(CurrencyCatalog.Filter(options, "IQD"));
        AppState.Current.SaveCurrency(dinar);

        Assert.Equal("IQ_IQD", CurrencyCatalog.InitialOption(options, AppState.Load()).Id);
        // A saved currency whose country is gone still finds the currency.
        AppState.Current.SaveCurrency(new CurrencyOption { CountryCode = "XX", CurrencyCode = "EUR" });
        Assert.Equal("EUR", CurrencyCatalog.InitialOption(options, AppState.Load()).CurrencyCode);
    }

    [Fact]
    public void CurrencySearchMatchesNamesCodesAndSymbols()
    {
        var options = CurrencyCatalog.Options(AppLanguage.Arabic);
        // A whitespace-only query returns the same list instance, unfiltered.
        Assert.Same(options, CurrencyCatalog.Filter(options, "  "));
        var dinars = CurrencyCatalog.Filter(options, "dinar");
        Assert.Contains(dinars, option => option.CurrencyCode == "KWD");
        Assert.All(dinars, option => Assert.Contains("dinar", option.CurrencyName, StringComparison.OrdinalIgnoreCase));
        Assert.Contains(CurrencyCatalog.Filter(options, "€"), option => option.CountryCode == "DE");
        Assert.Contains(CurrencyCatalog.Filter(options, "Germany"), option => option.Id == "DE_EUR");
        // Even with the catalog built in Arabic, this country name is asserted as "Iraq".
        Assert.Equal("Iraq", options.Single(option => option.Id == "IQ_IQD").CountryName);
        Assert.Empty(CurrencyCatalog.Filter(options, "no such currency"));
    }

    [Fact]
    public void LanguageIsSavedAndAnnounced()
    {
        var state = AppState.Current;
        var announced = 0;
        void Count(object? sender, EventArgs e) => announced++;
        state.LanguageChanged += Count;
        try
        {
            state.Language = AppLanguage.Arabic;
            // Setting the same value a second time raises no event, so the count stays at 1.
            state.Language = AppLanguage.Arabic;
        }
        finally { state.LanguageChanged -= Count; }

        Assert.Equal(1, announced);
        Assert.Equal(AppLanguage.Arabic, AppState.Load().Language);
        Assert.True(state.Language.IsRightToLeft());
        // Language codes match regardless of case.
        Assert.Equal(AppLanguage.Arabic, AppLanguageInfo.FromCode("AR"));
        Assert.Equal("DaltaRen – مدخلات تصميم النظام", L10n.T("appTitle", state.Language));
        Assert.Equal("Données de charge", L10n.T("loadData", AppLanguage.French));
        Assert.Equal("Данные нагрузки", L10n.T("loadData", AppLanguage.Russian));
    }

    [Fact]
    public void UnreadableSettingsGiveTheDefaults()
    {
        // Malformed JSON yields the defaults instead of throwing.
        File.WriteAllText(AppState.SettingsPath, "{ not json");
        var state = AppState.Load();

        Assert.Equal(AppLanguage.English, state.Language);
        Assert.Null(state.SavedCurrencyCode);
        Assert.False(state.MethodologyNoticeHidden);
    }

    [Fact]
    public void MethodologyNoticeChoiceIsSavedAndCanBeMadeAgain()
    {
        Assert.False(AppState.Load().MethodologyNoticeHidden);

        AppState.Current.AcceptMethodologyNotice(doNotShowAgain: true);
        Assert.True(AppState.Load().MethodologyNoticeHidden);

        AppState.Current.ReopenMethodologyNotice();
        Assert.False(AppState.Load().MethodologyNoticeHidden);
    }
}

/// <summary>
/// Rules of the windows' own parts that keep no saved state.
/// </summary>
public class WindowRuleTests
{
    [Fact]
    public void KeyboardFollowsTheLanguageWhereALayoutIsInstalled()
    {
        var installed = new[] { "en-US", "ar-IQ", "ar-SA" }.Select(CultureInfo.GetCultureInfo).ToList();
        var arabic = CultureInfo.GetCultureInfo("ar");

        // For Arabic with en-US active, the first installed Arabic layout, ar-IQ, is picked. When
        // ar-SA is already active, it is kept. Russian has no layout, so the result is null.
        Assert.Equal("ar-IQ", InputLanguageSync.SelectInstalledLanguage(installed, arabic, installed[0])?.Name);
        Assert.Equal("ar-SA", InputLanguageSync.SelectInstalledLanguage(installed, arabic, installed[2])?.Name);
        Assert.Null(InputLanguageSync.SelectInstalledLanguage(installed, CultureInfo.GetCultureInfo("ru"), installed[0]));
    }

    [Fact]
    public void NumberBoxScrollsToKeepTheCaretInView()
    {
        // The expected values fit one rule. If the first value (80) is under the second (100), the
        // offset is 0. A caret past the right edge gives 121 + 2 − 100 = 23. A caret at −10 with
        // offset 50 gives 50 − 10 − 2 = 38. And 90 + 151 + 2 − 100 = 143 is held to 200 − 100 =
        // 100.
        Assert.Equal(0, TextViewport.OffsetForCaret(80, 100, 0, 70, 71));
        // Past the right edge: scrolled so the caret sits 2 inside it.
        Assert.Equal(23, TextViewport.OffsetForCaret(200, 100, 0, 120, 121));
        Assert.Equal(38, TextViewport.OffsetForCaret(200, 100, 50, -10, -9));
        Assert.Equal(100, TextViewport.OffsetForCaret(200, 100, 90, 150, 151));
    }

    [Fact]
    public void HelpAdviceHasItsTextsInEveryLanguage()
    {
        // Each title and help text must differ from its key in every language.
        foreach (var topic in new[] { "inverter", "battery", "panel", "environment" })
        foreach (var key in new[] { topic + "HelpTitle", topic + "Help" })
        foreach (var language in AppLanguageInfo.All)
            Assert.NotEqual(key, L10n.T(key, language));
        // Shows that Arabic has its own help text, not the English one.
        Assert.NotEqual(L10n.T("panelHelp", AppLanguage.English), L10n.T("panelHelp", AppLanguage.Arabic));
    }

    [Fact]
    public void CandidateRowEditsAreAnnouncedOnlyWhenTheyChange()
    {
        var panel = new PanelOption(275);
        var changed = new List<string?>();
        panel.PropertyChanged += (_, e) => changed.Add(e.PropertyName);

        panel.Price = "120";
        panel.Price = "120";
        panel.IsSelected = true;

        // Setting Price to the same value a second time raises no event.
        Assert.Equal(["Price", "IsSelected"], changed);
    }
}
