// Replacement for the maker's MPCWpfControlLibrary, which can't be had: see README.md.
using System.Windows.Media;

namespace MPCWpfControlLibrary.PieChart
{
    /// <summary>
    /// One slice of a pie chart and one row of its legend.
    /// </summary>
    public class PieChartData
    {
        public Brush ForegroundColor { get; set; }
        public string Percentage { get; set; }
        public double Results { get; set; }
        public string Text { get; set; }
    }
}
