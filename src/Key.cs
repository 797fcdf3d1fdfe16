using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Timers;

namespace MyMusicTutor {
    /// <summary>
    /// Represents a colored key on the piano that can be highlighted when a button on
    /// the window is pressed.
    /// </summary>
    public class Key : DispatcherObject, IDisposable {
        #region Events
        /// <summary>
        /// Is raised when a key has finished its highlight timer.
        /// </summary>
        public static event EventHandler HighlightFinished;
        #endregion

        #region Properties
        /// <summary>
        /// The key/note the path represents, example "Db_3".
        /// </summary>
        public string KeyName { get; set; }
        /// <summary>
        /// The key/note the path represents, example "Db_3".
        /// </summary>
        public string PianoKeyName { get; set; }

        /// <summary>
        /// Reference to the underlying path that represents the bottom portion of a key,
        /// and is here to make the key appear 3-D by having it.
        /// </summary>
        public Path PathBottom { get; set; }

        /// <summary>
        /// Reference to the underlying path that represents the top portion of a key.
        /// </summary>
        public Path PathTop { get; set; }

        /// <summary>
        /// Reference to the piano, needed for determining which path to highlight during
        /// gameplay.
        /// </summary>
        public Canvas Piano { get; set; }
        #endregion

        #region Member Variables
        /// <summary>
        /// How long to highlight before unhighlighting the key.
        /// </summary>
        private readonly Timer _displayTimer = new Timer(3500);

        /// <summary>
        /// If the key is a black sharp/flat key.
        /// </summary>
        private readonly bool _isBlackKey;

        /// <summary>
        /// The piano canvas the highlight paths are drawn on.
        /// </summary>
        private readonly Canvas _piano;

        /// <summary>
        /// The highlight brush for the key.
        /// </summary>
        private SolidColorBrush _highlightBrush = new SolidColorBrush(Colors.DarkBlue);

        /// <summary>
        /// The brush in case the key is a black key, it is more of a gradient brush.
        /// </summary>
        private readonly LinearGradientBrush _highlightLinearGradientBrush = new LinearGradientBrush();

        /// <summary>
        /// A highlight path in case we turn that key off eventually.
        /// </summary>
        private readonly Path _highlightPathBottom = new Path();

        /// <summary>
        /// A highlight path in case we turn that key off eventually.
        /// </summary>
        private readonly Path _highlightPathTop = new Path();

        /// <summary>
        /// The highlight reflection brush for the key.
        /// </summary>
        private SolidColorBrush _highlightReflectionBrush = new SolidColorBrush(Colors.DarkBlue);

        /// <summary>
        /// The brush in case the key is a black key, it is more of a gradient brush.
        /// </summary>
        private readonly LinearGradientBrush _highlightReflectionLinearGradientBrush = new LinearGradientBrush();

        /// <summary>
        /// A highlight path in case we turn that key off eventually.
        /// </summary>
        private readonly Path _highlightReflectionPath = new Path();

        /// <summary>
        /// For black keys, this points to where the highlightPathTop should be drawn on the
        /// piano.
        /// </summary>
        private int _topPathIndex;

        /// <summary>
        /// Reference to the paths needed to display the correct underlying keys in gameplay.
        /// </summary>
        private readonly Path _reflectionPath = new Path();
        #endregion
        #region Methods
        /// <summary>
        /// A new Key out of thin air.
        /// </summary>
        public Key() { }
        /// <summary>
        /// A complete new key.
        /// </summary>
        public Key(string keyName, string pianoKeyName, Path bottomPath, Path topPath, Path reflectionPath, Canvas piano) {
            PathBottom = bottomPath;
            KeyName = keyName;
            _piano = piano;
            PianoKeyName = pianoKeyName;
            _reflectionPath = reflectionPath;
            PathTop = topPath;
            Piano = piano;

            // Any lowercase "b" in the top path's name, as in a "Db_3" style name, marks a black
            // key.
            if (PathTop.Name.Contains("b")) { _isBlackKey = true; }

            // Must run after the fields above are set, since it reads the canvas, PathTop,
            // PathBottom and the reflection path. A null top or reflection path throws here.
            InitializeHighlightPaths();
            _displayTimer.Elapsed += DisplayTimer_Elapsed;
        }

        /// <summary>
        /// Fires when _displayTimer is done counting: turns key off.
        /// </summary>
        private void DisplayTimer_Elapsed(object sender, ElapsedEventArgs e) {
            _displayTimer.Stop();
            // The timer runs on another thread, so the event is raised through the dispatcher.
            if (Dispatcher != null) {
                Dispatcher.BeginInvoke(DispatcherPriority.Send,
                                       new System.Threading.ThreadStart(delegate() {
                                            // This static event is shared by all keys and is
                                            // separate from Note.HighlightFinished, so handlers
                                            // tell keys apart by the sender. Handlers run on the
                                            // thread that created the Key.
                                            if (HighlightFinished != null) { HighlightFinished(this, null); }
                                        }));
            }
        }

        /// <summary>
        /// The magic that initializes the highlight paths' Data properties from
        /// the current path; the most efficient way of doing it for performance reasons.
        /// </summary>
        private void InitializeHighlightPaths() {
            // The index is taken once. The swap in Highlight and Unhighlight relies on the
            // children before it keeping their places afterwards.
            _topPathIndex = _piano.Children.IndexOf(PathTop);
            // The bottom path is optional; black keys never show a bottom highlight.
            if (PathBottom != null) { _highlightPathBottom.Data = PathBottom.Data; }
            // The highlight paths share the original geometries, so they cover the key exactly.
            _highlightPathTop.Data = PathTop.Data;
            _highlightReflectionPath.Data = _reflectionPath.Data;
        }

        /// <summary>
        /// Removes the highlight paths from the piano.
        /// </summary>
        private void RemoveHighlightPaths() {
            // A black key's bottom highlight is never added, so it is not removed.
            if (_isBlackKey == false) { _piano.Children.Remove(_highlightPathBottom); }
            _piano.Children.Remove(_highlightPathTop);
            _piano.Children.Remove(_highlightReflectionPath);
        }

        /// <summary>
        /// Sets up the key's brushes for highlighting.
        /// </summary>
        private void SetUpHighlightBrushes(Color highlightColor) {
            // Black keys reuse their gradient brushes, so stops are cleared each time; white keys
            // get fresh solid brushes.
            if (_isBlackKey == true) {
                _highlightLinearGradientBrush.GradientStops.Clear();
                _highlightReflectionLinearGradientBrush.GradientStops.Clear();
                _highlightLinearGradientBrush.StartPoint = new Point(0, 0);
                _highlightLinearGradientBrush.EndPoint = new Point(1, 1);
                _highlightLinearGradientBrush.GradientStops.Add(new GradientStop(highlightColor, 0));
                _highlightLinearGradientBrush.GradientStops.Add(new GradientStop(Colors.Black, .9));
                _highlightReflectionLinearGradientBrush.StartPoint = new Point(0, 0);
                _highlightReflectionLinearGradientBrush.EndPoint = new Point(1, 1);
                _highlightReflectionLinearGradientBrush.GradientStops.Add(new GradientStop(Colors.Black, 0));
                _highlightReflectionLinearGradientBrush.GradientStops.Add(new GradientStop(highlightColor, .9));

                _highlightReflectionLinearGradientBrush.Opacity = .2;
            }
            else {
                _highlightBrush = new SolidColorBrush(highlightColor);
                _highlightReflectionBrush = new SolidColorBrush(highlightColor);
                // Low opacities let the white key and its reflection show through the highlight
                // color.
                _highlightBrush.Opacity = .3;
                _highlightReflectionBrush.Opacity = .07;
            }
        }

        /// <summary>
        /// Sets up the paths.
        /// </summary>
        private void SetUpHighlightPaths() {
            if (_isBlackKey == true) {
                _highlightPathTop.Fill = _highlightLinearGradientBrush;
                _highlightReflectionPath.Fill = _highlightReflectionLinearGradientBrush;
            }
            else {
                _highlightPathBottom.Fill = _highlightBrush;
                _highlightPathTop.Fill = _highlightBrush;
                _highlightReflectionPath.Fill = _highlightReflectionBrush;
            }
        }

        /// <summary>
        /// Turns off the key.
        /// </summary>
        public void TurnKeyOff() {
            // Raises HighlightFinished at once on the calling thread. It changes no paths and does
            // not stop the timer.
            if (HighlightFinished != null) { HighlightFinished(this, null); }
        }

        /// <summary>
        /// Highlights the key, and optionally starts the timer to unhighlight it in 3.5 seconds.
        /// </summary>
        public void Highlight(Color highlightColor, bool isTimedHighlight) {
            // Removing any earlier highlight first keeps the same path from being added twice,
            // which WPF rejects with an exception.
            RemoveHighlightPaths();
            SetUpHighlightBrushes(highlightColor);
            SetUpHighlightPaths();

            // The reflection and the white-key highlights are appended, so they draw over
            // everything already on the canvas.
            _piano.Children.Add(_highlightReflectionPath);
            if (_isBlackKey == true) {
                // Inserting at PathTop's index pushes PathTop one place later. Removing it then
                // leaves the highlight in the key's original drawing slot.
                _piano.Children.Insert(_topPathIndex, _highlightPathTop);
                _piano.Children.Remove(PathTop);
            }
            else {
                _piano.Children.Add(_highlightPathTop);
                _piano.Children.Add(_highlightPathBottom);
            }
            // An untimed highlight does not stop a timer started by an earlier timed one.
            if (isTimedHighlight == true) { _displayTimer.Start(); }
        }

        /// <summary>
        /// Unhighlights the key.
        /// </summary>
        public void Unhighlight() {
            RemoveHighlightPaths();
            // The Contains check avoids inserting PathTop a second time when the key was not
            // highlighted or Unhighlight runs twice.
            if (_isBlackKey == true && _piano.Children.Contains(PathTop) == false) { _piano.Children.Insert(_topPathIndex, PathTop); }
        }

        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                // Closing the timer stops further Elapsed events.
                _displayTimer.Close();
            }
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
