using System;
using System.Collections.Generic;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace MyMusicTutor {
    /// <summary>
    /// Represents a music note that can be drawn on the staff based on its sheet music position.
    /// </summary>
    public class Note : DispatcherObject, IDisposable {
        /// <summary>
        /// Is raised when a note has finished its highlight timer.
        /// </summary>
        public static event EventHandler HighlightFinished;
        #region Properties

        /// <summary>
        /// The name of the piano key that would sound when this key is played.
        /// </summary>
        public string CorrespondingPianoKeyName {
            get {
                return _correspondingPianoKeyName;
            }
            set {
                _correspondingPianoKeyName = value;
            }
        }
        /// <summary>
        /// The UserControl that represents the music note.
        /// </summary>
        public UserControl MusicNoteControl {
            get {
                return _musicNoteControl;
            }
            set {
                _musicNoteControl = value;
            }
        }

        /// <summary>
        /// The name of the music note control.
        /// </summary>
        public string MusicNoteControlName {
            get {
                return _musicNoteControlName;
            }
            set {
                _musicNoteControlName = value;
            }
        }

        /// <summary>
        /// Whether or not this music note is a natural (e.g. C natural).
        /// </summary>
        public bool IsNatural { get; set; }

        /// <summary>
        /// Whether or not the note is part of the treble clef, or the bass clef.
        /// </summary>
        public bool IsTrebleNote {
            get {
                return _isTrebleNote;
            }
            set {
                _isTrebleNote = value;
            }
        }

        /// <summary>
        /// The name of the note (i.e. "C").
        /// </summary>
        public string NoteName {
            get {
                return _noteName;
            }
            set {
                _noteName = value;
            }
        }

        /// <summary>
        /// Whether or not this is a downward pointing note, to set its highlight style.
        /// </summary>
        public bool PointsDownward {
            get {
                // Only the control name is checked, for "Down" anywhere in it. A Note from the
                // parameterless constructor has an empty name, so this is false.
                if (_musicNoteControlName.Contains("Down")) { return true; }

                return false;
            }
        }

        /// <summary>
        /// The X axis coordinate.
        /// </summary>
        public int XPosition { get; set; }

        /// <summary>
        /// The Y axis coordinate.
        /// </summary>
        public int YPosition { get; set; }

        #endregion

        #region Member Variables
        /// <summary>
        /// All the keys on the piano, in a List.
        /// </summary>
        private readonly List<string> _allKeys = new List<string>() {"Bb_0",
                                                             "B0", "C1", "Db_1", "D1",
                                                             "Eb_1", "E1", "F1",
                                                             "Gb_1", "G1", "Ab_1",
                                                             "A1", "Bb_1", "B1",
                                                             "C2", "Db_2", "D2",
                                                             "Eb_2", "E2", "F2",
                                                             "Gb_2", "G2", "Ab_2",
                                                             "A2", "Bb_2", "B2",
                                                             "C3", "Db_3", "D3",
                                                             "Eb_3", "E3", "F3",
                                                             "Gb_3", "G3", "Ab_3",
                                                             "A3", "Bb_3", "B3",
                                                             "C4", "Db_4", "D4",
                                                             "Eb_4", "E4", "F4",
                                                             "Gb_4", "G4", "Ab_4",
                                                             "A4", "Bb_4", "B4",
                                                             "C5", "Db_5", "D5",
                                                             "Eb_5"};
        /// <summary>
        /// The name of the piano key that will sound when this key is played.
        /// </summary>
        private string _correspondingPianoKeyName = "";

        /// <summary>
        /// How long to highlight before unhighlighting the note.
        /// </summary>
        private readonly Timer _displayTimer = new Timer(3500);

        /// <summary>
        /// Whether or not the note is part of the treble clef, or the bass clef.
        /// </summary>
        private bool _isTrebleNote = true;

        /// <summary>
        /// The highlight brush for the note.
        /// </summary>
        private readonly LinearGradientBrush _highlightLinearGradientBrush = new LinearGradientBrush();

        /// <summary>
        /// The name of the MusicNoteUp or MusicNoteDown control.
        /// </summary>
        private string _musicNoteControlName = "";

        /// <summary>
        /// The name of the note - "A","B"...
        /// </summary>
        private string _noteName = "";

        /// <summary>
        /// The UserControl that represents the music note.
        /// </summary>
        private UserControl _musicNoteControl;

        #endregion

        #region Methods
        /// <summary>
        /// Initializes the Note object, with the needed measurements to draw it correctly later.
        /// </summary>
        public Note() { }

        /// <summary>
        /// Initializes the Note object, with the needed measurements to draw it correctly later.
        /// </summary>
        public Note(string musicNoteControlName, string noteName, string correspondingPianoKeyName, bool isTrebleNote, int xPos, int yPos) {
            // Only the exact name "ucMusicNoteUp" builds an up note. Any other name builds a
            // MusicNoteDown, even one that PointsDownward does not treat as downward.
            if (musicNoteControlName == "ucMusicNoteUp") { _musicNoteControl = new MusicNoteUp(); }
            else { _musicNoteControl = new MusicNoteDown(); }
            // A render transform is applied after layout, so the note draws at half size but still
            // takes its full layout size.
            _musicNoteControl.RenderTransform = new ScaleTransform(.5, .5);
            _musicNoteControlName = musicNoteControlName;
            _noteName = noteName;
            _isTrebleNote = isTrebleNote;
            _correspondingPianoKeyName = correspondingPianoKeyName;
            XPosition = xPos;
            YPosition = yPos;
            // Only this constructor creates the control and hooks the timer. Highlight and
            // Unhighlight need the control, so on a Note from the parameterless constructor they
            // throw.
            _displayTimer.Elapsed += DisplayTimer_Elapsed;
        }

        /// <summary>
        /// Fires when _displayTimer is done counting: turns note off.
        /// </summary>
        private void DisplayTimer_Elapsed(object sender, ElapsedEventArgs e) {
            // System.Timers.Timer repeats by default, so it is stopped here. Without this, the
            // timed highlight would end every 3.5 seconds instead of once.
            _displayTimer.Stop();
            // The timer runs on another thread, so the event is raised through the dispatcher.
            Dispatcher.BeginInvoke(DispatcherPriority.Send,
                                   new System.Threading.ThreadStart(delegate() {
                                        // The event is static and shared by all notes, so handlers
                                        // tell notes apart by the sender, and the event args are
                                        // always null. Dispatcher belongs to the thread that
                                        // created this Note, so handlers run on the UI thread only
                                        // if the Note was made there.
                                        if (HighlightFinished != null) { HighlightFinished(this, null); }
                                    }));
        }

        /// <summary>
        /// Gets the piano key name, moved up for a sharp or down for a flat of the key signature.
        /// </summary>
        /// <returns>The piano key name adjusted for the key signature.</returns>
        public string GetCorrespondingPianoKeyNameWithSharpOrFlat(KeySignature keySignature) {
            // Without a key signature the result is an empty string, not the unadjusted key name.
            if (keySignature == null) { return ""; }

            string returnKeyName = _correspondingPianoKeyName;

            // Only the letter name is matched against the key signature, and a note marked natural
            // keeps its plain key. Example: in a sharp key listing "F", NoteName "F" with key "F4"
            // becomes "Gb_4".
            if (keySignature.SharpOrFlatKeys.Contains(_noteName) && IsNatural == false) {
                // _allKeys runs in semitone order and names every black key as a flat, so one step
                // up gives the sharp and one step down gives the flat. The key name must be in the
                // list, and the step must stay inside it: "Bb_0" cannot step down, nor "Eb_5" up.
                int indexOfNextPianoKey = _allKeys.IndexOf(returnKeyName);

                if (keySignature.ContainsSharps == true) { indexOfNextPianoKey++; }
                else { indexOfNextPianoKey--; }

                // Example: in a flat key listing "B", key "B3" steps down to "Bb_3".
                returnKeyName = _allKeys[indexOfNextPianoKey];
            }
            return returnKeyName;
        }

        /// <summary>
        /// Gets the note name with a sharp ("#") or flat ("b") symbol from the key signature.
        /// </summary>
        /// <returns>The note name adjusted for the key signature.</returns>
        public string GetNoteNameWithSymbol(KeySignature keySignature) {
            if (keySignature == null) { return ""; }

            string returnNoteName = _noteName;

            if (keySignature.SharpOrFlatKeys.Contains(returnNoteName) && IsNatural == false) {
                // Example: "F" becomes "F#" in a sharp key. This format differs from piano key
                // names such as "Bb_3".
                if (keySignature.ContainsSharps == true) { returnNoteName += "#"; }
                else { returnNoteName += "b"; }
            }

            return returnNoteName;
        }

        /// <summary>
        /// Highlights the note, and optionally starts the timer to unhighlight it in 3.5 seconds.
        /// </summary>
        public void Highlight(Color highlightColor, bool isTimedHighlight) {
            SetUpHighlightBrush(highlightColor);

            // Exact types are compared, so the control must be exactly MusicNoteUp or
            // MusicNoteDown. Anything else is cast to MusicNoteDown and throws.
            if (_musicNoteControl.GetType() == typeof(MusicNoteUp)) {
                ((MusicNoteUp)_musicNoteControl).PathMusicNote.Fill = _highlightLinearGradientBrush;
            }
            else { ((MusicNoteDown)_musicNoteControl).PathMusicNote.Fill = _highlightLinearGradientBrush; }

            // An untimed highlight does not stop a timer started by an earlier timed one, so
            // HighlightFinished can still fire for this note.
            if (isTimedHighlight == true) { _displayTimer.Start(); }
        }

        /// <summary>
        /// Sets up the note's brush for highlighting.
        /// </summary>
        private void SetUpHighlightBrush(Color highlightColor) {
            // The one brush is reused and is already the note's fill, so old stops are cleared
            // first. Otherwise they would pile up with each highlight.
            _highlightLinearGradientBrush.GradientStops.Clear();
            _highlightLinearGradientBrush.StartPoint = new Point(0, 0);
            _highlightLinearGradientBrush.EndPoint = new Point(1, 1);

            if (_musicNoteControl.GetType() == typeof(MusicNoteUp)) {
                _highlightLinearGradientBrush.GradientStops.Add(new GradientStop(Colors.White, 0));
                _highlightLinearGradientBrush.GradientStops.Add(new GradientStop(highlightColor, 0.9));
                
            }
            else {
                // Stops are placed by offset, not by the order they are added. Here the color sits
                // at the top-left and fades to white, the reverse of an up note.
                _highlightLinearGradientBrush.GradientStops.Add(new GradientStop(Colors.White, .9));
                _highlightLinearGradientBrush.GradientStops.Add(new GradientStop(highlightColor, 0));
            }

            
        }

        /// <summary>
        /// Turns off the note.
        /// </summary>
        public void TurnNoteOff() {
            // Raises HighlightFinished at once on the calling thread. It neither stops the timer
            // nor changes the fill itself.
            if (HighlightFinished != null) { HighlightFinished(this, null); }
        }

        /// <summary>
        /// Unhighlights the note.
        /// </summary>
        public void Unhighlight() {
            if (_musicNoteControl.GetType() == typeof(MusicNoteUp)) {
                ((MusicNoteUp)_musicNoteControl).ResetPathColor();
            }

            else { ((MusicNoteDown)_musicNoteControl).ResetPathColor(); }
        }

        /// <summary>
        /// Closing the timer stops further Elapsed events. Nothing is released when disposing is
        /// false.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (disposing) {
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
