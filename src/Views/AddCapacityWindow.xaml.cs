/*
 * Asks for one positive whole number, a panel Pmax or a battery capacity in Ah depending on the
 * kind, and returns it through Ask. Ask opens the window modally and returns Result only when
 * Add_Click accepted a value; otherwise it returns null.
 */
using System.Windows;
using DaltaRen.Desktop.Core;

namespace DaltaRen.Desktop.Views;

public partial class AddCapacityWindow : DaltaRenWindow
{
    private readonly AddItemKind _kind;

    public int? Result { get; private set; }

    public AddCapacityWindow(AddItemKind kind)
    {
        _kind = kind;
        InitializeComponent();
        Loaded += (_, _) => ValueField.Focus();
    }

    protected override void ApplyTexts()
    {
        string title = T(_kind == AddItemKind.Panel ? "addCustomPanel" : "addCustomBattery");
        Title = title;
        TitleText.Text = title;
        ValueField.Label = T(_kind == AddItemKind.Panel ? "panelPmax" : "capacityAh");
        AddButton.Content = T("add");
        CancelButton.Content = T("cancel");
    }

    private void Add_Click(object sender, RoutedEventArgs e)
    {
        double? value = DecimalText.Parse(ValueField.Value);
        // Rejects unparsable, zero, negative and fractional input: null fails the pattern, and
        // 12.5 differs from its rounded 12, while 150 passes.
        if (value is not > 0d || value != Math.Round(value.Value))
        {
            ValueField.Error = T("greaterThanZero");
            return;
        }
        // The cast is exact because the value was just checked to be whole.
        Result = (int)value.Value;
        DialogResult = true;
        Close();
    }

    private void Cancel_Click(object sender, RoutedEventArgs e) => Close();

    public static int? Ask(Window owner, AddItemKind kind)
    {
        var window = new AddCapacityWindow(kind) { Owner = owner };
        return window.ShowDialog() == true ? window.Result : null;
    }
}
