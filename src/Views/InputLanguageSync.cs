/*
 * Switches the keyboard input language of the active window to match either the app language or an
 * input language set explicitly on the focused control. Apply resolves the requested culture.
 * SelectInstalledLanguage then picks a match from the installed input languages. Neutral cultures
 * match by two-letter language code, specific cultures by full name, and the current language is
 * preferred. The listed exceptions are swallowed, so a failed switch leaves the input language
 * unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using DaltaRen.Desktop.Core;

namespace DaltaRen.Desktop.Views;

internal static class InputLanguageSync
{
    internal static void Apply(
        Window window,
        AppLanguage language,
        IInputElement? focusedElement = null)
    {
        // Does nothing for an inactive window or for a call made off the window's dispatcher
        // thread.
        if (!window.IsActive || !window.Dispatcher.CheckAccess()) return;
        try
        {
            var requested = CultureInfo.GetCultureInfo(AppLanguageInfo.Code(language));
            var focused = (focusedElement ?? Keyboard.FocusedElement) as DependencyObject;
            // Only a focused element inside this window can override the app language.
            if (focused is not null && Window.GetWindow(focused) == window)
            {
                var explicitInputLanguage = DependencyPropertyHelper.GetValueSource(
                    focused,
                    InputLanguageManager.InputLanguageProperty);
                // A local, styled, inherited or bound value counts as an explicit choice; only the
                // property default leaves the app language in effect.
                if (explicitInputLanguage.BaseValueSource != BaseValueSource.Default ||
                    explicitInputLanguage.IsExpression)
                {
                    requested = InputLanguageManager.GetInputLanguage(focused);
                    // Some standard controls expose Invariant as their DependencyProperty
                    // default. That only means "unspecified", not the culture to impose.
                    if (requested is null || requested.Equals(CultureInfo.InvariantCulture))
                        return;
                }
            }

            var currentManager = InputLanguageManager.Current;
            if (currentManager.AvailableInputLanguages is not IEnumerable available)
                return;
            var installed = available.OfType<CultureInfo>();
            var current = currentManager.CurrentInputLanguage;
            var selected = SelectInstalledLanguage(installed, requested, current);
            // Skips the assignment when nothing installed matches or the match is already current.
            if (selected is not null && !selected.Equals(current))
                currentManager.CurrentInputLanguage = selected;
        }
        catch (Exception error)
            when (error is ArgumentException or InvalidOperationException or
                      System.Runtime.InteropServices.COMException or NotSupportedException or
                      System.Security.SecurityException)
        {
        }
    }

    internal static CultureInfo? SelectInstalledLanguage(
        IEnumerable<CultureInfo> installed,
        CultureInfo requested,
        CultureInfo? current)
    {
        // Invariant means no preference, so null leaves the input language alone.
        if (requested.Equals(CultureInfo.InvariantCulture)) return null;
        var compatible = installed
            .Where(culture => requested.IsNeutralCulture
                ? string.Equals(culture.TwoLetterISOLanguageName, requested.TwoLetterISOLanguageName,
                    StringComparison.OrdinalIgnoreCase)
                : string.Equals(culture.Name, requested.Name, StringComparison.OrdinalIgnoreCase))
            .ToArray();
        // A neutral "en" with en-US and en-GB installed and en-GB current keeps en-GB; if fr-FR is
        // current, en-US, the first listed, wins.
        return compatible.FirstOrDefault(culture => culture.Equals(current))
            ?? compatible.FirstOrDefault();
    }
}
