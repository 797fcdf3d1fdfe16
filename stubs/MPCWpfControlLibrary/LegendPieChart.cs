// Replacement for the maker's MPCWpfControlLibrary, which can't be had: see README.md.
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using MPCWpfControlLibrary.PieChart;
using MPCWpfControlLibrary.PieChart.MyMusicTutor;

namespace MPCWpfControlLibrary
{
    /// <summary>
    /// The legend of a pie chart: for each PieChartData of its DataContext list, a square in
    /// the item's brush, its Text, its plotted value and its Percentage.
    /// </summary>
    public class LegendPieChart : FrameworkElement
    {
        public LegendPieChart()
        {
            DataContextChanged += (sender, e) => InvalidateVisual();
        }

        public IndexedColorSelector ColorSelector { get; set; }

        public string PlottedProperty { get; set; }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var items = DataContext as IList;
            if (items == null || ColorSelector == null)
            {
                return;
            }
            var values = PiePlotter.PlottedValues(items, PlottedProperty);
            for (var i = 0; i < items.Count; i++)
            {
                var data = items[i] as PieChartData;
                if (data == null)
                {
                    continue;
                }
                var top = i * 30.0;
                drawingContext.DrawRectangle(ColorSelector.Brushes[i % ColorSelector.Brushes.Count], null, new Rect(0, top, 20, 20));
                var row = string.Format(CultureInfo.CurrentCulture, "{0}  {1}  {2}", data.Text, values[i], data.Percentage);
                drawingContext.DrawText(TextDrawing.Format(this, row, 16, data.ForegroundColor), new Point(30, top));
            }
        }
    }
}
