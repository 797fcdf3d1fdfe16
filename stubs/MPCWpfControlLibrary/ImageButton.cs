// Replacement for the maker's MPCWpfControlLibrary, which can't be had: see README.md.
using System.Windows;
using System.Windows.Media;

namespace MPCWpfControlLibrary
{
    /// <summary>
    /// A clickable button. No caller gives it an image, so it draws a plain placeholder;
    /// callers handle MouseLeftButtonUp themselves and ignore clicks while Enabled is false.
    /// </summary>
    public class ImageButton : FrameworkElement
    {
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                Opacity = value ? 1 : 0.4;
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRoundedRectangle(Brushes.LightSteelBlue, new Pen(Brushes.SteelBlue, 2),
                                                new Rect(RenderSize), 6, 6);
        }

        private bool _enabled = true;
    }
}
