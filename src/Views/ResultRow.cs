/*
 * Builds result rows in code and appends them to any WPF Panel. Add makes a two-column label/value
 * row, and AddComparison makes a label row with two fixed-width cells for the minimum and maximum.
 * Styles and brushes are looked up by key in Application.Current.Resources on every call.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DaltaRen.Desktop.Views;

/// <summary>Readable label / value row used by the result pages.</summary>
internal static class ResultRow
{
    public static void Add(Panel parent, string label, string value)
    {
        var row = new Grid { Margin = new Thickness(0, 4, 0, 4) };
        // The star column takes whatever width is left after the Auto value column has sized
        // itself to its text.
        row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

        var labelText = new TextBlock { Text = label };
        labelText.Style = (Style)Application.Current.Resources["RowLabel"];

        // The 12-unit left margin keeps the value apart from a long label.
        var valueText = new TextBlock { Text = value, Margin = new Thickness(12, 0, 0, 0), TextAlignment = TextAlignment.Right };
        valueText.Style = (Style)Application.Current.Resources["RowValue"];
        Grid.SetColumn(valueText, 1);

        row.Children.Add(labelText);
        row.Children.Add(valueText);
        parent.Children.Add(row);
    }

    public static void AddComparison(Panel parent, string label, string minimum, string maximum, bool header = false)
    {
        var row = new Grid { Margin = new Thickness(0, 5, 0, 5) };
        row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        // Both cells have a fixed width of 74, so minimum and maximum values line up in the same
        // columns across rows.
        row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(74) });
        row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(74) });

        var labelText = new TextBlock { Text = label };
        labelText.Style = (Style)Application.Current.Resources["RowLabel"];
        row.Children.Add(labelText);

        // A header row colors the minimum heading with SuccessBrush and the maximum with MaxBrush;
        // data rows use TextPrimary for both.
        var minText = MakeCell(minimum, header ? (Brush)Application.Current.Resources["SuccessBrush"] : (Brush)Application.Current.Resources["TextPrimary"]);
        Grid.SetColumn(minText, 1);
        row.Children.Add(minText);

        var maxText = MakeCell(maximum, header ? (Brush)Application.Current.Resources["MaxBrush"] : (Brush)Application.Current.Resources["TextPrimary"]);
        Grid.SetColumn(maxText, 2);
        row.Children.Add(maxText);

        parent.Children.Add(row);
    }

    /// <summary>
    /// Centered wrapping text lets a long value fold onto more lines within its 74-wide column
    /// instead of spilling over.
    /// </summary>
    private static TextBlock MakeCell(string text, Brush brush) => new()
    {
        Text = text,
        Foreground = brush,
        FontSize = 15,
        FontWeight = FontWeights.SemiBold,
        TextAlignment = TextAlignment.Center,
        TextWrapping = TextWrapping.Wrap,
        VerticalAlignment = VerticalAlignment.Center,
    };
}
