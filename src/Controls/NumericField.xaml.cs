/*
 * Provides a decimal input control: a label, a text box named Input and an error message, all
 * exposed as dependency properties. Value binds two-way by default, and values set from outside
 * are copied into the text box. Typed text is normalized through DecimalText.Normalize, written
 * back to Value, clears Error and raises ValueEdited. HasError is derived from Error and is never
 * set from outside. The _normalizing flag keeps the handler's own rewrite of the text from running
 * the handler again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DaltaRen.Desktop.Core;

namespace DaltaRen.Desktop.Controls;

public partial class NumericField : UserControl
{
    public static readonly DependencyProperty DashboardAppearanceProperty =
        DependencyProperty.Register(nameof(DashboardAppearance), typeof(bool), typeof(NumericField), new PropertyMetadata(false));

    public static readonly DependencyProperty LabelProperty =
        DependencyProperty.Register(nameof(Label), typeof(string), typeof(NumericField), new PropertyMetadata(""));

    public static readonly DependencyProperty ValueProperty =
        DependencyProperty.Register(nameof(Value), typeof(string), typeof(NumericField),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

    public static readonly DependencyProperty ShowLabelProperty =
        DependencyProperty.Register(nameof(ShowLabel), typeof(bool), typeof(NumericField), new PropertyMetadata(true));

    public static readonly DependencyProperty ErrorProperty =
        DependencyProperty.Register(nameof(Error), typeof(string), typeof(NumericField), new PropertyMetadata("", OnErrorChanged));

    public static readonly DependencyProperty HasErrorProperty =
        DependencyProperty.Register(nameof(HasError), typeof(bool), typeof(NumericField), new PropertyMetadata(false));

    /// <summary>
    /// True only while Input_TextChanged replaces the text itself, so the nested TextChanged it
    /// causes returns at once instead of recursing.
    /// </summary>
    private bool _normalizing;

    public NumericField() => InitializeComponent();

    public bool DashboardAppearance
    {
        get => (bool)GetValue(DashboardAppearanceProperty);
        set => SetValue(DashboardAppearanceProperty, value);
    }

    public string Label
    {
        get => (string)GetValue(LabelProperty);
        set => SetValue(LabelProperty, value);
    }

    public string Value
    {
        get => (string)GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    public bool ShowLabel
    {
        get => (bool)GetValue(ShowLabelProperty);
        set => SetValue(ShowLabelProperty, value);
    }

    public string Error
    {
        get => (string)GetValue(ErrorProperty);
        set => SetValue(ErrorProperty, value);
    }

    public bool HasError
    {
        get => (bool)GetValue(HasErrorProperty);
        // Only OnErrorChanged writes this, so it always reflects whether Error holds
        // non-whitespace text.
        private set => SetValue(HasErrorProperty, value);
    }

    public event RoutedEventHandler? ValueEdited;

    private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not NumericField field) return;
        // Null becomes an empty string. The text box is only written when it differs, so an equal
        // value does not reset the caret. A normalized external value then finds Value equal in
        // the handler and raises no ValueEdited.
        if (field.Input.Text != (string)(e.NewValue ?? "")) field.Input.Text = (string)(e.NewValue ?? "");
    }

    private static void OnErrorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is NumericField field) field.HasError = !string.IsNullOrWhiteSpace(field.Error);
    }

    private void Input_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (_normalizing) return;
        var before = Input.Text;
        var normalized = DecimalText.Normalize(before);
        if (normalized != before)
        {
            // Clamped to the old text's length so the slice below can't go out of range.
            var caret = Math.Max(0, Math.Min(Input.CaretIndex, before.Length));
            // Normalizing only the text before the caret gives the caret's new position. If that
            // prefix normalizes to 3 characters, the caret lands at index 3, capped at the new
            // length.
            var numericBefore = DecimalText.Normalize(before[..caret]).Length;
            _normalizing = true;
            Input.Text = normalized;
            Input.CaretIndex = Math.Min(numericBefore, normalized.Length);
            _normalizing = false;
        }
        // Runs for both user edits and normalizing rewrites. A programmatic Value that already
        // matches the text changes nothing and raises no event.
        if (Value != Input.Text)
        {
            Value = Input.Text;
            // Any edit clears the previous validation message, which also turns HasError off.
            Error = "";
            ValueEdited?.Invoke(this, new RoutedEventArgs());
        }
    }

    private void Input_GotFocus(object sender, RoutedEventArgs e) => Input.SelectAll();

    private void Input_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e) => Input.SelectAll();

    /// <summary>
    /// Hides the base Focus with a void method, so callers typed as NumericField send keyboard
    /// focus to the inner text box.
    /// </summary>
    public new void Focus() => Input.Focus();
}
