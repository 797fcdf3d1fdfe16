// Replacement for the maker's MPCWpfControlLibrary, which can't be had: see README.md.
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace MPCWpfControlLibrary.PieChart.MyMusicTutor
{
    /// <summary>
    /// Gives item i of a chart the brush Brushes[i].
    /// </summary>
    public class IndexedColorSelector
    {
        public Collection<Brush> Brushes { get; private set; } = new Collection<Brush>();

        public void SetBrushes(Collection<Brush> brushes)
        {
            Brushes = brushes;
        }
    }
}
