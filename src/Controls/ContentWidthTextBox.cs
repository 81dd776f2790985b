using System.Windows;
using System.Windows.Controls;

namespace DaltaRen.Desktop.Controls;

/// <summary>
/// The text box of a numeric field; it scrolls its text so that the caret stays in view.
/// </summary>
public class ContentWidthTextBox : TextBox
{
    protected override void OnSelectionChanged(RoutedEventArgs e)
    {
        base.OnSelectionChanged(e);
        if (!IsLoaded) return;
        var caret = GetRectFromCharacterIndex(CaretIndex);
        if (caret.IsEmpty) return;
        ScrollToHorizontalOffset(TextViewport.OffsetForCaret(ExtentWidth, ViewportWidth, HorizontalOffset, caret.Left, caret.Right));
    }
}
