/*
 * Computes the horizontal scroll offset that brings the caret back into view while keeping it a
 * small margin away from either edge of the viewport.
 */
using System;

namespace DaltaRen.Desktop.Controls;

internal static class TextViewport
{
    internal static double OffsetForCaret(double extentWidth, double viewportWidth, double currentOffset, double caretLeft, double caretRight)
    {
        if (viewportWidth <= 0 || extentWidth <= viewportWidth) return 0;
        // The margin is 2 units, but it is halved for viewports narrower than 4. For example, a
        // width of 3 gives a margin of 1.5.
        double margin = Math.Min(2.0, viewportWidth / 2.0);
        double offset = currentOffset;
        if (caretLeft < margin) offset += caretLeft - margin;
        else if (caretRight > viewportWidth - margin) offset += caretRight - (viewportWidth - margin);
        return Math.Clamp(offset, 0, Math.Max(0, extentWidth - viewportWidth));
    }
}
