using System.Windows;
using System.Windows.Controls;

namespace DaltaRen.Desktop.Controls;

/// <summary>
/// The titled card that holds one group of inputs or results.
/// </summary>
public class SectionCard : GroupBox
{
    public SectionCard() => Padding = new Thickness(8);

    public string Title
    {
        get => Header as string ?? "";
        set => Header = value;
    }
}
