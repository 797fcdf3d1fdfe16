// Replacement for the maker's MPCWpfControlLibrary, which can't be had: see README.md.
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace MPCWpfControlLibrary.BarChart
{
    /// <summary>
    /// A bar chart drawn from items that the caller hands in: one bar per item, its height the
    /// item's Value against the maximum, with the item's text under it.
    /// </summary>
    public class BarChart : FrameworkElement
    {
        public BarChart()
        {
            Reset();
        }

        public double BottomMargin { get; set; }
        public double LeftMargin { get; set; }
        public bool ShowValueOnBar { get; set; }
        public bool SmartAxisLabel { get; set; }
        public string Title { get; set; }
        public double TopMargin { get; set; }
        public string XAxisField { get; set; }
        public string XAxisText { get; set; }

        public string ToolTipText
        {
            get { return ToolTip as string; }
            set { ToolTip = string.IsNullOrEmpty(value) ? null : value; }
        }

        /// <summary>
        /// Removes the bars drawn.
        /// </summary>
        public void ClearChart()
        {
            _items = null;
            InvalidateVisual();
        }

        /// <summary>
        /// Draws the items; the chart keeps the list, so it is drawn again with the values it
        /// then holds.
        /// </summary>
        public void ManualGenerate(double maxValue, List<ClsChartItem> items)
        {
            _maxValue = maxValue;
            _items = items;
            InvalidateVisual();
        }

        /// <summary>
        /// Removes the bars and puts the settings back.
        /// </summary>
        public void Reset()
        {
            BottomMargin = 20;
            LeftMargin = 0;
            ShowValueOnBar = false;
            SmartAxisLabel = true;
            Title = "";
            ToolTipText = "";
            TopMargin = 0;
            XAxisField = "";
            XAxisText = "";
            ClearChart();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));
            var top = TopMargin;
            if (!string.IsNullOrEmpty(Title))
            {
                var title = TextDrawing.Format(this, Title, 14, Brushes.Black);
                drawingContext.DrawText(title, new Point((RenderSize.Width - title.Width) / 2, top));
                top += title.Height;
            }
            var plotHeight = RenderSize.Height - top - BottomMargin;
            if (!string.IsNullOrEmpty(XAxisText))
            {
                var axisText = TextDrawing.Format(this, XAxisText, 12, Brushes.Black);
                drawingContext.DrawText(axisText, new Point((RenderSize.Width - axisText.Width) / 2, RenderSize.Height - axisText.Height));
            }
            if (_items == null || _items.Count == 0 || _maxValue <= 0 || plotHeight <= 0)
            {
                return;
            }
            var slotWidth = (RenderSize.Width - LeftMargin) / _items.Count;
            var baseLine = top + plotHeight;
            for (var i = 0; i < _items.Count; i++)
            {
                var item = _items[i];
                var left = LeftMargin + i * slotWidth + slotWidth * 0.15;
                var width = slotWidth * 0.7;
                var height = plotHeight * System.Math.Min(item.Value, _maxValue) / _maxValue;
                drawingContext.DrawRectangle(new SolidColorBrush(item.Color), null, new Rect(left, baseLine - height, width, height));
                var label = TextDrawing.Format(this, item.Text, 12, Brushes.Black);
                drawingContext.DrawText(label, new Point(left + (width - label.Width) / 2, baseLine + 2));
                if (ShowValueOnBar)
                {
                    var value = TextDrawing.Format(this, item.Value.ToString(CultureInfo.CurrentCulture), 12, Brushes.Black);
                    var valueTop = height >= value.Height ? baseLine - height : baseLine - height - value.Height;
                    drawingContext.DrawText(value, new Point(left + (width - value.Width) / 2, valueTop));
                }
            }
        }

        private List<ClsChartItem> _items;
        private double _maxValue;
    }
}
