// Replacement for the maker's MPCWpfControlLibrary, which can't be had: see README.md.
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace MPCWpfControlLibrary
{
    /// <summary>
    /// A button that a click checks or unchecks. It shows CurrentImageSource, or
    /// HighlightedImageSource while the mouse is over it, over a plain placeholder, with
    /// ButtonText on top.
    /// </summary>
    public class CheckedImageButton : FrameworkElement
    {
        public static readonly RoutedEvent ImageButtonCheckedChangedEvent =
            EventManager.RegisterRoutedEvent("ImageButtonCheckedChanged", RoutingStrategy.Bubble,
                                             typeof(RoutedEventHandler), typeof(CheckedImageButton));

        public event RoutedEventHandler ImageButtonCheckedChanged
        {
            add { AddHandler(ImageButtonCheckedChangedEvent, value); }
            remove { RemoveHandler(ImageButtonCheckedChangedEvent, value); }
        }

        public string ButtonText
        {
            get { return _buttonText; }
            set
            {
                _buttonText = value;
                InvalidateVisual();
            }
        }

        /// <summary>
        /// The event is raised only when the value changes, so that handlers that set the
        /// other button of a pair settle.
        /// </summary>
        public bool Checked
        {
            get { return _checked; }
            set
            {
                if (_checked == value)
                {
                    return;
                }
                _checked = value;
                CurrentImageSource = _checked ? CheckedImageSource : ImageSource;
                RaiseEvent(new RoutedEventArgs(ImageButtonCheckedChangedEvent, this));
            }
        }

        public ImageSource CheckedImageSource { get; set; }

        public ImageSource CurrentImageSource
        {
            get { return _currentImageSource; }
            set
            {
                _currentImageSource = value;
                InvalidateVisual();
            }
        }

        public ImageSource HighlightedImageSource { get; set; }

        public ImageSource ImageSource { get; set; }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            InvalidateVisual();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            InvalidateVisual();
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            Checked = !Checked;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var bounds = new Rect(RenderSize);
            drawingContext.DrawRoundedRectangle(_checked ? Brushes.SteelBlue : Brushes.LightSteelBlue,
                                                new Pen(Brushes.SteelBlue, 2), bounds, 6, 6);
            var image = IsMouseOver && HighlightedImageSource != null ? HighlightedImageSource : CurrentImageSource;
            if (image != null)
            {
                drawingContext.DrawImage(image, bounds);
            }
            var text = TextDrawing.Format(this, _buttonText, 14, _checked ? Brushes.White : Brushes.Black);
            drawingContext.DrawText(text, new Point((RenderSize.Width - text.Width) / 2, (RenderSize.Height - text.Height) / 2));
        }

        private string _buttonText = "";
        private bool _checked;
        private ImageSource _currentImageSource;
    }
}
