// Replacement for the maker's MPCWpfControlLibrary, which can't be had: see README.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using MPCWpfControlLibrary.PieChart.MyMusicTutor;

namespace MPCWpfControlLibrary.PieChart
{
    /// <summary>
    /// Draws one slice for each item of its DataContext list, sized by the item's
    /// PlottedProperty and coloured by ColorSelector. HoleSize is the share of the radius
    /// left empty in the middle.
    /// </summary>
    public class PiePlotter : FrameworkElement
    {
        public PiePlotter()
        {
            DataContextChanged += (sender, e) => InvalidateVisual();
        }

        public IndexedColorSelector ColorSelector { get; set; }

        public double HoleSize { get; set; }

        public string PlottedProperty { get; set; }

        /// <summary>
        /// The PlottedProperty value of each item of a DataContext list, read by reflection.
        /// </summary>
        internal static List<double> PlottedValues(object dataContext, string plottedProperty)
        {
            var values = new List<double>();
            var items = dataContext as IEnumerable;
            if (items == null || string.IsNullOrEmpty(plottedProperty))
            {
                return values;
            }
            foreach (var item in items)
            {
                var property = item.GetType().GetProperty(plottedProperty);
                values.Add(Convert.ToDouble(property.GetValue(item, null)));
            }
            return values;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var values = PlottedValues(DataContext, PlottedProperty);
            var total = values.Sum();
            if (total <= 0 || ColorSelector == null)
            {
                return;
            }
            var outer = Math.Min(RenderSize.Width, RenderSize.Height) / 2;
            var inner = outer * HoleSize;
            var center = new Point(RenderSize.Width / 2, RenderSize.Height / 2);
            var startAngle = 0.0;
            for (var i = 0; i < values.Count; i++)
            {
                var sweep = 360 * values[i] / total;
                if (sweep > 0)
                {
                    var brush = ColorSelector.Brushes[i % ColorSelector.Brushes.Count];
                    drawingContext.DrawGeometry(brush, new Pen(Brushes.White, 1), Slice(center, inner, outer, startAngle, sweep));
                }
                startAngle += sweep;
            }
        }

        private static Geometry Slice(Point center, double inner, double outer, double startAngle, double sweep)
        {
            if (sweep >= 359.99)
            {
                var ring = new GeometryGroup { FillRule = FillRule.EvenOdd };
                ring.Children.Add(new EllipseGeometry(center, outer, outer));
                ring.Children.Add(new EllipseGeometry(center, inner, inner));
                return ring;
            }
            var isLarge = sweep > 180;
            var figure = new PathFigure { StartPoint = PointAt(center, outer, startAngle), IsClosed = true };
            figure.Segments.Add(new ArcSegment(PointAt(center, outer, startAngle + sweep), new Size(outer, outer), 0, isLarge, SweepDirection.Clockwise, true));
            figure.Segments.Add(new LineSegment(PointAt(center, inner, startAngle + sweep), true));
            figure.Segments.Add(new ArcSegment(PointAt(center, inner, startAngle), new Size(inner, inner), 0, isLarge, SweepDirection.Counterclockwise, true));
            return new PathGeometry(new[] { figure });
        }

        private static Point PointAt(Point center, double radius, double angle)
        {
            var radians = (angle - 90) * Math.PI / 180;
            return new Point(center.X + radius * Math.Cos(radians), center.Y + radius * Math.Sin(radians));
        }
    }
}
