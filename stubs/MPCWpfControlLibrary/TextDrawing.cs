// Replacement for the maker's MPCWpfControlLibrary, which can't be had: see README.md.
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace MPCWpfControlLibrary
{
    /// <summary>
    /// Lays out the text that the replacement controls draw in OnRender.
    /// </summary>
    internal static class TextDrawing
    {
        public static FormattedText Format(Visual visual, string text, double size, Brush brush)
        {
            return new FormattedText(text ?? "", CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                                     new Typeface("Segoe UI"), size, brush ?? Brushes.Black,
                                     VisualTreeHelper.GetDpi(visual).PixelsPerDip);
        }
    }
}
