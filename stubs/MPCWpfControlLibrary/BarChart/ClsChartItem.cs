// Replacement for the maker's MPCWpfControlLibrary, which can't be had: see README.md.
using System.Windows.Media;

namespace MPCWpfControlLibrary.BarChart
{
    /// <summary>
    /// One bar of a BarChart.
    /// </summary>
    public class ClsChartItem
    {
        public ClsChartItem(int id, Color color, string text, double value)
        {
            Id = id;
            Color = color;
            Text = text;
            Value = value;
        }

        public Color Color { get; private set; }
        public int Id { get; private set; }
        public string Text { get; private set; }
        public double Value { get; set; }
    }
}
