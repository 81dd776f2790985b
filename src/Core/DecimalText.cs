using System.Globalization;

namespace DaltaRen.Desktop.Core;

public static class DecimalText
{
    /// <summary>
    /// Arabic-Indic and Persian digits a user may type (many keyboards insert them directly),
    /// plus decimal separators folded to a dot.
    /// </summary>
    private static readonly Dictionary<char, char> DigitMap = new()
    {
        ['٠'] = '0', ['۰'] = '0',
        ['١'] = '1', ['۱'] = '1',
        ['٢'] = '2', ['۲'] = '2',
        ['٣'] = '3', ['۳'] = '3',
        ['٤'] = '4', ['۴'] = '4',
        ['٥'] = '5', ['۵'] = '5',
        ['٦'] = '6', ['۶'] = '6',
        ['٧'] = '7', ['۷'] = '7',
        ['٨'] = '8', ['۸'] = '8',
        ['٩'] = '9', ['۹'] = '9',
        [','] = '.', ['٫'] = '.'
    };

    /// <summary>
    /// Keeps a numeric UI field safe regardless of how the text got there (paste, IME, RTL
    /// shaping): translates native digits to Latin, folds decimal commas, and strips anything
    /// that is not part of a single numeric literal.
    /// </summary>
    public static string Normalize(string rawValue)
    {
        if (rawValue is null)
            return "";

        // Native digits and decimal separators are mapped before filtering, so "١٢,٥" becomes
        // "12.5".
        var chars = rawValue.Trim().Select(c => DigitMap.TryGetValue(c, out var latin) ? latin : c).ToArray();
        if (chars.Length == 0)
            return "";

        var index = 0;
        var sign = "";
        // A sign is honoured only as the first character; later '-' or '+' are dropped like any
        // other symbol.
        if (chars[0] is '-' or '+')
        {
            sign = chars[0].ToString();
            index = 1;
        }

        var digits = new System.Text.StringBuilder();
        var hasDot = false;
        while (index < chars.Length)
        {
            var c = chars[index];
            // Characters other than digits and the first dot are skipped, so "1.2.3" becomes
            // "1.23" and "12 kW" becomes "12".
            if (c is >= '0' and <= '9')
            {
                digits.Append(c);
            }
            else if (c == '.' && !hasDot)
            {
                digits.Append(c);
                hasDot = true;
            }
            index++;
        }

        // Sign-only input returns just the sign, for example "-", which Parse then rejects.
        if (digits.Length == 0)
            return sign;
        // "3." stays as typed; ".5" gets a leading zero.
        if (digits[0] == '.')
            digits.Insert(0, '0');

        return sign + digits;
    }

    public static double? Parse(string? text)
    {
        // Returns null for empty, sign-only or digit-free text rather than throwing.
        return double.TryParse(Normalize(text), NumberStyles.Float, CultureInfo.InvariantCulture, out var result)
            ? result
            : null;
    }

    public static string Format(double value, int decimals = 2)
    {
        // Values within 1e-9 of a whole number print without decimals: 3.0000000001 gives "3",
        // while 2.5 gives "2.50".
        if (!double.IsNaN(value) && !double.IsInfinity(value) && Math.Abs(Math.Round(value) - value) < 0.000000001)
            return ((long)Math.Round(value)).ToString(CultureInfo.InvariantCulture);

        return value.ToString("F" + decimals, CultureInfo.InvariantCulture);
    }
}
