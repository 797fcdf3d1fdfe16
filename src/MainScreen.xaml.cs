/*
 * Main window of a music-reading quiz. It holds the quiz settings: recognition type, key
 * signature, clefs, and the quiz's length and type. It loads them from the application config on
 * Loaded and writes them back on Closing. Mouse and button handlers switch among three quiz
 * screens, start and stop quizzes, and run a tutoring mode. Each change is reported through
 * events, and public methods let a quiz screen drive the speech bubble, sounds and result charts.
 * A timed quiz counts down on a timer thread and hands every label update and the final stop to
 * the UI thread through the Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Media;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using MpcWpf;
using MPCWpfControlLibrary;
using MPCWpfControlLibrary.BarChart;
using MPCWpfControlLibrary.PieChart;
using MPCWpfControlLibrary.PieChart.MyMusicTutor;
using Timer = System.Timers.Timer;
namespace MyMusicTutor
{
    public partial class MainScreen : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Every event in this group is raised by this window with a null EventArgs, so handlers
        /// must not read members of the argument.
        /// </summary>
        public event EventHandler KeySignatureChanged;
        public event EventHandler NextHelpButtonClicked;
        public event EventHandler PreviousHelpButtonClicked;
        public event EventHandler PrinterButtonClicked;
        public event EventHandler QuizStarted;
        public event EventHandler QuizStopped;
        public event EventHandler ShowBassNotesClicked;
        public event EventHandler ShowTrebleNotesClicked;
        public event EventHandler TutoringStarted;
        public event EventHandler TutoringStopped;
        /// <summary>
        /// The stop-quiz handler clears this, even when no quiz is running; nothing in this class
        /// sets it to true.
        /// </summary>
        public bool IsCheckingKeyOrNote { get; set; }
        /// <summary>
        /// Set true by RefreshPieChart and false by HideChartsAndPrintButton; while true, the Notey
        /// hover handlers do nothing, so the results stay on screen undisturbed.
        /// </summary>
        public bool IsDisplayingResults { get; set; }
        /// <summary>
        /// Exposes the live dictionary rather than a copy. It is empty until DefineKeySignatures
        /// runs in the Loaded handler, so lookups made before then find nothing.
        /// </summary>
        public Dictionary<string, KeySignature> KeySignatures
        {
            get { return _keySignatures; }
        }
        /// <summary>
        /// Backed by a dependency property registered without metadata; this class only loads it
        /// from config and saves it back.
        /// </summary>
        public OrderType NotesOrderType
        {
            get { return (OrderType)GetValue(NotesOrderTypeProperty); }
            set { SetValue(NotesOrderTypeProperty, value); }
        }
        /// <summary>
        /// Writes the count into the on-screen label with a leading space on every set. Timed
        /// quizzes bypass this property and write minutes:seconds straight into the same label.
        /// </summary>
        public int NotesOrKeysRemaining
        { 
            get{ return _notesOrKeysRemaining;}
            set
            {
                _notesOrKeysRemaining = value;
                labelNumRemaining.Content = " " + _notesOrKeysRemaining;
            }
        }
        /// <summary>
        /// One player serves both the correct and the wrong sound; each play first points
        /// SoundLocation at the file to use.
        /// </summary>
        public SoundPlayer Player { get; set; }
        public bool PlayNoteSounds
        {
            get { return (bool)GetValue(PlayNoteSoundsProperty); }
            set { SetValue(PlayNoteSoundsProperty, value); }
        }
        public bool PlayQuizResultsSounds
        {
            get { return (bool)GetValue(PlayQuizResultsSoundsProperty); }
            set { SetValue(PlayQuizResultsSoundsProperty, value); }
        }
        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged. In this class it
        /// only gates the Notey and logo mouse handlers.
        /// </summary>
        public bool Quizzing { get { return _quizzing; } set { _quizzing = value; RaisePropertyChangeEvent("Quizzing"); } }
        /// <summary>
        /// Seeded in the constructor and used only to pick the phrases Notey says.
        /// </summary>
        public Random RandomNumber { get; set; }
        /// <summary>
        /// The setter stores the name and then checks the matching toggle button. When that check
        /// changes the button's state, its Checked handler stores the same name again and raises
        /// KeySignatureChanged. If the button was already checked, no event follows. A name outside
        /// the fifteen cases is stored, but no button changes.
        /// </summary>
        public string SelectedKeySignature 
        { 
            get { return _keySignatureName; }
            set
            {
                _keySignatureName = value;
                switch (_keySignatureName)
                {
                    case "C":
                        buttonKeySignatureC.IsChecked = true;
                        break;
                    case "G":
                        buttonKeySignatureG.IsChecked = true;
                        break;
                    case "D":
                        buttonKeySignatureD.IsChecked = true;
                        break;
                    case "A":
                        buttonKeySignatureA.IsChecked = true;
                        break;
                    case "E":
                        buttonKeySignatureE.IsChecked = true;
                        break;
                    case "B":
                        buttonKeySignatureB.IsChecked = true;
                        break;
                    case "F#":
                        buttonKeySignatureFSharp.IsChecked = true;
                        break;
                    case "C#":
                        buttonKeySignatureCSharp.IsChecked = true;
                        break;
                    case "F":
                        buttonKeySignatureF.IsChecked = true;
                        break;
                    case "Bb":
                        buttonKeySignatureBb.IsChecked = true;
                        break;
                    case "Eb":
                        buttonKeySignatureEb.IsChecked = true;
                        break;
                    case "Ab":
                        buttonKeySignatureAb.IsChecked = true;
                        break;
                    case "Db":
                        buttonKeySignatureDb.IsChecked = true;
                        break;
                    case "Gb":
                        buttonKeySignatureGb.IsChecked = true;
                        break;
                    case "Cb":
                        buttonKeySignatureCb.IsChecked = true;
                        break;
            }
            }
        }
        /// <summary>
        /// Reads the slider rounded to a whole number, for example 7.6 gives 8. Math.Round rounds
        /// halves to even by default, so 12.5 gives 12. The setter passes the raw value, which the
        /// slider coerces into its current Minimum–Maximum range.
        /// </summary>
        public int SelectedQuizLength 
        { 
            get { return (int)Math.Round(sliderNumKeysOrMinutes.Value, 0); } 
            set { sliderNumKeysOrMinutes.Value = value; } 
        }
        /// <summary>
        /// Derived entirely from the keys/notes toggle: checked means Numbered, and anything else
        /// means Timed. The setter keeps the two toggles opposite to each other.
        /// </summary>
        public QuizType SelectedQuizType 
        {  
            get { return checkedimagebuttonKeysOrNotes.Checked ? QuizType.Numbered : QuizType.Timed; }
            set 
            {
                if (value == QuizType.Numbered)
                {
                    checkedimagebuttonKeysOrNotes.Checked = true;
                    checkedimagebuttonMinutes.Checked = false;
                }
                else
                {
                    checkedimagebuttonKeysOrNotes.Checked = false;
                    checkedimagebuttonMinutes.Checked = true;
                }
            }
        }
        /// <summary>
        /// Key recognition wins whenever its button is checked. Note recognition is returned only
        /// when the key button has a false value and the note button is checked. Every other state,
        /// including a null key-button state, reads as ReadingAndPlaying. The setter checks one
        /// button and records the matching screen in _currentUserControl. It does not change
        /// visibility; DisplayAndHideUserControls does that.
        /// </summary>
        public RecognitionType SelectedRecognitionType
        {
            get
            {
                if (buttonKeyRecognition.IsChecked.HasValue)
                {
                    if (buttonKeyRecognition.IsChecked.Value)
                    {
                        return RecognitionType.KeyRecognition;
                    }
                    if (buttonNoteRecognition.IsChecked.HasValue)
                    {
                        if (buttonNoteRecognition.IsChecked.Value)
                        {
                            return RecognitionType.NoteRecognition;
                        }
                    }
                }
                return RecognitionType.ReadingAndPlaying;
            }
            set 
            {
                if (value == RecognitionType.KeyRecognition)
                {
                    buttonKeyRecognition.IsChecked = true;
                    _currentUserControl = KeyRecognition;
                }
                else if (value == RecognitionType.NoteRecognition)
                {
                    buttonNoteRecognition.IsChecked = true;
                    _currentUserControl = NoteRecognition;
                }
                else
                {
                    buttonReadingAndPlaying.IsChecked = true;
                    _currentUserControl = ReadingAndPlaying;
                }
            }
        }
        /// <summary>
        /// At least one clef stays selected. If clearing bass would leave both clefs off, treble is
        /// checked again.
        /// </summary>
        public bool ShowBassNotes
        {
            get { return checkedimagebuttonBassClef.Checked; }
            set
            {
                checkedimagebuttonBassClef.Checked = value;
                if ((checkedimagebuttonBassClef.Checked == false) &&
                    (checkedimagebuttonTrebleClef.Checked == false))
                {
                    checkedimagebuttonTrebleClef.Checked = true;
                }
            }
        }
        /// <summary>
        /// Mirror of ShowBassNotes: clearing treble while bass is off turns bass back on.
        /// </summary>
        public bool ShowTrebleNotes
        {
            get { return checkedimagebuttonTrebleClef.Checked; }
            set
            {
                checkedimagebuttonTrebleClef.Checked = value;
                if ((checkedimagebuttonBassClef.Checked == false) &&
                    (checkedimagebuttonTrebleClef.Checked == false))
                {
                    checkedimagebuttonBassClef.Checked = true;
                }
            }
        }
        /// <summary>
        /// Holds the window's fit-to-screen factor, never above 1 once ComputeScaleFactor has run.
        /// It is handed to the About box.
        /// </summary>
        public double ScaleValue
        {
            get { return (double)GetValue(ScaleValueProperty); }
            set { SetValue(ScaleValueProperty, value); }
        }
        /// <summary>
        /// Set true when Notey is clicked and false when help is stopped. While true, the Notey and
        /// logo mouse handlers are ignored.
        /// </summary>
        public bool Tutoring { get; set; }
        /// <summary>
        /// Always holds exactly two items after DrawChart runs: index 0 is the wrong count and
        /// index 1 is the right count. UpdateChart indexes them directly, so DrawChart must run
        /// first, and the start-quiz handler does run it.
        /// </summary>
        private readonly List<ClsChartItem> _chartItemsList = new List<ClsChartItem>();
        /// <summary>
        /// MakeNoteySpeakCorrectPhrase picks one of these with equal chance.
        /// </summary>
        private readonly List<string> _correctPhrasesList = new List<string> 
            { "Alright!", "Woo hoo!", "Yep",
             "You're so smart", "Yay!", "Yipee!", "That's right.  Hey, are you related to Mozart???",
             "You make this look easy", "Great!", "Somebody's been paying attention to their music teacher.",
             "Awesome", "Good job", "Wow" };
        /// <summary>
        /// One entry is picked by random index and shown on a second line, under the sentence
        /// naming the correct answer.
        /// </summary>
        private readonly List<string> _incorrectPhrasesList = new List<string>
            {
                "Are you paying attention???",
                "I gotcha!",
                "I thought that was an easy one",
                "Maybe you should play soccer",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
            };
        /// <summary>
        /// Design size of the window. The scale factor is computed against it both at startup and
        /// on every resize.
        /// </summary>
        private readonly Size _originalSize = new Size(1315, 850);
        /// <summary>
        /// Ticks once a second for timed quizzes. Elapsed is hooked in the Loaded handler, and the
        /// timer starts only in the start-quiz handler. System.Timers.Timer raises Elapsed on a
        /// thread-pool thread, so UI work in the handler is marshalled through the Dispatcher.
        /// </summary>
        private readonly Timer _quizTimer = new Timer(1000);
        /// <summary>
        /// These four properties are registered with no metadata, so each starts at its type's
        /// default value (0, false or 0.0) until it is assigned.
        /// </summary>
        private static readonly DependencyProperty NotesOrderTypeProperty = DependencyProperty.Register("NotesOrderType", typeof(OrderType), typeof(MainScreen));
        private static readonly DependencyProperty PlayNoteSoundsProperty = DependencyProperty.Register("PlayNoteSounds", typeof(bool), typeof(MainScreen));
        private static readonly DependencyProperty PlayQuizResultsSoundsProperty = DependencyProperty.Register("PlayQuizResultsSounds", typeof(bool), typeof(MainScreen));
        private static readonly DependencyProperty ScaleValueProperty = DependencyProperty.Register("ScaleValue", typeof(double), typeof(MainScreen));
        /// <summary>
        /// Set only by the SelectedRecognitionType setter; DisplayAndHideUserControls shows this
        /// control and hides the others.
        /// </summary>
        private UserControl _currentUserControl;
        /// <summary>
        /// The key signature used until the config is read.
        /// </summary>
        private string _keySignatureName = "C";
        private readonly Dictionary<string, KeySignature> _keySignatures = new Dictionary<string, KeySignature>();
        /// <summary>
        /// Countdown state for a timed quiz. It is decremented on the timer thread and read by the
        /// Dispatcher delegate on the UI thread.
        /// </summary>
        private int _minutesRemaining;
        private int _notesOrKeysRemaining;
        private int _secondsRemaining;
        /// <summary>
        /// Built in the constructor after InitializeComponent, because the named quiz controls are
        /// null before that call.
        /// </summary>
        private readonly List<UserControl> _userControlsList;
        private bool _quizzing;
        public MainScreen()
        {
            // The seed sums the current millisecond, minute and day of the month; at 500 ms,
            // minute 30 and day 15 it is 545.
            RandomNumber = new Random(DateTime.Now.Millisecond + DateTime.Now.Minute + DateTime.Now.Day);
            Player = new SoundPlayer();

            // Any exception is shown in a message box and construction goes on; the finally block
            // always restores the arrow cursor.
            try
            {
                Cursor = Cursors.AppStarting;
                InitializeComponent();

                _userControlsList = new List<UserControl>
                                      {
                                          KeyRecognition,
                                          NoteRecognition,
                                          ReadingAndPlaying
                                      };

                // Fits the design size to the desktop work area. If the 1315×850 design exceeds
                // the work area in either direction, the whole work area is used instead. For
                // example, a 1280×1000 area gives ratios 0.973 and 1.176, so the window is shrunk
                // by 0.973.
                var currentSize = _originalSize;
                if ((currentSize.Width > SystemParameters.WorkArea.Width)
                    || (currentSize.Height > SystemParameters.WorkArea.Height))
                {
                    currentSize = new Size(SystemParameters.WorkArea.Width, SystemParameters.WorkArea.Height);
                }
                ComputeScaleFactor(currentSize, _originalSize);
                // Scales the markup's width and height by the factor, which is never above 1, so
                // the window can shrink but never grow here.
                Width *= ScaleValue;
                Height *= ScaleValue;
            }
            catch (Exception ex)
            {
                MpcMessageBox.ShowDialog("MainScreen() - " + ex.Message, "Error",
                               "", "", false, MessageType.Failure);
            }
            finally
            {
                Cursor = Cursors.Arrow;
            }
        }
        /// <summary>
        /// Based on time delta and custom DLL
        /// </summary>
        private static bool ActivationOk()
        {
            var daysUntilSoftwareExpires = 0;
            if (File.Exists("ipxemt.dll") == false)
            {
                MpcMessageBox.ShowDialog("There are missing files needed to run the application.  Please re-install My Music Tutor.", "Missing Files", "", "", false, MessageType.Exclamation);
                return false;
            }
            string productKey = "";
            string expirationDate = "";
            string fullProductName = "";
            if (Activation.PromptForActivation("ipxemt.dll", ref productKey, ref daysUntilSoftwareExpires, ref expirationDate, ref fullProductName))
            {
                var myActivationScreen = new ActivationScreen
                {
                    DaysUntilExpiration = daysUntilSoftwareExpires,
                    Expiration = expirationDate,
                    FileName = "ipxemt.dll"
                };
                myActivationScreen.ShowDialog();
                return (Activation.SoftwareExpired(myActivationScreen.ActivationCode.Text.Replace("-", ""), daysUntilSoftwareExpires, fullProductName) == false);
            }
            return true;
        }
        /// <summary>
        /// Takes the smaller of the width and height ratios so that the whole design fits, then
        /// caps the result at 1. For example, 1000×850 available against 1315×850 gives 0.760 and
        /// 1.0, so the factor is 0.760. A zero content dimension makes that axis's ratio 0, which
        /// then wins the minimum.
        /// </summary>
        private void ComputeScaleFactor(Size availableSize, Size contentSize)
        {
            var scaleWidth = contentSize.Width == 0 ? 0 : availableSize.Width / contentSize.Width;
            var scaleHeight = contentSize.Height == 0 ? 0 : availableSize.Height / contentSize.Height;
            ScaleValue = scaleWidth > scaleHeight ? scaleHeight : scaleWidth;
            ScaleValue = ScaleValue > 1 ? 1 : ScaleValue;
        }
        /// <summary>
        /// Builds the fifteen keys. Each entry gives the key name, its seven scale notes, a flag
        /// (true for the seven sharp keys, false for C and the flat keys), and the letters the
        /// signature alters in signature order. Each key adds one letter to the previous key's
        /// list, for example G alters F and D alters F and C. Dictionary.Add throws on a duplicate
        /// key, so this may run only once; the Loaded handler is its only caller.
        /// </summary>
        private void DefineKeySignatures()
        {
            _keySignatures.Add("C", new KeySignature("C", new List<string> { "C", "D", "E", "F", "G", "A", "B" }, false, new List<string>()));
            _keySignatures.Add("G", new KeySignature("G", new List<string> { "G", "A", "B", "C", "D", "E", "F#" }, true, new List<string> { "F" }));
            _keySignatures.Add("D", new KeySignature("D", new List<string> { "D", "E", "F#", "G", "A", "B", "C#" }, true, new List<string> { "F", "C" }));
            _keySignatures.Add("A", new KeySignature("A", new List<string> { "A", "B", "C#", "D", "E", "F#", "G#" }, true, new List<string> { "F", "C", "G" }));
            _keySignatures.Add("E", new KeySignature("E", new List<string> { "E", "F#", "G#", "A", "B", "C#", "D#" }, true, new List<string> { "F", "C", "G", "D" }));
            _keySignatures.Add("B", new KeySignature("B", new List<string> { "B", "C#", "D#", "E", "F#", "G#", "A#" }, true, new List<string> { "F", "C", "G", "D", "A" }));
            _keySignatures.Add("F#", new KeySignature("F#", new List<string> { "F#", "G#", "A#", "B", "C#", "D#", "E#" }, true, new List<string> { "F", "C", "G", "D", "A", "E" }));
            _keySignatures.Add("C#", new KeySignature("C#", new List<string> { "C#", "D#", "E#", "F#", "G#", "A#", "B#" }, true, new List<string> { "F", "C", "G", "D", "A", "E", "B" }));
            _keySignatures.Add("F", new KeySignature("F", new List<string> { "F", "G", "A", "Bb", "C", "D", "E" }, false, new List<string> { "B" }));
            _keySignatures.Add("Bb", new KeySignature("Bb", new List<string> { "Bb", "C", "D", "Eb", "F", "G", "A" }, false, new List<string> { "B", "E" }));
            _keySignatures.Add("Eb", new KeySignature("Eb", new List<string> { "Eb", "F", "G", "Ab", "Bb", "C", "D" }, false, new List<string> { "B", "E", "A" }));
            _keySignatures.Add("Ab", new KeySignature("Ab", new List<string> { "Ab", "Bb", "C", "Db", "Eb", "F", "G" }, false, new List<string> { "B", "E", "A", "D" }));
            _keySignatures.Add("Db", new KeySignature("Db", new List<string> { "Db", "Eb", "F", "Gb", "Ab", "Bb", "C" }, false, new List<string> { "B", "E", "A", "D", "G" }));
            _keySignatures.Add("Gb", new KeySignature("Gb", new List<string> { "Gb", "Ab", "Bb", "Cb", "Db", "Eb", "F" }, false, new List<string> { "B", "E", "A", "D", "G", "C" }));
            _keySignatures.Add("Cb", new KeySignature("Cb", new List<string> { "Cb", "Db", "Eb", "Fb", "Gb", "Ab", "Bb" }, false, new List<string> { "B", "E", "A", "D", "G", "C", "F" }));
        }
        /// <summary>
        /// Uses Hidden rather than Collapsed, so every quiz screen keeps its layout space. If
        /// _currentUserControl is null, all three are hidden.
        /// </summary>
        private void DisplayAndHideUserControls()
        {
            foreach (var userControl in _userControlsList)
            {
                userControl.Visibility = (userControl == _currentUserControl) ? Visibility.Visible : Visibility.Hidden;
            }
        }
        /// <summary>
        /// Creates the wrong and right items of the manually generated chart.
        /// </summary>
        private void DrawChart()
        {
            chartResults.Reset();
            _chartItemsList.Clear();
            chartResults.SmartAxisLabel = false;
            chartResults.Title = "";
            chartResults.ToolTipText = "";
            chartResults.XAxisText = "";
            chartResults.XAxisField = "";
            chartResults.ShowValueOnBar = true;
            chartResults.BottomMargin = 25;
            chartResults.LeftMargin = 4;
            chartResults.TopMargin = 4;
            _chartItemsList.Add(new ClsChartItem(1, Colors.Red, "Wrong", 0));
            _chartItemsList.Add(new ClsChartItem(2, Colors.Blue, "Right", 0));
            chartResults.ManualGenerate(SelectedQuizLength, _chartItemsList);
            chartResults.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Also clears IsDisplayingResults, so the Notey hover handlers work again.
        /// </summary>
        private void HideChartsAndPrintButton()
        {
            IsDisplayingResults = false;
            gridResults.Visibility = Visibility.Hidden;
            chartResults.Visibility = Visibility.Hidden;
            piechartLayout.Visibility = Visibility.Hidden;
            piechartLegend.Visibility = Visibility.Hidden;
            imagebuttonPrinter.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Switches all fifteen key signature buttons together. Tutoring hides them and stopping
        /// help shows them again.
        /// </summary>
        private void HideOrShowAllKeySignatureButtons(Visibility vis)
        {
            buttonKeySignatureA.Visibility = vis;
            buttonKeySignatureAb.Visibility = vis;
            buttonKeySignatureB.Visibility = vis;
            buttonKeySignatureBb.Visibility = vis;
            buttonKeySignatureC.Visibility = vis;
            buttonKeySignatureCb.Visibility = vis;
            buttonKeySignatureCSharp.Visibility = vis;
            buttonKeySignatureD.Visibility = vis;
            buttonKeySignatureDb.Visibility = vis;
            buttonKeySignatureE.Visibility = vis;
            buttonKeySignatureEb.Visibility = vis;
            buttonKeySignatureF.Visibility = vis;
            buttonKeySignatureFSharp.Visibility = vis;
            buttonKeySignatureG.Visibility = vis;
            buttonKeySignatureGb.Visibility = vis;
        }
        /// <summary>
        /// Hide clef selection buttons when keys quiz is checked.
        /// </summary>
        public void HideOrShowClefChoices(Visibility vis)
        {
            checkedimagebuttonBassClef.Visibility = vis;
            checkedimagebuttonTrebleClef.Visibility = vis;
        }
        /// <summary>
        /// The help navigation buttons are visible only while tutoring; they swap places with the
        /// key signature buttons.
        /// </summary>
        private void HideOrShowHelpNavigationButtons(Visibility vis)
        {
            buttonNextHelp.Visibility = vis;
            labelNextHelp.Visibility = vis;
            buttonPreviousHelp.Visibility = vis;
            labelPreviousHelp.Visibility = vis;
            buttonStopHelp.Visibility = vis;
        }
        private void HideOrShowQuizChoices(Visibility vis)
        {
            labelNumKeysOrMinutes1.Visibility = vis;
            labelNumKeysOrMinutes2.Visibility = vis;
            sliderNumKeysOrMinutes.Visibility = vis;
            checkedimagebuttonKeysOrNotes.Visibility = vis;
            checkedimagebuttonMinutes.Visibility = vis;
        }
        /// <summary>
        /// All of Notey's speech goes through the speech bubble set here.
        /// </summary>
        public void MakeNoteySpeak(string statement)
        {
            speechBubble.SetBubbleText(statement);
        }
        public void MakeNoteySpeakCorrectPhrase()
        {
            var index = RandomNumber.Next(_correctPhrasesList.Count);
            MakeNoteySpeak(_correctPhrasesList[index]);
        }
        /// <summary>
        /// Note names starting with A, E or F take "an", and others take "a". So "F#" gives "Nope,
        /// that was an 'F#'" and "G" gives "Nope, that was a 'G'". The random phrase is chosen
        /// before the article is decided.
        /// </summary>
        public void MakeNoteySpeakIncorrectPhrase(string keyOrNoteName)
        {
            var index = RandomNumber.Next(_incorrectPhrasesList.Count);
            if (keyOrNoteName.StartsWith("A") || keyOrNoteName.StartsWith("E") || keyOrNoteName.StartsWith("F"))
            {
                MakeNoteySpeak("Nope, that was an '" + keyOrNoteName + "'\r\n" + _incorrectPhrasesList[index]);
            }
            else
            {
                MakeNoteySpeak("Nope, that was a '" + keyOrNoteName + "'\r\n" + _incorrectPhrasesList[index]);
            }   
        }
        /// <summary>
        /// Moves Notey back to his original position and scale.
        /// </summary>
        public void MoveNoteyBack()
        {
            // FindResource throws when the key is not found, so the null check only covers a
            // resource that exists with a null value.
            var storyboard = (Storyboard)Notey.FindResource("StoryboardMoveNoteyBack");
            if (storyboard != null)
            {
                Notey.BeginStoryboard(storyboard);
            }
        }
        public void PlayCorrectSound()
        {
            // Both sound methods play only when quiz-result sounds are turned on. The wave file is
            // found relative to the working directory.
            if (PlayQuizResultsSounds)
            {
                Player.SoundLocation = "Assets/Correct.wav";
                Player.Play();
            }
        }
        public void PlayIncorrectSound()
        {
            if (PlayQuizResultsSounds)
            {
                Player.SoundLocation = "Assets/Wrong.wav";
                Player.Play();
            }
        }
        /// <summary>
        /// The order matters here. The quiz length is set first, and the quiz type then calls
        /// SetSliderInterval to set the slider range. The slider handler is then called by hand
        /// with null args to refresh the length label and tooltips. Checking a recognition button
        /// fires its Checked handler, which stops any quiz and swaps screens. A missing key makes
        /// Settings[...] return null, so .Value throws. The exception is caught and shown, and the
        /// settings after the failing one are not applied.
        /// </summary>
        private void ReadConfigFileSettings()
        {
            try
            {
                var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                NotesOrderType = (OrderType)Convert.ToInt32(config.AppSettings.Settings["OrderType"].Value, CultureInfo.CurrentCulture);
                PlayNoteSounds = Convert.ToBoolean(config.AppSettings.Settings["PlayNoteSounds"].Value, CultureInfo.CurrentCulture);
                PlayQuizResultsSounds = Convert.ToBoolean(config.AppSettings.Settings["PlayQuizResultsSounds"].Value, CultureInfo.CurrentCulture);
                SelectedKeySignature = config.AppSettings.Settings["KeySignature"].Value;
                SelectedQuizLength = Convert.ToInt32(config.AppSettings.Settings["NumKeysOrMinutes"].Value, CultureInfo.CurrentCulture);
                SelectedQuizType = (QuizType)Convert.ToInt32(config.AppSettings.Settings["QuizType"].Value, CultureInfo.CurrentCulture);
                SetSliderInterval();
                SliderNumKeysOrMinutesValueChanged(this, null);
                SelectedRecognitionType = (RecognitionType)Convert.ToInt32(config.AppSettings.Settings["RecognitionType"].Value, CultureInfo.CurrentCulture);
                ShowBassNotes = Convert.ToBoolean(config.AppSettings.Settings["ShowBassNotes"].Value, CultureInfo.CurrentCulture);
                ShowTrebleNotes = Convert.ToBoolean(config.AppSettings.Settings["ShowTrebleNotes"].Value, CultureInfo.CurrentCulture);
            }
            catch (Exception ex)
            {
                MpcMessageBox.ShowDialog("MainScreen.ReadConfigFileSettings() - " + ex.Message,
                                "Error", "", "", false, MessageType.Failure);
            }
        }
        /// <summary>
        /// Each key is removed and then added again, so it ends with the current value alone. There
        /// is no try/catch here, so a failure to save surfaces from the Closing handler.
        /// </summary>
        private void SaveConfigFileSettings()
        {
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            config.AppSettings.Settings.Remove("KeySignature");
            config.AppSettings.Settings.Add("KeySignature", SelectedKeySignature);
            config.AppSettings.Settings.Remove("OrderType");
            config.AppSettings.Settings.Add("OrderType", ((int)NotesOrderType).ToString(CultureInfo.CurrentCulture));
            config.AppSettings.Settings.Remove("PlayNoteSounds");
            config.AppSettings.Settings.Add("PlayNoteSounds", PlayNoteSounds.ToString(CultureInfo.CurrentCulture));
            config.AppSettings.Settings.Remove("PlayQuizResultsSounds");
            config.AppSettings.Settings.Add("PlayQuizResultsSounds", PlayQuizResultsSounds.ToString(CultureInfo.CurrentCulture));
            config.AppSettings.Settings.Remove("NumKeysOrMinutes");
            config.AppSettings.Settings.Add("NumKeysOrMinutes", SelectedQuizLength.ToString(CultureInfo.CurrentCulture));
            config.AppSettings.Settings.Remove("QuizType");
            config.AppSettings.Settings.Add("QuizType", ((int)SelectedQuizType).ToString(CultureInfo.CurrentCulture));
            config.AppSettings.Settings.Remove("RecognitionType");
            config.AppSettings.Settings.Add("RecognitionType", ((int)SelectedRecognitionType).ToString(CultureInfo.CurrentCulture));
            config.AppSettings.Settings.Remove("ShowBassNotes");
            config.AppSettings.Settings.Add("ShowBassNotes", ShowBassNotes.ToString());
            config.AppSettings.Settings.Remove("ShowTrebleNotes");
            config.AppSettings.Settings.Add("ShowTrebleNotes", ShowTrebleNotes.ToString());
            config.Save();
        }
        /// <summary>
        /// Numbered quizzes say "keys remaining:" for key recognition and "notes remaining:" for
        /// both other screens; timed quizzes say "time remaining:". A null key-button state leaves
        /// the label unchanged.
        /// </summary>
        private void SetNumRemainingText()
        {
            if (checkedimagebuttonKeysOrNotes.Checked)
            {
                if (buttonKeyRecognition.IsChecked != null)
                {
                    if (buttonKeyRecognition.IsChecked.Value)
                    {
                        labelNumRemaining2.Content = "keys remaining:";
                    }
                    else
                    {
                        labelNumRemaining2.Content = "notes remaining:";
                    }
                }
            }
            else
            {
                labelNumRemaining2.Content = "time remaining:";
            }
        }
        /// <summary>
        /// Numbered quizzes count 5 to 100 in steps of 5, and timed quizzes count 1 to 15 minutes.
        /// The slider clamps its value into the new range, so switching a value of 50 to timed
        /// gives 15.
        /// </summary>
        private void SetSliderInterval()
        {
            if (SelectedQuizType == QuizType.Numbered)
            {
                sliderNumKeysOrMinutes.LargeChange = 5;
                sliderNumKeysOrMinutes.SmallChange = 5;
                sliderNumKeysOrMinutes.Minimum = 5;
                sliderNumKeysOrMinutes.Maximum = 100;
            }
            else
            {
                sliderNumKeysOrMinutes.LargeChange = 1;
                sliderNumKeysOrMinutes.SmallChange = 1;
                sliderNumKeysOrMinutes.Minimum = 1;
                sliderNumKeysOrMinutes.Maximum = 15;
            }
        }
        /// <summary>
        /// Public so that tutoring code can show or hide the Next step; ShowPreviousHelpButton does
        /// the same for Previous.
        /// </summary>
        public void ShowNextHelpButton(bool showButton)
        {
            if (showButton)
            {
                buttonNextHelp.Visibility = Visibility.Visible;
                labelNextHelp.Visibility = Visibility.Visible;
            }
            else
            {
                buttonNextHelp.Visibility = Visibility.Hidden;
                labelNextHelp.Visibility = Visibility.Hidden;
            }
        }
        public void ShowPreviousHelpButton(bool showButton)
        {
            if (showButton)
            {
                buttonPreviousHelp.Visibility = Visibility.Visible;
                labelPreviousHelp.Visibility = Visibility.Visible;
            }
            else
            {
                buttonPreviousHelp.Visibility = Visibility.Hidden;
                labelPreviousHelp.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Runs the stop handler, which clears IsCheckingKeyOrNote even when no quiz is running.
        /// The rest of that handler is skipped while the stop button is disabled.
        /// </summary>
        public void StopQuiz()
        {
            ImagebuttonStopQuizMouseLeftButtonUp(this, null);
        }
        /// <summary>
        /// Update the wrong and correct columns of the bar chart.
        /// This variation manually writes the bar graph.
        /// </summary>
        public void UpdateChart(double wrong, double right)
        {
            _chartItemsList[0].Value = wrong; // wrong
            _chartItemsList[1].Value = right; // right
            // Numbered quizzes keep the full quiz length as the axis maximum, so the bars grow
            // toward it.
            if (SelectedQuizType == QuizType.Numbered)
            {
                chartResults.ManualGenerate(SelectedQuizLength, _chartItemsList);
            }
            else
            {
                // Timed quizzes have no fixed total, so the axis maximum is the answers so far.
                // When one count is zero, the maximum is raised by one so the other bar does not
                // reach the top. For example, 0 wrong and 4 right gives a maximum of 5, and 0 and
                // 0 gives 1.
                var maxValue = wrong + right;
                if ((maxValue == wrong) || (maxValue == right))
                {
                    maxValue++;
                }
                chartResults.ManualGenerate(maxValue, _chartItemsList);
            }
        }
        /// <summary>
        /// Draws the first word in gray and the rest in normal weight after a space. "Key
        /// Recognition Quiz" becomes gray "Key" followed by "Recognition Quiz". A title with no
        /// space is ignored, and the old title stays.
        /// </summary>
        private void UpdateQuizTitle(string strQuizTitle)
        {
            var words = strQuizTitle.Split(new[] { ' ' });
            if (words.Length < 2)
            {
                return;
            }
            var runGray = new Run(words[0])
            {
                Foreground = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#FF9C9FA3")))
            };
            var runSpace = new Run(" ");
            var runBlack = new Run(strQuizTitle.Substring(words[0].Length + 1).Trim())
            {
                FontWeight = FontWeights.Normal
            };
            textblockQuizName.Inlines.Clear();
            textblockQuizName.Inlines.Add(runGray);
            textblockQuizName.Inlines.Add(runSpace);
            textblockQuizName.Inlines.Add(runBlack);
        }
        private void MainScreen_Loaded(object sender, RoutedEventArgs e)
        {
            // The window stays hidden while activation is checked. If activation fails, the window
            // closes before any setup below runs, and without saving the settings it never read.
            Visibility = Visibility.Hidden;
            if (ActivationOk() == false)
            {
                Closing -= MainScreen_Closing;
                Close();
                return;
            }
            // The child quiz controls get their back-reference before settings are read, since
            // reading settings can fire handlers that call into them, and before the window is
            // shown again, so that the visible quiz screen's IsVisibleChanged handler sets it up.
            NoteRecognition.MusicTutorMainScreen = this;
            KeyRecognition.MusicTutorMainScreen = this;
            ReadingAndPlaying.MusicTutorMainScreen = this;
            Visibility = Visibility.Visible;
            // Runs the window's intro animation when the resource exists; as with every
            // FindResource call here, a missing key throws.
            var splashStoryboard = (Storyboard)FindResource("intro");
            if (splashStoryboard != null)
            {
                BeginStoryboard(splashStoryboard);
            }
            Cursor = Cursors.AppStarting;
            // The key signatures must exist before settings are read, because reading them checks
            // a key button and raises KeySignatureChanged.
            DefineKeySignatures();
            ReadConfigFileSettings();
            // Hooked once only; a second subscription would count down two seconds per tick.
            _quizTimer.Elapsed += QuizTimer_Elapsed;
            // Stop stays disabled until a quiz starts; the stop handler returns early while it is
            // disabled.
            imagebuttonStopQuiz.Enabled = false;
            Cursor = Cursors.Arrow;
        }
        private void ButtonCloseResultsClick(object sender, RoutedEventArgs e)
        {
            HideChartsAndPrintButton();
            MakeNoteySpeak("Press the start button when you're ready to begin the quiz.");
        }
        /// <summary>
        /// Returns early while the named elements are still unassigned, which is the case if
        /// Checked fires while InitializeComponent is running.
        /// </summary>
        private void ButtonKeyRecognitionChecked(object sender, RoutedEventArgs e)
        {
            if (textblockQuizName == null)
            {
                return;
            }
            StopQuiz();
            HideChartsAndPrintButton();
            // The setter records the key recognition screen, which DisplayAndHideUserControls then
            // shows. Clef choices are hidden because keys have no clef.
            SelectedRecognitionType = RecognitionType.KeyRecognition;
            UpdateQuizTitle("Key Recognition Quiz");
            DisplayAndHideUserControls();
            HideOrShowClefChoices(Visibility.Hidden);
            checkedimagebuttonKeysOrNotes.CheckedImageSource = new BitmapImage(new Uri("pack://application:,,,/Assets/KeysButtonChecked.png"));
            checkedimagebuttonKeysOrNotes.HighlightedImageSource = new BitmapImage(new Uri("pack://application:,,,/Assets/KeysButtonHighlighted.png"));
            checkedimagebuttonKeysOrNotes.ImageSource = new BitmapImage(new Uri("pack://application:,,,/Assets/KeysButton.png"));
            // Shows the checked or plain image to match the toggle's current state, now that the
            // image set has been replaced.
            checkedimagebuttonKeysOrNotes.CurrentImageSource = checkedimagebuttonKeysOrNotes.Checked ? checkedimagebuttonKeysOrNotes.CheckedImageSource : checkedimagebuttonKeysOrNotes.ImageSource;
            checkedimagebuttonKeysOrNotes.ButtonText = "Keys";
            // Builds the tooltip from the length label, for example "10" gives "Quiz 10 keys" and
            // "1" gives "Quiz 1 key".
            if (labelNumKeysOrMinutes2.Content.ToString() == "1")
            {
                checkedimagebuttonKeysOrNotes.ToolTip = "Quiz 1 key";
            }
            else
            {
                checkedimagebuttonKeysOrNotes.ToolTip = "Quiz " + labelNumKeysOrMinutes2.Content + " keys";
            }
        }
        private void ButtonNoteRecognitionChecked(object sender, RoutedEventArgs e)
        {
            // Same sequence as key recognition, with clef choices shown and note images. The key
            // signature symbols are then redrawn on the note screen.
            StopQuiz();
            HideChartsAndPrintButton();
            SelectedRecognitionType = RecognitionType.NoteRecognition;
            UpdateQuizTitle("Note Recognition Quiz");
            DisplayAndHideUserControls();
            HideOrShowClefChoices(Visibility.Visible);
            checkedimagebuttonKeysOrNotes.CheckedImageSource = new BitmapImage(new Uri("pack://application:,,,/Assets/NotesButtonChecked.png"));
            checkedimagebuttonKeysOrNotes.HighlightedImageSource = new BitmapImage(new Uri("pack://application:,,,/Assets/NotesButtonHighlighted.png"));
            checkedimagebuttonKeysOrNotes.ImageSource = new BitmapImage(new Uri("pack://application:,,,/Assets/NotesButton.png"));
            checkedimagebuttonKeysOrNotes.CurrentImageSource = checkedimagebuttonKeysOrNotes.Checked ? checkedimagebuttonKeysOrNotes.CheckedImageSource : checkedimagebuttonKeysOrNotes.ImageSource;
            checkedimagebuttonKeysOrNotes.ButtonText = "Notes";
            if (labelNumKeysOrMinutes2.Content.ToString() == "1")
            {
                checkedimagebuttonKeysOrNotes.ToolTip = string.Format(CultureInfo.CurrentCulture, "Quiz 1 note");
            }
            else
            {
                checkedimagebuttonKeysOrNotes.ToolTip = string.Format(CultureInfo.CurrentCulture, "Quiz {0} notes", labelNumKeysOrMinutes2.Content);
            }
            NoteRecognition.DisplayKeySignatureSymbols();
        }
        private void ButtonReadingAndPlayingChecked(object sender, RoutedEventArgs e)
        {
            // Shares the stop, hide and switch steps, but it only relabels the toggle and keeps
            // its current images.
            StopQuiz();
            HideChartsAndPrintButton();
            SelectedRecognitionType = RecognitionType.ReadingAndPlaying;
            UpdateQuizTitle("Reading & Playing Quiz");
            DisplayAndHideUserControls();
            HideOrShowClefChoices(Visibility.Visible);
            checkedimagebuttonKeysOrNotes.ButtonText = "Notes";
        }
        /// <summary>
        /// The fifteen handlers below differ only in the name they store. Each writes the backing
        /// field rather than SelectedKeySignature, so the button is not checked a second time, and
        /// then raises KeySignatureChanged.
        /// </summary>
        private void ButtonKeySignatureCChecked(object sender, RoutedEventArgs e)
        {
            _keySignatureName = "C";
            if (KeySignatureChanged != null)
            {
                KeySignatureChanged(this, null);
            }
        }
        private void ButtonKeySignatureGChecked(object sender, RoutedEventArgs e)
        {
            _keySignatureName = "G";
            if (KeySignatureChanged != null)
            {
                KeySignatureChanged(this, null);
            }
        }
        private void ButtonKeySignatureDChecked(object sender, RoutedEventArgs e)
        {
            _keySignatureName = "D";
            if (KeySignatureChanged != null)
            {
                KeySignatureChanged(this, null);
            }
        }
        private void ButtonKeySignatureAChecked(object sender, RoutedEventArgs e)
        {
            _keySignatureName = "A";
            if (KeySignatureChanged != null)
            {
                KeySignatureChanged(this, null);
            }
        }
        private void ButtonKeySignatureEChecked(object sender, RoutedEventArgs e)
        {
            _keySignatureName = "E";
            if (KeySignatureChanged != null)
            {
                KeySignatureChanged(this, null);
            }
        }
        private void ButtonKeySignatureBChecked(object sender, RoutedEventArgs e)
        {
            _keySignatureName = "B";
            if (KeySignatureChanged != null)
            {
                KeySignatureChanged(this, null);
            }
        }
        private void ButtonKeySignatureFSharpChecked(object sender, RoutedEventArgs e)
        {
            _keySignatureName = "F#";
            if (KeySignatureChanged != null)
            {
                KeySignatureChanged(this, null);
            }
        }
        private void ButtonKeySignatureCSharpChecked(object sender, RoutedEventArgs e)
        {
            _keySignatureName = "C#";
            if (KeySignatureChanged != null)
            {
                KeySignatureChanged(this, null);
            }
        }
        private void ButtonKeySignatureFChecked(object sender, RoutedEventArgs e)
        {
            _keySignatureName = "F";
            if (KeySignatureChanged != null)
            {
                KeySignatureChanged(this, null);
            }
        }
        private void ButtonKeySignatureBbChecked(object sender, RoutedEventArgs e)
        {
            _keySignatureName = "Bb";
            if (KeySignatureChanged != null)
            {
                KeySignatureChanged(this, null);
            }
        }
        private void ButtonKeySignatureEbChecked(object sender, RoutedEventArgs e)
        {
            _keySignatureName = "Eb";
            if (KeySignatureChanged != null)
            {
                KeySignatureChanged(this, null);
            }
        }
        private void ButtonKeySignatureAbChecked(object sender, RoutedEventArgs e)
        {
            _keySignatureName = "Ab";
            if (KeySignatureChanged != null)
            {
                KeySignatureChanged(this, null);
            }
        }
        private void ButtonKeySignatureDbChecked(object sender, RoutedEventArgs e)
        {
            _keySignatureName = "Db";
            if (KeySignatureChanged != null)
            {
                KeySignatureChanged(this, null);
            }
        }
        private void ButtonKeySignatureGbChecked(object sender, RoutedEventArgs e)
        {
            _keySignatureName = "Gb";
            if (KeySignatureChanged != null)
            {
                KeySignatureChanged(this, null);
            }
        }
        private void ButtonKeySignatureCbChecked(object sender, RoutedEventArgs e)
        {
            _keySignatureName = "Cb";
            if (KeySignatureChanged != null)
            {
                KeySignatureChanged(this, null);
            }
        }
        /// <summary>
        /// Next and Previous only forward the click as events; this window keeps no help position
        /// of its own.
        /// </summary>
        private void ButtonNextHelpMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (NextHelpButtonClicked != null)
            {
                NextHelpButtonClicked(this, null);
            }
        }
        private void ButtonPreviousHelpMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (PreviousHelpButtonClicked != null)
            {
                PreviousHelpButtonClicked(this, null);
            }
        }
        /// <summary>
        /// Undoes the Notey click. It clears Tutoring, restores the key signature buttons, hides
        /// help navigation, re-enables Start, animates Notey back and raises TutoringStopped last.
        /// Tutoring is cleared before the event here, whereas it is set after the event when
        /// tutoring starts.
        /// </summary>
        private void ButtonStopHelpMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Tutoring = false;
            HideOrShowAllKeySignatureButtons(Visibility.Visible);
            HideOrShowHelpNavigationButtons(Visibility.Hidden);
            imagebuttonStartQuiz.Enabled = true;
            var originalSizeStoryboard = (Storyboard)Notey.FindResource("StoryboardMoveNoteyBack");
            if (originalSizeStoryboard != null)
            {
                Notey.BeginStoryboard(originalSizeStoryboard);
            }
            if (TutoringStopped != null)
            {
                TutoringStopped(this, null);
            }
        }
        /// <summary>
        /// Keeps the two length-type toggles opposite to each other and resets the slider range for
        /// the new type.
        /// </summary>
        private void CheckedimagebuttonKeysOrNotesImageButtonCheckedChanged(object sender, RoutedEventArgs e)
        {
            checkedimagebuttonMinutes.Checked = !checkedimagebuttonKeysOrNotes.Checked;
            SetSliderInterval();
        }
        private void CheckedimagebuttonMinutesImageButtonCheckedChanged(object sender, RoutedEventArgs e)
        {
            checkedimagebuttonKeysOrNotes.Checked = !checkedimagebuttonMinutes.Checked;
            SetSliderInterval();
        }
        /// <summary>
        /// Passes through ShowTrebleNotes, so the one-clef rule applies before listeners hear of
        /// the change; the bass handler below does the same.
        /// </summary>
        private void CheckedimagebuttonTrebleClefImageButtonCheckedChanged(object sender, RoutedEventArgs e)
        {
            ShowTrebleNotes = checkedimagebuttonTrebleClef.Checked;
            if (ShowTrebleNotesClicked != null)
            {
                ShowTrebleNotesClicked(this, null);
            }
        }
        private void CheckedimagebuttonBassClefImageButtonCheckedChanged(object sender, RoutedEventArgs e)
        {
            ShowBassNotes = checkedimagebuttonBassClef.Checked;
            if (ShowBassNotesClicked != null)
            {
                ShowBassNotesClicked(this, null);
            }
        }
        private void ImagebuttonPrinterMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (PrinterButtonClicked != null)
            {
                PrinterButtonClicked(this, null);
            }
        }
        /// <summary>
        /// Clicks on a disabled Start are ignored. The old results are hidden and a fresh zeroed
        /// chart is drawn before the prompt and the remaining label are set. QuizStarted is raised
        /// after the chart is ready, and the settings controls are hidden so they cannot change
        /// mid-quiz.
        /// </summary>
        private void ImagebuttonStartQuizMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (imagebuttonStartQuiz.Enabled == false)
            {
                return;
            }
            imagebuttonStartQuiz.Enabled = false;
            imagebuttonStopQuiz.Enabled = true;
            HideChartsAndPrintButton();
            DrawChart();
            chartResults.ClearChart();
            if (SelectedRecognitionType == RecognitionType.KeyRecognition)
            {
                MakeNoteySpeak("Select the name of the highlighted key.");
            }
            else if (SelectedRecognitionType == RecognitionType.NoteRecognition)
            {
                MakeNoteySpeak("Select the name of the highlighted note.");
            }
            else if (SelectedRecognitionType == RecognitionType.ReadingAndPlaying)
            {
                MakeNoteySpeak("Select the key that matches the highlighted note.");
            }
            SetNumRemainingText();
       
            if (QuizStarted != null)
            {
                QuizStarted(this, null);
            }
            HideOrShowQuizChoices(Visibility.Hidden);
            HideOrShowClefChoices(Visibility.Hidden);
            // Only timed quizzes start the timer; the start label shows whole minutes, so 3 shows
            // as "3:00". The value is rounded as the length label shows it, so a slider at 3.6
            // gives 4 minutes.
            if (checkedimagebuttonMinutes.Checked)
            {
                _minutesRemaining = SelectedQuizLength;
                _secondsRemaining = 0;
                labelNumRemaining.Content = string.Format(CultureInfo.CurrentCulture, "{0}:{1}", _minutesRemaining, _secondsRemaining.ToString("00", CultureInfo.CurrentCulture));
                _quizTimer.Start();
            }
        }
        private void ImagebuttonStopQuizMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // This assignment comes before the enabled check, so it happens on every call.
            IsCheckingKeyOrNote = false; // forces quiz to stop and grade dialog box to close in note recognition, key recognition, and reading and playing
            if (imagebuttonStopQuiz.Enabled == false)
            {
                return;
            }
            // Swaps the start and stop buttons back, hides the running bar chart and offers
            // printing. The timer is halted before QuizStopped is raised, so no tick arrives
            // during the listeners' work.
            imagebuttonStartQuiz.Enabled = true;
            imagebuttonStopQuiz.Enabled = false;
            chartResults.Visibility = Visibility.Hidden;
            imagebuttonPrinter.Visibility = Visibility.Visible;
            _quizTimer.Stop();
            HideOrShowQuizChoices(Visibility.Visible);
            HideOrShowClefChoices(Visibility.Visible);
            if (QuizStopped != null)
            {
                QuizStopped(this, null);
            }
        }
        /// <summary>
        /// Saves on every close, except when the Loaded handler has unhooked this after a failed
        /// activation.
        /// </summary>
        private void MainScreen_Closing(object sender, CancelEventArgs e)
        {
            SaveConfigFileSettings();
        }
        private void MyMainScreen_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.F1)
            {
                // Opens the help topic named after the current recognition type, for example
                // "KeyRecognition.htm"; the help file is found relative to the working directory.
                System.Windows.Forms.Help.ShowHelp(null, "MyMusicTutor.chm", System.Windows.Forms.HelpNavigator.Topic, SelectedRecognitionType + ".htm");
            }
        }
        private void MainScreen_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only recomputes ScaleValue from the new size; the window size itself is left alone
            // here.
            ComputeScaleFactor(e.NewSize, _originalSize);
        }
        private void MenuItemHelpAboutClick(object sender, RoutedEventArgs e)
        {
            // Dims the main window while the modal About box is open; ShowDialog blocks until it
            // closes, and the opacity is then restored.
            Opacity = 0.3;
            var aboutBox = new AboutBox(ScaleValue) { Owner = this };
            aboutBox.ShowDialog();
            Opacity = 1;
        }
        private void MenuItemExitClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void MenuItemHelpContentsClick(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.Help.ShowHelp(null, "MyMusicTutor.chm", System.Windows.Forms.HelpNavigator.TableOfContents);
        }
        private void MenuItemHelpIndexClick(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.Help.ShowHelp(null, "MyMusicTutor.chm", System.Windows.Forms.HelpNavigator.Index);
        }
        private void MenuItemHelpSearchClick(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.Help.ShowHelp(null, "MyMusicTutor.chm", System.Windows.Forms.HelpNavigator.Find, string.Empty);
        }
        private void MenuItemUsersManualClick(object sender, RoutedEventArgs e)
        {
            if (File.Exists("My Music Tutor Users Manual.pdf"))
            {
                // Process.Start on a document path opens it with its associated application.
                Process.Start("My Music Tutor Users Manual.pdf");
                return;
            }
            MpcMessageBox.ShowDialog(string.Format("Unable to find the file for the User's Manual: '{0}'",
                            "My Music Tutor Users Manual.pdf"), "Unable to Display Manual",
                            "", "", false, MessageType.Information);
        }
        private void MenuItemHelpMpcOnTheWebClick(object sender, RoutedEventArgs e)
        {
            // Opens the vendor web page in the default browser; clicking the logo does the same.
            Process.Start("http://www.tutorvendor.example");
        }
        private void ObteLioLogoMouseEnter(object sender, MouseEventArgs e)
        {
            // The logo highlight animations are suppressed while tutoring or quizzing.
            if (Tutoring || Quizzing)
            {
                return;
            }
            var storyboard = (Storyboard)ObteLioLogo.FindResource("StoryboardHighlightLogo");
            if (storyboard != null)
            {
                ObteLioLogo.BeginStoryboard(storyboard);
            }
        }
        private void ObteLioLogoMouseLeave(object sender, MouseEventArgs e)
        {
            if (Tutoring || Quizzing)
            {
                return;
            }
            var storyboard = (Storyboard)ObteLioLogo.FindResource("StoryboardUnhighlightLogo");
            if (storyboard != null)
            {
                ObteLioLogo.BeginStoryboard(storyboard);
            }
        }
        private void ObteLioLogo_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MenuItemHelpMpcOnTheWebClick(this, null);
        }
        private void Notey_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clicks are ignored while tutoring or quizzing. The handler clears any results,
            // replaces the key signature buttons with help navigation and disables Start. It then
            // returns Notey to regular size before the move animation.
            if (Tutoring || Quizzing)
            {
                return;
            }
            HideChartsAndPrintButton();
            HideOrShowAllKeySignatureButtons(Visibility.Hidden);
            HideOrShowHelpNavigationButtons(Visibility.Visible);
            imagebuttonStartQuiz.Enabled = false;
            var regularSizeStoryboard = (Storyboard)Notey.FindResource("StoryboardMakeNoteyRegularSize");
            if (regularSizeStoryboard != null)
            {
                Notey.BeginStoryboard(regularSizeStoryboard);
            }

            var storyboard = (Storyboard)Notey.FindResource("StoryboardMoveNotey");
            if (storyboard != null)
            {
                Notey.BeginStoryboard(storyboard);
            }
            if (TutoringStarted != null)
            {
                TutoringStarted(this, null);
            }
            // Set after TutoringStarted, whose handlers turn the signature display off through
            // links that do nothing while tutoring.
            Tutoring = true;
        }
        private void Notey_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover effects run only when the window is idle, with no tutoring, quiz or results
            // showing. Enter enlarges Notey with an invitation, and leave restores it with the
            // start prompt.
            if (Tutoring || Quizzing || IsDisplayingResults)
            {
                return;
            }
            var storyboard = (Storyboard)Notey.FindResource("StoryboardMakeNoteyBigger");
            if (storyboard != null)
            {
                Notey.BeginStoryboard(storyboard);
            }
            MakeNoteySpeak("   Click on me for      tutoring!     ");
        }
        private void Notey_MouseLeave(object sender, MouseEventArgs e)
        {
            if (Tutoring || Quizzing || IsDisplayingResults)
            {
                return;
            }
            var storyboard = (Storyboard)Notey.FindResource("StoryboardMakeNoteyRegularSize");
            if (storyboard != null)
            {
                Notey.BeginStoryboard(storyboard);
            }
            MakeNoteySpeak("Press the start button when you're ready to begin the quiz.");
        }
        /// <summary>
        /// Runs on a timer thread. At zero seconds with minutes left it borrows a minute, so 3:00
        /// becomes 2:59; otherwise it takes one second off. A one-minute quiz runs 1:00, 0:59 …
        /// 0:01, 0:00, and then stops.
        /// </summary>
        private void QuizTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (_secondsRemaining == 0 && _minutesRemaining > 0)
            {
                _minutesRemaining--;
                _secondsRemaining = 59;
            }
            else
            {
                _secondsRemaining--;
            }

            // The label update and the stop check run on the UI thread, because WPF controls may
            // only be touched there. Send is the highest Dispatcher priority.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send,
                                   new ThreadStart(
                                       delegate
                                       {
                                           labelNumRemaining.Content = string.Format(CultureInfo.CurrentCulture, "{0}:{1}", _minutesRemaining,
                                                                            _secondsRemaining.ToString("0#", CultureInfo.CurrentCulture));
                                           // The negative checks also stop the quiz when a tick
                                           // has already passed 0:00.
                                           if ((_minutesRemaining == 0 && _secondsRemaining == 0)
                                               || (_minutesRemaining < 0
                                                   || _secondsRemaining < 0))
                                           {
                                               ImagebuttonStopQuizMouseLeftButtonUp(this, null);
                                           }
                                       }));
        }
        public void RefreshPieChart(int numberCorrect, int numberIncorrect)
        {
            // Returns with no change when no questions were answered, which also avoids dividing
            // by zero below.
            if (numberCorrect + numberIncorrect == 0)
            {
                return;
            }
            // Marks results as showing so Notey's hover handlers leave them alone.
            IsDisplayingResults = true;
            var colorSelector = new IndexedColorSelector();
            // The two brushes are listed in the same order as the two data items, Correct and then
            // Incorrect.
            colorSelector.SetBrushes(
                new System.Collections.ObjectModel.Collection<Brush>
                    {
                        Brushes.Blue,
                        Brushes.SlateGray,
                    });
            var pieChartData = new List<PieChartData>();
            pieChartData.Add(new PieChartData
                {
                    Text = "Correct",
                    ForegroundColor = Brushes.Black,
                    Results = numberCorrect,
                    Percentage = (numberCorrect / ((double)numberCorrect + numberIncorrect)).ToString("P0", CultureInfo.CurrentCulture)
                });
            pieChartData.Add(new PieChartData
                {
                    Text = "Incorrect",
                    ForegroundColor = Brushes.Black, 
                    Results = numberIncorrect,
                    Percentage = (numberIncorrect / ((double)numberCorrect + numberIncorrect)).ToString("P0", CultureInfo.CurrentCulture)
                });
            // The layout and the legend share one selector, one plotted property and one data
            // list, so their colors and values match.
            piechartLayout.ColorSelector = colorSelector;
            piechartLegend.ColorSelector = colorSelector;
            piechartLayout.PlottedProperty = "Results";
            piechartLegend.PlottedProperty = "Results";
            piechartLayout.DataContext = pieChartData;
            piechartLegend.DataContext = pieChartData;
            gridResults.Visibility = Visibility.Visible;
            piechartLayout.Visibility = Visibility.Visible;
            piechartLegend.Visibility = Visibility.Visible;
        }
        private void SliderNumKeysOrMinutesValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Returns early while InitializeComponent is still assigning the named elements.
            // ReadConfigFileSettings also calls this handler by hand with null args, so the args
            // must not be used.
            if (null == labelNumKeysOrMinutes2)
            {
                return;
            }
            if (SelectedQuizType == QuizType.Numbered)
            {
                //slider intervals 5, 10, 15, ... 100
                sliderNumKeysOrMinutes.Value = Math.Round(sliderNumKeysOrMinutes.Value/5, 0) * 5;
            }
            // The "###" format rounds to a whole number and shows no digits for zero, for example
            // 15 shows "15".
            labelNumKeysOrMinutes2.Content = sliderNumKeysOrMinutes.Value.ToString("###", CultureInfo.CurrentCulture);
            var desc = "note";
            if (SelectedRecognitionType == RecognitionType.KeyRecognition)
            {
                desc = "key";
            }
            // Both tooltips are refreshed whatever the quiz type, so each stays current for when
            // the user switches.
            if (labelNumKeysOrMinutes2.Content.ToString() == "1")
            {
                checkedimagebuttonKeysOrNotes.ToolTip = "Quiz 1 " + desc;
            }
            else
            {
                checkedimagebuttonKeysOrNotes.ToolTip = "Quiz " + labelNumKeysOrMinutes2.Content + " " + desc + "s";
            }

            if (labelNumKeysOrMinutes2.Content.ToString() == "1")
            {
                checkedimagebuttonMinutes.ToolTip = "Quiz for 1 minute";
            }
            else
            {
                checkedimagebuttonMinutes.ToolTip = "Quiz for " + labelNumKeysOrMinutes2.Content + " minutes";
            }
        }
        /// <summary>
        /// Releases the timer and the sound player only when called with disposing true, which
        /// Dispose() passes.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }
            _quizTimer.Close();
            Player.Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization follows the standard dispose pattern; this class declares
            // no finalizer of its own.
            GC.SuppressFinalize(this);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name; in this class only the Quizzing setter calls
        /// it.
        /// </summary>
        private void RaisePropertyChangeEvent(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
