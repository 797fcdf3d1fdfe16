/*
 * Runs a piano keyboard screen that quizzes the user on key names, walks through a twelve-page
 * tutorial, shows the keys of the selected key signature and prints quiz results.
 * UserControlLoaded subscribes to the main screen's events and builds two sets of Key objects:
 * every key on the drawn piano for the tutorial, and, in _keys, only the keys whose names the
 * current signature lists, for the quiz and the signature display. A quiz starts in
 * MainScreen_QuizStarted, DisplayKey lights a random entry of _keys, and a click on an answer
 * label is scored by CheckKey. When a key highlight finishes, the static Key.HighlightFinished
 * event calls KeyHighlightFinished, which counts down and shows the next key or stops. Tutorial
 * pages follow _currentHelpPage as the Next and Previous events step it, and several pages and the
 * signature display rename key labels, which ResetAllKeyLabels puts back to the default names.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using MPCWpfControlLibrary;
using PieChart = MPCWpfControlLibrary.PieChart;

namespace MyMusicTutor
{
    public partial class KeyRecognition
    {
        /// <summary>
        /// Two labels per black key, at 2k and 2k+1 for black key k: the plain label, then its
        /// _Highlight twin, 46 in all. Five black keys repeat per octave, so the labels repeat
        /// every ten. Within each group of ten, offset 0 holds Bb, 2 Db, 4 Eb, 6 Gb and 8 Ab, which
        /// is why the relabeling loops start at those offsets and step by 10.
        /// </summary>
        private readonly Dictionary<int, Label> _allBlackKeyLabels = new Dictionary<int, Label>();
        /// <summary>
        /// Every black key on the drawn piano, keyed 0 to 22 in the order Bb, Db, Eb, Gb, Ab with
        /// Bb_0 first. The Db keys therefore sit at 1, 6, 11, 16 and 21, the indexes the help pages
        /// reach by starting i at 1 and stepping by 5.
        /// </summary>
        private readonly Dictionary<int, Key> _allBlackKeys = new Dictionary<int, Key>();
        /// <summary>
        /// White-key labels keyed 0 to 29, C1 through D5, so each key here matches the white key of
        /// the same index in _allWhiteKeys. C labels fall at multiples of 7, E at 2 plus a multiple
        /// of 7, F at 3 plus one, and B at 6 plus one.
        /// </summary>
        private readonly Dictionary<int, Label> _allWhiteKeyLabels = new Dictionary<int, Label>();
        /// <summary>
        /// Every white key, keyed from -2 to 31, 34 entries. A0 and B0 take the negative keys so
        /// that 0 is C1 and each multiple of 7 is a C: 0, 7, 14, 21 and 28 are C1 to C5, and 14 is
        /// the middle-C key that help page 3 lights.
        /// </summary>
        private readonly Dictionary<int, Key> _allWhiteKeys = new Dictionary<int, Key>();
        /// <summary>
        /// Tutorial page, 1 to 12. The Next and Previous handlers change it first and then show the
        /// page it now names; page 1 calls ShowPreviousHelpButton(false) and page 12 calls
        /// ShowNextHelpButton(false), the buttons that would step past them.
        /// </summary>
        private int _currentHelpPage = 1;
        /// <summary>
        /// Index in _keys of the key now prompted, or -1 when no prompt of the current quiz is
        /// active. DisplayKey sets it and UnhighlightKey puts it back to -1; MainScreen_QuizStopped
        /// uses -1 to leave a key alone.
        /// </summary>
        private int _currentHighlightedKeyIndex = -1;
        /// <summary>
        /// The Key the user must name. It stays set after UnhighlightKey, so it can still point at
        /// a Key from an earlier quiz or from the _keys of an earlier signature; it is null only
        /// before the first DisplayKey.
        /// </summary>
        private Key _currentHighlightedKey;
        /// <summary>
        /// Keys of the loaded signature, keyed 0 to _numKeysInKeySignature - 1 with no gaps, since
        /// each loader adds under the running count. They are separate Key objects built over the
        /// same shapes that _allWhiteKeys and _allBlackKeys use.
        /// </summary>
        private readonly Dictionary<int, Key> _keys = new Dictionary<int, Key>();
        /// <summary>
        /// The answer labels. Each label's Content is the text CheckKey compares with the prompted
        /// key's KeyName; the set is shown when a quiz starts and hidden when it stops.
        /// </summary>
        private readonly List<Label> _keySelectionLabels;
        /// <summary>
        /// Signature whose keys fill _keys; null until LoadKeySignatureKeys first runs with a main
        /// screen. Its SignatureName lets a reload under the same name be skipped.
        /// </summary>
        private KeySignature _keySig;
        /// <summary>
        /// Whether the Show/Hide Keys In Signature link has lit the signature's keys.
        /// MainScreen_KeySignatureChanged clears and redraws that display after a reload only while
        /// this is true.
        /// </summary>
        private bool _keysInSignatureDisplayed;
        /// <summary>
        /// Index of the previous prompt, so DisplayKey never picks the same entry twice in a row.
        /// It starts at -1, which no draw can equal, and it is not reset between quizzes.
        /// </summary>
        private int _lastIndex = -1;
        /// <summary>
        /// Outcome of the latest answer, set by CheckKey and read by KeyHighlightFinished to decide
        /// whether to repeat the instruction.
        /// </summary>
        private QuizResult _lastQuizResult;
        /// <summary>
        /// Answer counts for the current quiz. They are zeroed when a quiz starts and kept after it
        /// stops, for the spoken summary, the pie chart and the printout.
        /// </summary>
        private int _numCorrect;
        private int _numIncorrect;
        /// <summary>
        /// Number of entries in _keys. It is also the key the next loader call adds under and the
        /// exclusive upper bound DisplayKey passes to Random.Next.
        /// </summary>
        private int _numKeysInKeySignature;

        /// <summary>
        /// Builds the control from its markup and gathers the 21 answer labels into one list.
        /// </summary>
        public KeyRecognition()
        {
            InitializeComponent();

            // InitializeComponent must come first: the answer labels are fields it fills from the
            // markup, and this list would otherwise hold nulls.
            _keySelectionLabels = new List<Label>()
                                      {
                                          labelA,
                                          labelAb,
                                          labelAsharp,
                                          labelB,
                                          labelBb,
                                          labelBsharp,
                                          labelC,
                                          labelCb,
                                          labelCsharp,
                                          labelD,
                                          labelDb,
                                          labelDsharp,
                                          labelE,
                                          labelEb,
                                          labelEsharp,
                                          labelF,
                                          labelFb,
                                          labelFsharp,
                                          labelG,
                                          labelGb,
                                          labelGsharp
                                      };
        }

        /// <summary>
        /// Main screen that owns this control. It raises the quiz, tutoring, help, print and
        /// signature events and supplies sounds, speech, the random source and shared quiz state
        /// such as Quizzing and NotesOrKeysRemaining. Handlers that test it for null do nothing
        /// until it is set.
        /// </summary>
        public MainScreen MusicTutorMainScreen { get; set; }

        /// <summary>
        /// Scores one answer by an exact, case-sensitive match of the clicked label's text against
        /// the prompted key's KeyName, so the spelling the signature chose decides it: a key built
        /// as "F#" counts a click on "Gb" as wrong. It only gives feedback and changes the key's
        /// look; moving on to the next key is left to KeyHighlightFinished.
        /// </summary>
        private void CheckKey(string strSelectedKey)
        {
            if (strSelectedKey == _currentHighlightedKey.KeyName)
            {
                // Recorded for KeyHighlightFinished, which adds a spoken instruction only after a
                // wrong answer.
                _lastQuizResult = QuizResult.Correct;
                _numCorrect++;
                MusicTutorMainScreen.PlayCorrectSound();
                MusicTutorMainScreen.MakeNoteySpeakCorrectPhrase();
                // A right answer turns the key off; a wrong one, below, lights it red instead.
                TurnKeyOff();
            }
            else
            {
                // A wrong answer still counts toward the total: 3 right and 1 wrong give "3 out of
                // 4" in UpdateNoteysMessage.
                _lastQuizResult = QuizResult.Incorrect;
                _numIncorrect++;
                MusicTutorMainScreen.PlayIncorrectSound();
                MusicTutorMainScreen.MakeNoteySpeakIncorrectPhrase(_currentHighlightedKey.KeyName);
                TurnKeyRed();
            }
        }

        /// <summary>
        /// Counts one finished prompt off the main screen's remaining total. With the Numbered type
        /// and a length of 10, the tenth finished highlight brings the count from 1 to 0, and
        /// KeyHighlightFinished then stops the quiz instead of showing another key.
        /// </summary>
        private void DecrementKeysRemaining()
        {
            // Only the Numbered quiz counts down. The other type's large starting count is left
            // alone.
            if (MusicTutorMainScreen.SelectedQuizType == QuizType.Numbered)
            {
                MusicTutorMainScreen.NotesOrKeysRemaining--;
            }
        }

        /// <summary>
        /// Picks a random entry of _keys and lights it as the new prompt. It returns without a main
        /// screen, since both the answered flag and the random source live there.
        /// </summary>
        private void DisplayKey()
        {
            if (MusicTutorMainScreen == null)
            {
                return;
            }

            // Clearing the flag reopens the answer labels; LabelKeySelectionMouseLeftButtonUp
            // ignores clicks while it is true.
            MusicTutorMainScreen.IsCheckingKeyOrNote = false;

            // show a random key - but don't show the same key twice in a row!
            do
            {
                // Next(0, n) returns 0 to n - 1, so any of the signature's keys can come up.
                // Example: with _lastIndex at 7, a draw of 7 is thrown away and drawn again, while
                // a draw of 12 ends the loop.
                _currentHighlightedKeyIndex = MusicTutorMainScreen.RandomNumber.Next(0, _numKeysInKeySignature);
            } while (_lastIndex == _currentHighlightedKeyIndex);

            // Remembered so that the next call, even in a later quiz, avoids this index.
            _lastIndex = _currentHighlightedKeyIndex;
            // The Key object comes from _keys, so its KeyName is the spelling the signature uses,
            // such as C# rather than Db.
            _currentHighlightedKey = _keys[_currentHighlightedKeyIndex];

            HighlightKey();
        }

        /// <summary>
        /// Called when a quiz starts, so the answers can be clicked while it runs.
        /// </summary>
        private void DisplayKeySelectionLabels()
        {
            foreach (var label in _keySelectionLabels)
            {
                label.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Called from MainScreen_QuizStopped whatever screen is active.
        /// </summary>
        private void HideKeySelectionLabels()
        {
            foreach (var label in _keySelectionLabels)
            {
                label.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Hides the two remaining-count labels that MainScreen_QuizStarted makes visible.
        /// </summary>
        private void HideKeysRemainingLabels()
        {
            MusicTutorMainScreen.labelNumRemaining.Visibility = Visibility.Hidden;
            MusicTutorMainScreen.labelNumRemaining2.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Lights the prompted key in dark blue with false as the second Highlight argument; before
        /// the first DisplayKey there is no key and nothing happens.
        /// </summary>
        private void HighlightKey()
        {
            if (_currentHighlightedKey != null)
            {
                _currentHighlightedKey.Highlight(Colors.DarkBlue, false);
            }
        }

        /// <summary>
        /// Lights every key in _keys and shows labels for each pitch the signature uses. Both label
        /// groups are hidden first, then each key is lit and its KeyName picks a storyboard; for
        /// names spelled unlike the default label text, that pitch's label text is rewritten first.
        /// Since _keys holds four or five keys per name, each case runs several times with the same
        /// effect. A name outside the cases gets a highlight but no label.
        /// </summary>
        private void HighlightAllKeysInKeySignature()
        {
            var storyboard = (Storyboard)FindResource("StoryboardHideAllWhiteKeyLabels");
            if (storyboard != null)
            {
                BeginStoryboard(storyboard);
            }

            storyboard = (Storyboard)FindResource("StoryboardHideAllBlackKeyLabels");
            if (storyboard != null)
            {
                BeginStoryboard(storyboard);
            }

            foreach (var key in _keys.Values)
            {
                key.Highlight(Colors.DarkBlue, false);

                switch (key.KeyName)
                {
                    case "Cb":
                        // White labels are found by their current text, so this relies on them
                        // holding the default names that ResetAllKeyLabels writes. Each B label
                        // becomes Cb and the B storyboard shows them; on the second Cb key the
                        // query finds no B left and changes nothing.
                        var labels = from label in _allWhiteKeyLabels.Values where label.Content.ToString() == "B" select label;

                        foreach (var label in labels)
                        {
                            label.Content = "Cb";
                        }

                        storyboard = (Storyboard)FindResource("StoryboardShowAllBKeyLabels");
                        if (storyboard != null)
                        {
                            BeginStoryboard(storyboard);
                        }

                        break;
                    case "C":
                        storyboard = (Storyboard)FindResource("StoryboardShowAllCKeyLabels");
                        if (storyboard != null)
                        {
                            BeginStoryboard(storyboard);
                        }

                        break;
                    case "C#":
                        // Black labels are changed in pairs, plain and highlight: i runs 2, 12,
                        // 22, 32, 42, touching labels 2 and 3 up to 42 and 43, all five Db
                        // positions. The Db storyboard then shows them with the C# text, so one
                        // storyboard serves both spellings.
                        for (var i = 2; i < _allBlackKeyLabels.Count; i += 10)
                        {
                            _allBlackKeyLabels[i].Content = "C#";
                            _allBlackKeyLabels[i + 1].Content = "C#";
                        }

                        storyboard = (Storyboard)FindResource("StoryboardShowAllDbKeyLabels");
                        if (storyboard != null)
                        {
                            BeginStoryboard(storyboard);
                        }

                        break;
                    case "Db":
                        // The Db case leaves the text as it is, so the labels read Db because
                        // ResetAllKeyLabels or a help page last wrote Db there.
                        storyboard = (Storyboard)FindResource("StoryboardShowAllDbKeyLabels");
                        if (storyboard != null)
                        {
                            BeginStoryboard(storyboard);
                        }

                        break;
                    case "D":
                        storyboard = (Storyboard)FindResource("StoryboardShowAllDKeyLabels");
                        if (storyboard != null)
                        {
                            BeginStoryboard(storyboard);
                        }

                        break;
                    case "D#":
                        // i runs 4, 14, 24, 34, 44, so the last pair written is 44 and 45, the
                        // final two labels.
                        for (var i = 4; i < _allBlackKeyLabels.Count; i += 10)
                        {
                            _allBlackKeyLabels[i].Content = "D#";
                            _allBlackKeyLabels[i + 1].Content = "D#";
                        }

                        storyboard = (Storyboard)FindResource("StoryboardShowAllEbKeyLabels");
                        if (storyboard != null)
                        {
                            BeginStoryboard(storyboard);
                        }

                        break;
                    case "Eb":
                        // The flat spelling is written too, so this case does not depend on the
                        // labels' current text.
                        for (var i = 4; i < _allBlackKeyLabels.Count; i += 10)
                        {
                            _allBlackKeyLabels[i].Content = "Eb";
                            _allBlackKeyLabels[i + 1].Content = "Eb";
                        }

                        storyboard = (Storyboard)FindResource("StoryboardShowAllEbKeyLabels");
                        if (storyboard != null)
                        {
                            BeginStoryboard(storyboard);
                        }

                        break;
                    case "E":
                        storyboard = (Storyboard)FindResource("StoryboardShowAllEKeyLabels");
                        if (storyboard != null)
                        {
                            BeginStoryboard(storyboard);
                        }

                        break;
                    case "E#":
                        // Each F label becomes E#, and the F storyboard shows them at the F
                        // positions.
                        labels = from label in _allWhiteKeyLabels.Values where label.Content.ToString() == "F" select label;

                        foreach (var label in labels)
                        {
                            label.Content = "E#";
                        }

                        storyboard = (Storyboard)FindResource("StoryboardShowAllFKeyLabels");
                        if (storyboard != null)
                        {
                            BeginStoryboard(storyboard);
                        }

                        break;
                    case "Fb":
                        // Each E label becomes Fb, and the E storyboard shows them.
                        labels = from label in _allWhiteKeyLabels.Values where label.Content.ToString() == "E" select label;

                        foreach (var label in labels)
                        {
                            label.Content = "Fb";
                        }

                        storyboard = (Storyboard)FindResource("StoryboardShowAllEKeyLabels");
                        if (storyboard != null)
                        {
                            BeginStoryboard(storyboard);
                        }

                        break;
                    case "F":
                        storyboard = (Storyboard)FindResource("StoryboardShowAllFKeyLabels");
                        if (storyboard != null)
                        {
                            BeginStoryboard(storyboard);
                        }

                        break;
                    case "F#":
                        // i runs 6, 16, 26, 36; 46 is past the last label, so the pairs 6 and 7 up
                        // to 36 and 37 are written, the four Gb positions.
                        for (var i = 6; i < _allBlackKeyLabels.Count; i += 10)
                        {
                            _allBlackKeyLabels[i].Content = "F#";
                            _allBlackKeyLabels[i + 1].Content = "F#";
                        }

                        storyboard = (Storyboard)FindResource("StoryboardShowAllGbKeyLabels");
                        if (storyboard != null)
                        {
                            BeginStoryboard(storyboard);
                        }

                        break;
                    case "Gb":
                        for (var i = 6; i < _allBlackKeyLabels.Count; i += 10)
                        {
                            _allBlackKeyLabels[i].Content = "Gb";
                            _allBlackKeyLabels[i + 1].Content = "Gb";
                        }

                        storyboard = (Storyboard)FindResource("StoryboardShowAllGbKeyLabels");
                        if (storyboard != null)
                        {
                            BeginStoryboard(storyboard);
                        }

                        break;
                    case "G":
                        storyboard = (Storyboard)FindResource("StoryboardShowAllGKeyLabels");
                        if (storyboard != null)
                        {
                            BeginStoryboard(storyboard);
                        }

                        break;
                    case "G#":
                        // i runs 8, 18, 28, 38, covering the four Ab pairs up to labels 38 and 39.
                        for (var i = 8; i < _allBlackKeyLabels.Count; i += 10)
                        {
                            _allBlackKeyLabels[i].Content = "G#";
                            _allBlackKeyLabels[i + 1].Content = "G#";
                        }

                        storyboard = (Storyboard)FindResource("StoryboardShowAllAbKeyLabels");
                        if (storyboard != null)
                        {
                            BeginStoryboard(storyboard);
                        }

                        break;
                    case "Ab":
                        for (var i = 8; i < _allBlackKeyLabels.Count; i += 10)
                        {
                            _allBlackKeyLabels[i].Content = "Ab";
                            _allBlackKeyLabels[i + 1].Content = "Ab";
                        }

                        storyboard = (Storyboard)FindResource("StoryboardShowAllAbKeyLabels");
                        if (storyboard != null)
                        {
                            BeginStoryboard(storyboard);
                        }

                        break;
                    case "A":
                        storyboard = (Storyboard)FindResource("StoryboardShowAllAKeyLabels");
                        if (storyboard != null)
                        {
                            BeginStoryboard(storyboard);
                        }

                        break;
                    case "A#":
                        // i runs 0, 10, 20, 30, 40, the five Bb pairs, including labels 0 and 1 of
                        // the lowest key, Bb_0.
                        for (var i = 0; i < _allBlackKeyLabels.Count; i += 10)
                        {
                            _allBlackKeyLabels[i].Content = "A#";
                            _allBlackKeyLabels[i + 1].Content = "A#";
                        }

                        storyboard = (Storyboard)FindResource("StoryboardShowAllBbKeyLabels");
                        if (storyboard != null)
                        {
                            BeginStoryboard(storyboard);
                        }

                        break;
                    case "Bb":
                        // As with Eb, the flat spelling is written as well, so the result does not
                        // depend on what earlier cases or pages left.
                        for (var i = 0; i < _allBlackKeyLabels.Count; i += 10)
                        {
                            _allBlackKeyLabels[i].Content = "Bb";
                            _allBlackKeyLabels[i + 1].Content = "Bb";
                        }

                        storyboard = (Storyboard)FindResource("StoryboardShowAllBbKeyLabels");
                        if (storyboard != null)
                        {
                            BeginStoryboard(storyboard);
                        }

                        break;
                    case "B":
                        storyboard = (Storyboard)FindResource("StoryboardShowAllBKeyLabels");
                        if (storyboard != null)
                        {
                            BeginStoryboard(storyboard);
                        }

                        break;
                    case "B#":
                        // Each C label becomes B#, and the C storyboard then shows them.
                        labels = from label in _allWhiteKeyLabels.Values where label.Content.ToString() == "C" select label;

                        foreach (var label in labels)
                        {
                            label.Content = "B#";
                        }

                        storyboard = (Storyboard)FindResource("StoryboardShowAllCKeyLabels");
                        if (storyboard != null)
                        {
                            BeginStoryboard(storyboard);
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Builds the full-keyboard dictionaries the tutorial uses. Each dictionary is cleared
        /// first because Dictionary.Add throws on a key already present, and Loaded can run this
        /// again.
        /// </summary>
        private void LoadAllKeys()
        {
            // clear all-keys dictionaries
            _allBlackKeys.Clear();
            _allBlackKeyLabels.Clear();
            _allWhiteKeys.Clear();
            _allWhiteKeyLabels.Clear();

            // create black keys
            _allBlackKeys.Add(0, new Key("Bb", "Bb_0", Bb_0, Bb_0, Bb_0_Reflection, PianoCanvas));
            // Bb_0, the lowest black key, took key 0, so the five-key pattern Db, Eb, Gb, Ab, Bb
            // runs from 1 and every Db index is 1 plus a multiple of 5.
            _allBlackKeys.Add(1, new Key("Db", "Db_1", Db_1, Db_1, Db_1_Reflection, PianoCanvas));
            _allBlackKeys.Add(2, new Key("Eb", "Eb_1", Eb_1, Eb_1, Eb_1_Reflection, PianoCanvas));
            _allBlackKeys.Add(3, new Key("Gb", "Gb_1", Gb_1, Gb_1, Gb_1_Reflection, PianoCanvas));
            _allBlackKeys.Add(4, new Key("Ab", "Ab_1", Ab_1, Ab_1, Ab_1_Reflection, PianoCanvas));
            _allBlackKeys.Add(5, new Key("Bb", "Bb_1", Bb_1, Bb_1, Bb_1_Reflection, PianoCanvas));
            _allBlackKeys.Add(6, new Key("Db", "Db_2", Db_2, Db_2, Db_2_Reflection, PianoCanvas));
            _allBlackKeys.Add(7, new Key("Eb", "Eb_2", Eb_2, Eb_2, Eb_2_Reflection, PianoCanvas));
            _allBlackKeys.Add(8, new Key("Gb", "Gb_2", Gb_2, Gb_2, Gb_2_Reflection, PianoCanvas));
            _allBlackKeys.Add(9, new Key("Ab", "Ab_2", Ab_2, Ab_2, Ab_2_Reflection, PianoCanvas));
            _allBlackKeys.Add(10, new Key("Bb", "Bb_2", Bb_2, Bb_2, Bb_2_Reflection, PianoCanvas));
            _allBlackKeys.Add(11, new Key("Db", "Db_3", Db_3, Db_3, Db_3_Reflection, PianoCanvas));
            _allBlackKeys.Add(12, new Key("Eb", "Eb_3", Eb_3, Eb_3, Eb_3_Reflection, PianoCanvas));
            _allBlackKeys.Add(13, new Key("Gb", "Gb_3", Gb_3, Gb_3, Gb_3_Reflection, PianoCanvas));
            _allBlackKeys.Add(14, new Key("Ab", "Ab_3", Ab_3, Ab_3, Ab_3_Reflection, PianoCanvas));
            _allBlackKeys.Add(15, new Key("Bb", "Bb_3", Bb_3, Bb_3, Bb_3_Reflection, PianoCanvas));
            _allBlackKeys.Add(16, new Key("Db", "Db_4", Db_4, Db_4, Db_4_Reflection, PianoCanvas));
            _allBlackKeys.Add(17, new Key("Eb", "Eb_4", Eb_4, Eb_4, Eb_4_Reflection, PianoCanvas));
            _allBlackKeys.Add(18, new Key("Gb", "Gb_4", Gb_4, Gb_4, Gb_4_Reflection, PianoCanvas));
            _allBlackKeys.Add(19, new Key("Ab", "Ab_4", Ab_4, Ab_4, Ab_4_Reflection, PianoCanvas));
            _allBlackKeys.Add(20, new Key("Bb", "Bb_4", Bb_4, Bb_4, Bb_4_Reflection, PianoCanvas));
            _allBlackKeys.Add(21, new Key("Db", "Db_5", Db_5, Db_5, Db_5_Reflection, PianoCanvas));
            _allBlackKeys.Add(22, new Key("Eb", "Eb_5", Eb_5, Eb_5, Eb_5_Reflection, PianoCanvas));

            // Label keys run twice as fast as black-key keys: black key k has its plain label at
            // 2k and its highlight label at 2k+1, so key 3, Gb_1, owns labels 6 and 7.
            _allBlackKeyLabels.Add(0, labelBb0);
            _allBlackKeyLabels.Add(1, labelBb0_Highlight);
            _allBlackKeyLabels.Add(2, labelDb1);
            _allBlackKeyLabels.Add(3, labelDb1_Highlight);
            _allBlackKeyLabels.Add(4, labelEb1);
            _allBlackKeyLabels.Add(5, labelEb1_Highlight);
            _allBlackKeyLabels.Add(6, labelGb1);
            _allBlackKeyLabels.Add(7, labelGb1_Highlight);
            _allBlackKeyLabels.Add(8, labelAb1);
            _allBlackKeyLabels.Add(9, labelAb1_Highlight);
            _allBlackKeyLabels.Add(10, labelBb1);
            _allBlackKeyLabels.Add(11, labelBb1_Highlight);
            _allBlackKeyLabels.Add(12, labelDb2);
            _allBlackKeyLabels.Add(13, labelDb2_Highlight);
            _allBlackKeyLabels.Add(14, labelEb2);
            _allBlackKeyLabels.Add(15, labelEb2_Highlight);
            _allBlackKeyLabels.Add(16, labelGb2);
            _allBlackKeyLabels.Add(17, labelGb2_Highlight);
            _allBlackKeyLabels.Add(18, labelAb2);
            _allBlackKeyLabels.Add(19, labelAb2_Highlight);
            _allBlackKeyLabels.Add(20, labelBb2);
            _allBlackKeyLabels.Add(21, labelBb2_Highlight);
            _allBlackKeyLabels.Add(22, labelDb3);
            _allBlackKeyLabels.Add(23, labelDb3_Highlight);
            _allBlackKeyLabels.Add(24, labelEb3);
            _allBlackKeyLabels.Add(25, labelEb3_Highlight);
            _allBlackKeyLabels.Add(26, labelGb3);
            _allBlackKeyLabels.Add(27, labelGb3_Highlight);
            _allBlackKeyLabels.Add(28, labelAb3);
            _allBlackKeyLabels.Add(29, labelAb3_Highlight);
            _allBlackKeyLabels.Add(30, labelBb3);
            _allBlackKeyLabels.Add(31, labelBb3_Highlight);
            _allBlackKeyLabels.Add(32, labelDb4);
            _allBlackKeyLabels.Add(33, labelDb4_Highlight);
            _allBlackKeyLabels.Add(34, labelEb4);
            _allBlackKeyLabels.Add(35, labelEb4_Highlight);
            _allBlackKeyLabels.Add(36, labelGb4);
            _allBlackKeyLabels.Add(37, labelGb4_Highlight);
            _allBlackKeyLabels.Add(38, labelAb4);
            _allBlackKeyLabels.Add(39, labelAb4_Highlight);
            _allBlackKeyLabels.Add(40, labelBb4);
            _allBlackKeyLabels.Add(41, labelBb4_Highlight);
            _allBlackKeyLabels.Add(42, labelDb5);
            _allBlackKeyLabels.Add(43, labelDb5_Highlight);
            _allBlackKeyLabels.Add(44, labelEb5);
            _allBlackKeyLabels.Add(45, labelEb5_Highlight);

            // create white keys
            _allWhiteKeys.Add(-2, new Key("A", "A0", A0_Top, A0_Top, A0_Reflection, PianoCanvas));
            // B0 takes -1 and A0 takes -2, so that C1 lands on key 0 and the seven-key octaves
            // start at multiples of 7.
            _allWhiteKeys.Add(-1, new Key("B", "B0", B0_Bottom, B0_Top, B0_Reflection, PianoCanvas));
            _allWhiteKeys.Add(0, new Key("C", "C1", C1_Bottom, C1_Top, C1_Reflection, PianoCanvas));
            _allWhiteKeys.Add(1, new Key("D", "D1", D1_Bottom, D1_Top, D1_Reflection, PianoCanvas));
            _allWhiteKeys.Add(2, new Key("E", "E1", E1_Bottom, E1_Top, E1_Reflection, PianoCanvas));
            _allWhiteKeys.Add(3, new Key("F", "F1", F1_Bottom, F1_Top, F1_Reflection, PianoCanvas));
            _allWhiteKeys.Add(4, new Key("G", "G1", G1_Bottom, G1_Top, G1_Reflection, PianoCanvas));
            _allWhiteKeys.Add(5, new Key("A", "A1", A1_Bottom, A1_Top, A1_Reflection, PianoCanvas));
            _allWhiteKeys.Add(6, new Key("B", "B1", B1_Bottom, B1_Top, B1_Reflection, PianoCanvas));
            _allWhiteKeys.Add(7, new Key("C", "C2", C2_Bottom, C2_Top, C2_Reflection, PianoCanvas));
            _allWhiteKeys.Add(8, new Key("D", "D2", D2_Bottom, D2_Top, D2_Reflection, PianoCanvas));
            _allWhiteKeys.Add(9, new Key("E", "E2", E2_Bottom, E2_Top, E2_Reflection, PianoCanvas));
            _allWhiteKeys.Add(10, new Key("F", "F2", F2_Bottom, F2_Top, F2_Reflection, PianoCanvas));
            _allWhiteKeys.Add(11, new Key("G", "G2", G2_Bottom, G2_Top, G2_Reflection, PianoCanvas));
            _allWhiteKeys.Add(12, new Key("A", "A2", A2_Bottom, A2_Top, A2_Reflection, PianoCanvas));
            _allWhiteKeys.Add(13, new Key("B", "B2", B2_Bottom, B2_Top, B2_Reflection, PianoCanvas));
            _allWhiteKeys.Add(14, new Key("C", "C3", C3_MiddleC_Bottom, C3_MiddleC_Top, C3_MiddleC_Reflection, PianoCanvas));
            _allWhiteKeys.Add(15, new Key("D", "D3", D3_Bottom, D3_Top, D3_Reflection, PianoCanvas));
            _allWhiteKeys.Add(16, new Key("E", "E3", E3_Bottom, E3_Top, E3_Reflection, PianoCanvas));
            _allWhiteKeys.Add(17, new Key("F", "F3", F3_Bottom, F3_Top, F3_Reflection, PianoCanvas));
            _allWhiteKeys.Add(18, new Key("G", "G3", G3_Bottom, G3_Top, G3_Reflection, PianoCanvas));
            _allWhiteKeys.Add(19, new Key("A", "A3", A3_Bottom, A3_Top, A3_Reflection, PianoCanvas));
            _allWhiteKeys.Add(20, new Key("B", "B3", B3_Bottom, B3_Top, B3_Reflection, PianoCanvas));
            _allWhiteKeys.Add(21, new Key("C", "C4", C4_Bottom, C4_Top, C4_Reflection, PianoCanvas));
            _allWhiteKeys.Add(22, new Key("D", "D4", D4_Bottom, D4_Top, D4_Reflection, PianoCanvas));
            _allWhiteKeys.Add(23, new Key("E", "E4", E4_Bottom, E4_Top, E4_Reflection, PianoCanvas));
            _allWhiteKeys.Add(24, new Key("F", "F4", F4_Bottom, F4_Top, F4_Reflection, PianoCanvas));
            _allWhiteKeys.Add(25, new Key("G", "G4", G4_Bottom, G4_Top, G4_Reflection, PianoCanvas));
            _allWhiteKeys.Add(26, new Key("A", "A4", A4_Bottom, A4_Top, A4_Reflection, PianoCanvas));
            _allWhiteKeys.Add(27, new Key("B", "B4", B4_Bottom, B4_Top, B4_Reflection, PianoCanvas));
            _allWhiteKeys.Add(28, new Key("C", "C5", C5_Bottom, C5_Top, C5_Reflection, PianoCanvas));
            _allWhiteKeys.Add(29, new Key("D", "D5", D5_Bottom, D5_Top, D5_Reflection, PianoCanvas));
            _allWhiteKeys.Add(30, new Key("E", "E5", E5_Top, E5_Top, E5_Reflection, PianoCanvas));
            _allWhiteKeys.Add(31, new Key("F", "F5", F5_Top, F5_Top, F5_Reflection, PianoCanvas));

            // Only C1 to D5 have labels, keyed the same as their keys, so A0, B0, E5 and F5 have
            // none.
            _allWhiteKeyLabels.Add(0, labelC1);
            _allWhiteKeyLabels.Add(1, labelD1);
            _allWhiteKeyLabels.Add(2, labelE1);
            _allWhiteKeyLabels.Add(3, labelF1);
            _allWhiteKeyLabels.Add(4, labelG1);
            _allWhiteKeyLabels.Add(5, labelA1);
            _allWhiteKeyLabels.Add(6, labelB1);
            _allWhiteKeyLabels.Add(7, labelC2);
            _allWhiteKeyLabels.Add(8, labelD2);
            _allWhiteKeyLabels.Add(9, labelE2);
            _allWhiteKeyLabels.Add(10, labelF2);
            _allWhiteKeyLabels.Add(11, labelG2);
            _allWhiteKeyLabels.Add(12, labelA2);
            _allWhiteKeyLabels.Add(13, labelB2);
            _allWhiteKeyLabels.Add(14, labelC3);
            _allWhiteKeyLabels.Add(15, labelD3);
            _allWhiteKeyLabels.Add(16, labelE3);
            _allWhiteKeyLabels.Add(17, labelF3);
            _allWhiteKeyLabels.Add(18, labelG3);
            _allWhiteKeyLabels.Add(19, labelA3);
            _allWhiteKeyLabels.Add(20, labelB3);
            _allWhiteKeyLabels.Add(21, labelC4);
            _allWhiteKeyLabels.Add(22, labelD4);
            _allWhiteKeyLabels.Add(23, labelE4);
            _allWhiteKeyLabels.Add(24, labelF4);
            _allWhiteKeyLabels.Add(25, labelG4);
            _allWhiteKeyLabels.Add(26, labelA4);
            _allWhiteKeyLabels.Add(27, labelB4);
            _allWhiteKeyLabels.Add(28, labelC5);
            _allWhiteKeyLabels.Add(29, labelD5);
        }

        /// <summary>
        /// Adds the five C-position keys, C1 to C5, named C or, failing that, B# when the signature
        /// lists that spelling instead; a signature listing neither adds nothing. C is tested
        /// first, so a list holding both spellings adds only C keys.
        /// </summary>
        private void LoadCorBSharpKeys()
        {
            if (_keySig.Keys.Contains("C"))
            {
                // Post-increment adds under the current count and then raises it: starting from 0,
                // these five lines use keys 0 to 4 and leave the count at 5.
                _keys.Add(_numKeysInKeySignature++, new Key("C", "C1", C1_Bottom, C1_Top, C1_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("C", "C2", C2_Bottom, C2_Top, C2_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("C", "C3", C3_MiddleC_Bottom, C3_MiddleC_Top, C3_MiddleC_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("C", "C4", C4_Bottom, C4_Top, C4_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("C", "C5", C5_Bottom, C5_Top, C5_Reflection, PianoCanvas));
            }
            else if (_keySig.Keys.Contains("B#"))
            {
                // B# keys reuse the C shapes; only the KeyName differs, and that name is what
                // CheckKey and the label switch read.
                _keys.Add(_numKeysInKeySignature++, new Key("B#", "C1", C1_Bottom, C1_Top, C1_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("B#", "C2", C2_Bottom, C2_Top, C2_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("B#", "C3", C3_MiddleC_Bottom, C3_MiddleC_Top, C3_MiddleC_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("B#", "C4", C4_Bottom, C4_Top, C4_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("B#", "C5", C5_Bottom, C5_Top, C5_Reflection, PianoCanvas));
            }
        }

        /// <summary>
        /// Adds five D keys, D1 to D5, when D is listed.
        /// </summary>
        private void LoadDKeys()
        {
            if (_keySig.Keys.Contains("D"))
            {
                _keys.Add(_numKeysInKeySignature++, new Key("D", "D1", D1_Bottom, D1_Top, D1_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("D", "D2", D2_Bottom, D2_Top, D2_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("D", "D3", D3_Bottom, D3_Top, D3_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("D", "D4", D4_Bottom, D4_Top, D4_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("D", "D5", D5_Bottom, D5_Top, D5_Reflection, PianoCanvas));
            }
        }

        /// <summary>
        /// Adds four E-position keys, E1 to E4, named E or else Fb; E5 is not added.
        /// </summary>
        private void LoadEorFFlatKeys()
        {
            if (_keySig.Keys.Contains("E"))
            {
                _keys.Add(_numKeysInKeySignature++, new Key("E", "E1", E1_Bottom, E1_Top, E1_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("E", "E2", E2_Bottom, E2_Top, E2_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("E", "E3", E3_Bottom, E3_Top, E3_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("E", "E4", E4_Bottom, E4_Top, E4_Reflection, PianoCanvas));
            }
            else if (_keySig.Keys.Contains("Fb"))
            {
                _keys.Add(_numKeysInKeySignature++, new Key("Fb", "E1", E1_Bottom, E1_Top, E1_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("Fb", "E2", E2_Bottom, E2_Top, E2_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("Fb", "E3", E3_Bottom, E3_Top, E3_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("Fb", "E4", E4_Bottom, E4_Top, E4_Reflection, PianoCanvas));
            }
        }

        /// <summary>
        /// Adds four F-position keys, F1 to F4, named F or else E#.
        /// </summary>
        private void LoadForESharpKeys()
        {
            if (_keySig.Keys.Contains("F"))
            {
                _keys.Add(_numKeysInKeySignature++, new Key("F", "F1", F1_Bottom, F1_Top, F1_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("F", "F2", F2_Bottom, F2_Top, F2_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("F", "F3", F3_Bottom, F3_Top, F3_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("F", "F4", F4_Bottom, F4_Top, F4_Reflection, PianoCanvas));
            }
            else if (_keySig.Keys.Contains("E#"))
            {
                _keys.Add(_numKeysInKeySignature++, new Key("E#", "F1", F1_Bottom, F1_Top, F1_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("E#", "F2", F2_Bottom, F2_Top, F2_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("E#", "F3", F3_Bottom, F3_Top, F3_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("E#", "F4", F4_Bottom, F4_Top, F4_Reflection, PianoCanvas));
            }
        }

        /// <summary>
        /// Adds four G keys, G1 to G4, when G is listed.
        /// </summary>
        private void LoadGKeys()
        {
            if (_keySig.Keys.Contains("G"))
            {
                _keys.Add(_numKeysInKeySignature++, new Key("G", "G1", G1_Bottom, G1_Top, G1_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("G", "G2", G2_Bottom, G2_Top, G2_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("G", "G3", G3_Bottom, G3_Top, G3_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("G", "G4", G4_Bottom, G4_Top, G4_Reflection, PianoCanvas));
            }
        }

        /// <summary>
        /// Adds four A keys, A1 to A4, when A is listed.
        /// </summary>
        private void LoadAKeys()
        {
            if (_keySig.Keys.Contains("A"))
            {
                _keys.Add(_numKeysInKeySignature++, new Key("A", "A1", A1_Bottom, A1_Top, A1_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("A", "A2", A2_Bottom, A2_Top, A2_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("A", "A3", A3_Bottom, A3_Top, A3_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("A", "A4", A4_Bottom, A4_Top, A4_Reflection, PianoCanvas));
            }
        }

        /// <summary>
        /// Adds four B-position keys, B1 to B4, named B or else Cb.
        /// </summary>
        private void LoadBorCFlatKeys()
        {
            if (_keySig.Keys.Contains("B"))
            {
                _keys.Add(_numKeysInKeySignature++, new Key("B", "B1", B1_Bottom, B1_Top, B1_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("B", "B2", B2_Bottom, B2_Top, B2_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("B", "B3", B3_Bottom, B3_Top, B3_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("B", "B4", B4_Bottom, B4_Top, B4_Reflection, PianoCanvas));
            }
            else if (_keySig.Keys.Contains("Cb"))
            {
                _keys.Add(_numKeysInKeySignature++, new Key("Cb", "B1", B1_Bottom, B1_Top, B1_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("Cb", "B2", B2_Bottom, B2_Top, B2_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("Cb", "B3", B3_Bottom, B3_Top, B3_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("Cb", "B4", B4_Bottom, B4_Top, B4_Reflection, PianoCanvas));
            }
        }

        /// <summary>
        /// Adds five black keys, Bb0 to Bb4, named Bb or else A#. Here black keys pass null as the
        /// first shape, where _allBlackKeys passes the key's shape twice.
        /// </summary>
        private void LoadASharpOrBFlatKeys()
        {
            if (_keySig.Keys.Contains("Bb"))
            {
                _keys.Add(_numKeysInKeySignature++, new Key("Bb", "Bb0", null, Bb_0, Bb_0_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("Bb", "Bb1", null, Bb_1, Bb_1_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("Bb", "Bb2", null, Bb_2, Bb_2_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("Bb", "Bb3", null, Bb_3, Bb_3_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("Bb", "Bb4", null, Bb_4, Bb_4_Reflection, PianoCanvas));
            }
            else if (_keySig.Keys.Contains("A#"))
            {
                _keys.Add(_numKeysInKeySignature++, new Key("A#", "Bb0", null, Bb_0, Bb_0_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("A#", "Bb1", null, Bb_1, Bb_1_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("A#", "Bb2", null, Bb_2, Bb_2_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("A#", "Bb3", null, Bb_3, Bb_3_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("A#", "Bb4", null, Bb_4, Bb_4_Reflection, PianoCanvas));
            }
        }

        /// <summary>
        /// Adds five Db-position keys, Db1 to Db5, named Db or else C#.
        /// </summary>
        private void LoadCSharpOrDFlatKeys()
        {
            if (_keySig.Keys.Contains("Db"))
            {
                _keys.Add(_numKeysInKeySignature++, new Key("Db", "Db1", null, Db_1, Db_1_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("Db", "Db2", null, Db_2, Db_2_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("Db", "Db3", null, Db_3, Db_3_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("Db", "Db4", null, Db_4, Db_4_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("Db", "Db5", null, Db_5, Db_5_Reflection, PianoCanvas));
            }
            else if (_keySig.Keys.Contains("C#"))
            {
                _keys.Add(_numKeysInKeySignature++, new Key("C#", "Db1", null, Db_1, Db_1_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("C#", "Db2", null, Db_2, Db_2_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("C#", "Db3", null, Db_3, Db_3_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("C#", "Db4", null, Db_4, Db_4_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("C#", "Db5", null, Db_5, Db_5_Reflection, PianoCanvas));
            }
        }

        /// <summary>
        /// Adds five Eb-position keys, Eb1 to Eb5, named Eb or else D#.
        /// </summary>
        private void LoadDSharpOrEFlatKeys()
        {
            if (_keySig.Keys.Contains("Eb"))
            {
                _keys.Add(_numKeysInKeySignature++, new Key("Eb", "Eb1", null, Eb_1, Eb_1_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("Eb", "Eb2", null, Eb_2, Eb_2_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("Eb", "Eb3", null, Eb_3, Eb_3_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("Eb", "Eb4", null, Eb_4, Eb_4_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("Eb", "Eb5", null, Eb_5, Eb_5_Reflection, PianoCanvas));
            }
            else if (_keySig.Keys.Contains("D#"))
            {
                _keys.Add(_numKeysInKeySignature++, new Key("D#", "Eb1", null, Eb_1, Eb_1_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("D#", "Eb2", null, Eb_2, Eb_2_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("D#", "Eb3", null, Eb_3, Eb_3_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("D#", "Eb4", null, Eb_4, Eb_4_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("D#", "Eb5", null, Eb_5, Eb_5_Reflection, PianoCanvas));
            }
        }

        /// <summary>
        /// Adds four Gb-position keys, Gb1 to Gb4, named Gb or else F#.
        /// </summary>
        private void LoadFSharpOrGFlatKeys()
        {
            if (_keySig.Keys.Contains("Gb"))
            {
                _keys.Add(_numKeysInKeySignature++, new Key("Gb", "Gb1", null, Gb_1, Gb_1_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("Gb", "Gb2", null, Gb_2, Gb_2_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("Gb", "Gb3", null, Gb_3, Gb_3_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("Gb", "Gb4", null, Gb_4, Gb_4_Reflection, PianoCanvas));
            }
            else if (_keySig.Keys.Contains("F#"))
            {
                _keys.Add(_numKeysInKeySignature++, new Key("F#", "Gb1", null, Gb_1, Gb_1_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("F#", "Gb2", null, Gb_2, Gb_2_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("F#", "Gb3", null, Gb_3, Gb_3_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("F#", "Gb4", null, Gb_4, Gb_4_Reflection, PianoCanvas));
            }
        }

        /// <summary>
        /// Adds four Ab-position keys, Ab1 to Ab4, named Ab or else G#.
        /// </summary>
        private void LoadGSharpOrAFlatKeys()
        {
            if (_keySig.Keys.Contains("Ab"))
            {
                _keys.Add(_numKeysInKeySignature++, new Key("Ab", "Ab1", null, Ab_1, Ab_1_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("Ab", "Ab2", null, Ab_2, Ab_2_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("Ab", "Ab3", null, Ab_3, Ab_3_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("Ab", "Ab4", null, Ab_4, Ab_4_Reflection, PianoCanvas));
            }
            else if (_keySig.Keys.Contains("G#"))
            {
                _keys.Add(_numKeysInKeySignature++, new Key("G#", "Ab1", null, Ab_1, Ab_1_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("G#", "Ab2", null, Ab_2, Ab_2_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("G#", "Ab3", null, Ab_3, Ab_3_Reflection, PianoCanvas));
                _keys.Add(_numKeysInKeySignature++, new Key("G#", "Ab4", null, Ab_4, Ab_4_Reflection, PianoCanvas));
            }
        }

        /// <summary>
        /// Fills _keys from the named signature. Worked count: a signature listing C, D, E, F, G, A
        /// and B gets 5 + 5 + 4 + 4 + 4 + 4 + 4 = 30 keys, indexes 0 to 29, and each listed black
        /// pitch adds four or five more. The loaders run in this fixed order, so natural-named keys
        /// take the low indexes and black keys follow.
        /// </summary>
        private void LoadKeySignatureKeys(string keySignatureName)
        {
            // don't reload if key signature is already loaded
            if (_keySig != null && _keySig.SignatureName == keySignatureName)
            {
                // Skipping keeps _keys and its indexes unchanged, so the prompted key and
                // _lastIndex still refer to the same list.
                return;
            }

            if (_keySig == null && MusicTutorMainScreen == null)
            {
                // With no main screen there is no signature table to read from.
                return;
            }

            // The count is reset and the list cleared before loading, because the loaders add
            // under indexes starting from 0 and Dictionary.Add would throw on the old entries.
            _numKeysInKeySignature = 0;
            _keySig = MusicTutorMainScreen.KeySignatures[keySignatureName];
            _keys.Clear();

            LoadCorBSharpKeys();
            LoadDKeys();
            LoadEorFFlatKeys();
            LoadForESharpKeys();
            LoadGKeys();
            LoadAKeys();
            LoadBorCFlatKeys();
            LoadASharpOrBFlatKeys();
            LoadCSharpOrDFlatKeys();
            LoadDSharpOrEFlatKeys();
            LoadFSharpOrGFlatKeys();
            LoadGSharpOrAFlatKeys();
        }

        /// <summary>
        /// Puts back the default text on every label that can be renamed: Bb, Db, Eb, Gb and Ab on
        /// both labels of each black key, and C, E, F and B on the white labels. D, G and A white
        /// labels are not touched, since nothing here renames them. HighlightAllKeysInKeySignature
        /// matches white labels by text, so this has to run before it.
        /// </summary>
        private void ResetAllKeyLabels()
        {
            for (var i = 0; i < _allBlackKeyLabels.Count; i += 10)
            {
                _allBlackKeyLabels[i].Content = "Bb";
                _allBlackKeyLabels[i + 1].Content = "Bb";
            }

            // Step 7 walks one white octave at a time: C labels at 0, 7, 14, 21 and 28.
            for (var i = 0; i < _allWhiteKeyLabels.Count; i += 7)
            {
                _allWhiteKeyLabels[i].Content = "C";
            }

            for (var i = 2; i < _allBlackKeyLabels.Count; i += 10)
            {
                _allBlackKeyLabels[i].Content = "Db";
                _allBlackKeyLabels[i + 1].Content = "Db";
            }

            for (var i = 4; i < _allBlackKeyLabels.Count; i += 10)
            {
                _allBlackKeyLabels[i].Content = "Eb";
                _allBlackKeyLabels[i + 1].Content = "Eb";
            }

            // E labels at 2, 9, 16 and 23; 30 is past the last label, 29.
            for (var i = 2; i < _allWhiteKeyLabels.Count; i += 7)
            {
                _allWhiteKeyLabels[i].Content = "E";
            }

            for (var i = 3; i < _allWhiteKeyLabels.Count; i += 7)
            {
                _allWhiteKeyLabels[i].Content = "F";
            }

            // B labels at 6, 13, 20 and 27.
            for (var i = 6; i < _allWhiteKeyLabels.Count; i += 7)
            {
                _allWhiteKeyLabels[i].Content = "B";
            }

            for (var i = 6; i < _allBlackKeyLabels.Count; i += 10)
            {
                _allBlackKeyLabels[i].Content = "Gb";
                _allBlackKeyLabels[i + 1].Content = "Gb";
            }

            for (var i = 8; i < _allBlackKeyLabels.Count; i += 10)
            {
                _allBlackKeyLabels[i].Content = "Ab";
                _allBlackKeyLabels[i + 1].Content = "Ab";
            }
        }

        /// <summary>
        /// First tutorial page: shows the repeating pattern by lighting the white keys octave by
        /// octave in two alternating colors. Next is shown and Previous hidden, since there is no
        /// page before this one.
        /// </summary>
        private void ShowHelpPage1()
        {
            MusicTutorMainScreen.ShowNextHelpButton(true);
            MusicTutorMainScreen.ShowPreviousHelpButton(false);
            UnhighlightAllKeys();

            var storyboard = (Storyboard)FindResource("StoryboardHideAllWhiteKeyLabels");
            if (storyboard != null)
            {
                BeginStoryboard(storyboard);
            }

            MusicTutorMainScreen.MakeNoteySpeak("A piano keyboard is made up of a repeating pattern of keys");

            // shade each octave of white keys in alternating colors
            for (var i = -2; i < 0; i++)
            {
                // Keys -2 and -1 are A0 and B0, below the first C, lit in the same color as the
                // octave from 7 to 13.
                _allWhiteKeys[i].Highlight(Colors.DarkBlue, false);
            }

            for (var i = 0; i < 7; i++)
            {
                // Indexes 0 to 6 are C1 to B1; each loop after this covers the next seven-key
                // octave, and the last stops at 31, F5, the top key.
                _allWhiteKeys[i].Highlight(Colors.LightSteelBlue, false);
            }

            for (var i = 7; i < 14; i++)
            {
                _allWhiteKeys[i].Highlight(Colors.DarkBlue, false);
            }

            for (var i = 14; i < 21; i++)
            {
                _allWhiteKeys[i].Highlight(Colors.LightSteelBlue, false);
            }

            for (var i = 21; i < 28; i++)
            {
                _allWhiteKeys[i].Highlight(Colors.DarkBlue, false);
            }

            for (var i = 28; i < 32; i++)
            {
                _allWhiteKeys[i].Highlight(Colors.LightSteelBlue, false);
            }
        }

        /// <summary>
        /// Lights every C and shows the C labels. Previous is shown again, since page 1 hid it.
        /// </summary>
        private void ShowHelpPage2()
        {
            MusicTutorMainScreen.ShowPreviousHelpButton(true);
            UnhighlightAllKeys();

            // _allWhiteKeys has 34 entries, so i takes 0, 7, 14, 21 and 28 and stops; the negative
            // keys are not reached.
            for (var i = 0; i < _allWhiteKeys.Count; i += 7)
            {
                _allWhiteKeys[i].Highlight(Colors.DarkBlue, false);
            }

            var storyboard = (Storyboard)FindResource("StoryboardShowCKeyLabels");
            if (storyboard != null)
            {
                BeginStoryboard(storyboard);
            }

            MusicTutorMainScreen.MakeNoteySpeak("The key to the left of the set of two black keys is 'C'");
        }

        /// <summary>
        /// Clears the page 2 highlights and lights key 14 alone, C3, built from the middle-C
        /// shapes.
        /// </summary>
        private void ShowHelpPage3()
        {
            UnhighlightAllKeys();
            _allWhiteKeys[14].Highlight(Colors.DarkBlue, false);

            var storyboard = (Storyboard)FindResource("StoryboardShowCKeyLabelsFast");
            if (storyboard != null)
            {
                BeginStoryboard(storyboard);
            }

            MusicTutorMainScreen.MakeNoteySpeak("This one is called 'Middle C' because it's the 'C' key in the middle");
        }

        /// <summary>
        /// Clears the page 3 highlight and plays the storyboard for the middle labels.
        /// </summary>
        private void ShowHelpPage4()
        {
            UnhighlightAllKeys();

            var storyboard = (Storyboard)FindResource("StoryboardShowMiddleKeyLabels");
            if (storyboard != null)
            {
                BeginStoryboard(storyboard);
            }

            MusicTutorMainScreen.MakeNoteySpeak("The rest of the white keys are: D, E, F, G, A, B");
        }

        /// <summary>
        /// Clears highlights and plays the storyboard that shows every white label.
        /// </summary>
        private void ShowHelpPage5()
        {
            UnhighlightAllKeys();

            var storyboard = (Storyboard)FindResource("StoryboardShowAllWhiteKeyLabels");
            if (storyboard != null)
            {
                BeginStoryboard(storyboard);
            }

            MusicTutorMainScreen.MakeNoteySpeak("This pattern repeats...");
        }

        /// <summary>
        /// Tells the user whether the chosen signature uses black keys. Next is shown again here
        /// because page 7 hides it for the C signature and the user may come back from there. With
        /// C selected it returns early, before hiding the sharp and flat symbols.
        /// </summary>
        private void ShowHelpPage6()
        {
            MusicTutorMainScreen.ShowNextHelpButton(true);

            if (MusicTutorMainScreen.SelectedKeySignature == "C")
            {
                MusicTutorMainScreen.MakeNoteySpeak("You have the 'C' Key Signature selected, which doesn't use the black keys");
                return;
            }

            imageFlatSymbol.Visibility = Visibility.Hidden;
            imageSharpSymbol.Visibility = Visibility.Hidden;
            MusicTutorMainScreen.MakeNoteySpeak("You have the '" + MusicTutorMainScreen.SelectedKeySignature +
                              "' key signature selected, which also uses the black keys");
        }

        /// <summary>
        /// For the C signature it hides Next, so the tutorial goes no further; otherwise it shows
        /// the sharp and flat symbols, which pages 6 and 8 hide again on either side.
        /// </summary>
        private void ShowHelpPage7()
        {
            if (MusicTutorMainScreen.SelectedKeySignature == "C")
            {
                MusicTutorMainScreen.ShowNextHelpButton(false);
                MusicTutorMainScreen.MakeNoteySpeak("Select another key signature & click on me again when you're ready to learn more");
                return;
            }

            imageFlatSymbol.Visibility = Visibility.Visible;
            imageSharpSymbol.Visibility = Visibility.Visible;
            MusicTutorMainScreen.MakeNoteySpeak("The black keys are for playing 'Sharps' (#) and 'Flats' (b)");
        }

        /// <summary>
        /// Hides the symbols and undoes page 9: the Db keys are unlit and their labels hidden, so
        /// stepping back from page 9 lands on the same state as stepping forward from 7.
        /// </summary>
        private void ShowHelpPage8()
        {
            imageFlatSymbol.Visibility = Visibility.Hidden;
            imageSharpSymbol.Visibility = Visibility.Hidden;

            // Starting at 1 and stepping by 5 visits only Db keys; with 23 black keys that is 1,
            // 6, 11, 16 and 21.
            for (var i = 1; i < _allBlackKeys.Count; i += 5)
            {
                _allBlackKeys[i].Unhighlight();
            }

            var storyboard = (Storyboard)FindResource("StoryboardHideAllDbKeyLabels");
            if (storyboard != null)
            {
                BeginStoryboard(storyboard);
            }

            MusicTutorMainScreen.MakeNoteySpeak("If a note is 'Flat' you play the key to the left of the normally played key");
        }

        /// <summary>
        /// Lights the five Db keys and shows their labels, which still read Db at this point.
        /// </summary>
        private void ShowHelpPage9()
        {
            for (var i = 1; i < _allBlackKeys.Count; i += 5)
            {
                _allBlackKeys[i].Highlight(Colors.DarkBlue, false);
            }

            var storyboard = (Storyboard)FindResource("StoryboardShowAllDbKeyLabels");
            if (storyboard != null)
            {
                BeginStoryboard(storyboard);
            }

            MusicTutorMainScreen.MakeNoteySpeak("These are 'D Flat' keys, because they are the keys to the left of the 'D' keys");
        }

        /// <summary>
        /// Writes Db back onto the Db labels, undoing the C# text page 11 puts there, before
        /// unlighting the keys and hiding the labels.
        /// </summary>
        private void ShowHelpPage10()
        {
            for (var i = 2; i < _allBlackKeyLabels.Count; i += 10)
            {
                _allBlackKeyLabels[i].Content = "Db";
                _allBlackKeyLabels[i + 1].Content = "Db";
            }

            for (var i = 1; i < _allBlackKeys.Count; i += 5)
            {
                _allBlackKeys[i].Unhighlight();
            }

            var storyboard = (Storyboard)FindResource("StoryboardHideAllDbKeyLabels");
            if (storyboard != null)
            {
                BeginStoryboard(storyboard);
            }

            MusicTutorMainScreen.MakeNoteySpeak("If a note is 'Sharp' you play the key to the right of the normally played key");
        }

        /// <summary>
        /// Shows the same five keys as page 9, but labelled C#. Next is shown again because page 12
        /// hides it. ResetAllKeyLabels runs first, so only the Db positions carry sharp text when
        /// the labels appear.
        /// </summary>
        private void ShowHelpPage11()
        {
            MusicTutorMainScreen.ShowNextHelpButton(true);
            UnhighlightAllKeys();
            ResetAllKeyLabels();

            for (var i = 2; i < _allBlackKeyLabels.Count; i += 10)
            {
                _allBlackKeyLabels[i].Content = "C#";
                _allBlackKeyLabels[i + 1].Content = "C#";
            }

            for (var i = 1; i < _allBlackKeys.Count; i += 5)
            {
                _allBlackKeys[i].Highlight(Colors.DarkBlue, false);
            }

            var storyboard = (Storyboard)FindResource("StoryboardShowAllDbKeyLabels");
            if (storyboard != null)
            {
                BeginStoryboard(storyboard);
            }

            MusicTutorMainScreen.MakeNoteySpeak("These are 'C Sharp' keys, because they are the keys to the right of the 'C' keys");
        }

        /// <summary>
        /// Last page: hides Next, restores the Db text, unlights the Db keys, hides all labels,
        /// names the signature's sharps or flats and finally lights the signature's keys with their
        /// labels.
        /// </summary>
        private void ShowHelpPage12()
        {
            MusicTutorMainScreen.ShowNextHelpButton(false);

            for (var i = 2; i < _allBlackKeyLabels.Count; i += 10)
            {
                _allBlackKeyLabels[i].Content = "Db";
                _allBlackKeyLabels[i + 1].Content = "Db";
            }

            for (var i = 1; i < _allBlackKeys.Count; i += 5)
            {
                _allBlackKeys[i].Unhighlight();
            }

            var storyboard = (Storyboard)FindResource("StoryboardHideAllWhiteKeyLabels");
            if (storyboard != null)
            {
                BeginStoryboard(storyboard);
            }

            storyboard = (Storyboard)FindResource("StoryboardHideAllBlackKeyLabels");
            if (storyboard != null)
            {
                BeginStoryboard(storyboard);
            }

            if (_keySig.ContainsSharps)
            {
                // Example: SharpOrFlatKeys holding F# and C# builds "F#, C#, ", and removing the
                // last two characters leaves "F#, C#".
                var str = _keySig.SharpOrFlatKeys.Aggregate("", (current, sharpKey) => current + (sharpKey + ", "));
                    // assemble the list of the sharp keys
                str = str.Substring(0, str.Length - 2); // remove the last comma and space
                MusicTutorMainScreen.MakeNoteySpeak("The '" + MusicTutorMainScreen.SelectedKeySignature +
                                  "' key signature contains these sharp keys: " + str);
            }
            else
            {
                // An empty flat list gives an empty string, and the check below then skips both
                // the trim and the speech.
                var str = _keySig.SharpOrFlatKeys.Aggregate("", (current, flatKey) => current + (flatKey + ", "));

                    // assemble the list of the flat keys
                if (!string.IsNullOrEmpty(str))
                {
                    str = str.Substring(0, str.Length - 2); // remove the last comma and space
                    MusicTutorMainScreen.MakeNoteySpeak("The '" + MusicTutorMainScreen.SelectedKeySignature +
                                      "' key signature contains these flat keys: " + str);
                }
            }

            // Runs after the labels were reset on page 11 and set back to Db above, so the
            // text-based white relabeling finds the default names.
            HighlightAllKeysInKeySignature();
        }

        /// <summary>
        /// Called after a right answer; does nothing if no key was prompted.
        /// </summary>
        private void TurnKeyOff()
        {
            if (_currentHighlightedKey != null)
            {
                _currentHighlightedKey.TurnKeyOff();
            }
        }

        /// <summary>
        /// Called after a wrong answer; lights the prompted key red with true as the second
        /// Highlight argument, where the prompt passes false.
        /// </summary>
        private void TurnKeyRed()
        {
            if (_currentHighlightedKey != null)
            {
                _currentHighlightedKey.Highlight(Colors.Red, true);
            }
        }

        /// <summary>
        /// Unlights every key in all three dictionaries and hides both label groups. _keys holds
        /// its own Key objects over the shapes the full-keyboard sets use, so they are unlit as
        /// well; null entries are skipped.
        /// </summary>
        private void UnhighlightAllKeys()
        {
            foreach (var key in _allBlackKeys.Values)
            {
                if (key != null)
                {
                    key.Unhighlight();
                }
            }

            foreach (var key in _allWhiteKeys.Values)
            {
                if (key != null)
                {
                    key.Unhighlight();
                }
            }

            foreach (var key in _keys.Values)
            {
                if (key != null)
                {
                    key.Unhighlight();
                }
            }

            var storyboard = (Storyboard)FindResource("StoryboardHideAllWhiteKeyLabels");
            if (storyboard != null)
            {
                BeginStoryboard(storyboard);
            }

            storyboard = (Storyboard)FindResource("StoryboardHideAllBlackKeyLabels");
            if (storyboard != null)
            {
                BeginStoryboard(storyboard);
            }
        }

        /// <summary>
        /// Unlights the prompted key and marks the prompt finished with index -1;
        /// _currentHighlightedKey still points at the key afterwards.
        /// </summary>
        private void UnhighlightKey()
        {
            if (_currentHighlightedKey != null)
            {
                _currentHighlightedKey.Unhighlight();
            }

            _currentHighlightedKeyIndex = -1;
        }

        /// <summary>
        /// Speaks a summary after a quiz. Example: 6 right and 4 wrong give "That was great!!!"
        /// with 6 out of 10, while 5 and 5 give "Good try!", since a tie is not more right than
        /// wrong. With no answers it gives the start prompt instead.
        /// </summary>
        private void UpdateNoteysMessage()
        {
            if (_numCorrect + _numIncorrect > 0)
            {
                if (_numCorrect > _numIncorrect)
                {
                    MusicTutorMainScreen.MakeNoteySpeak(string.Format(CultureInfo.CurrentCulture, "That was great!!!\r\nYou got {0} out of {1}!", _numCorrect, _numCorrect + _numIncorrect));
                }
                else
                {
                    MusicTutorMainScreen.MakeNoteySpeak(string.Format(CultureInfo.CurrentCulture, "Good try!\r\nYou got {0} out of {1}  Click on me for tutoring.", _numCorrect, _numCorrect + _numIncorrect));
                }
            }
            else
            {
                MusicTutorMainScreen.MakeNoteySpeak("Press the start button when you're ready to begin the quiz.");
            }
        }

        /// <summary>
        /// When the control becomes visible it hides the clef choices, gives the start prompt and
        /// plays the intro storyboard; becoming hidden does nothing.
        /// </summary>
        private void UserControlIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                if (MusicTutorMainScreen != null)
                {
                    MusicTutorMainScreen.HideOrShowClefChoices(Visibility.Hidden);
                    MusicTutorMainScreen.MakeNoteySpeak("Press the start button when you're ready to begin the quiz.");
                }

                var storyboard = (Storyboard)FindResource("StoryboardIntro");
                BeginStoryboard(storyboard);
            }
        }

        /// <summary>
        /// Handles a click on an answer label. The click is ignored before any prompt, without a
        /// main screen, or once the current prompt has already been answered.
        /// </summary>
        private void LabelKeySelectionMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_currentHighlightedKey == null || MusicTutorMainScreen == null || MusicTutorMainScreen.IsCheckingKeyOrNote)
            {
                return; // note wasn't highlighted, so a note guess doesn't count -OR- the note has already been guessed
            }

            // Set before scoring, so further clicks are ignored until DisplayKey clears the flag
            // for the next key.
            MusicTutorMainScreen.IsCheckingKeyOrNote = true;

            // The label's Content text is the answer, such as "C#".
            var strSelectedKey = ((Label)sender).Content.ToString();
            CheckKey(strSelectedKey);

            // The chart is given the incorrect count first, then the correct count.
            MusicTutorMainScreen.UpdateChart(_numIncorrect, _numCorrect);
        }

        /// <summary>
        /// Runs when the control loads: wires the main-screen events, loads the selected
        /// signature's keys and builds the full keyboard.
        /// </summary>
        private void UserControlLoaded(object sender, RoutedEventArgs e)
        {
            // attach "MainScreen_KeySignatureChanged" handler to the "KeySignatureChanged" event of the MusicTutorMainScreen
            if (MusicTutorMainScreen != null)
            {
                // These events are raised by the main screen, and every handler below checks the
                // recognition type before acting. Loaded can fire more than once, so each handler
                // is removed before it is added, and runs once per event.
                MusicTutorMainScreen.KeySignatureChanged -= MainScreen_KeySignatureChanged;
                MusicTutorMainScreen.KeySignatureChanged += MainScreen_KeySignatureChanged;
                MusicTutorMainScreen.NextHelpButtonClicked -= MainScreen_NextHelpButtonClicked;
                MusicTutorMainScreen.NextHelpButtonClicked += MainScreen_NextHelpButtonClicked;
                MusicTutorMainScreen.PreviousHelpButtonClicked -= MainScreen_PreviousHelpButtonClicked;
                MusicTutorMainScreen.PreviousHelpButtonClicked += MainScreen_PreviousHelpButtonClicked;
                MusicTutorMainScreen.PrinterButtonClicked -= MainScreen_PrinterButtonClicked;
                MusicTutorMainScreen.PrinterButtonClicked += MainScreen_PrinterButtonClicked;
                MusicTutorMainScreen.QuizStarted -= MainScreen_QuizStarted;
                MusicTutorMainScreen.QuizStarted += MainScreen_QuizStarted;
                MusicTutorMainScreen.QuizStopped -= MainScreen_QuizStopped;
                MusicTutorMainScreen.QuizStopped += MainScreen_QuizStopped;
                MusicTutorMainScreen.TutoringStarted -= MainScreen_TutoringStarted;
                MusicTutorMainScreen.TutoringStarted += MainScreen_TutoringStarted;
                MusicTutorMainScreen.TutoringStopped -= MainScreen_TutoringStopped;
                MusicTutorMainScreen.TutoringStopped += MainScreen_TutoringStopped;

                // A signature already loaded under the same name is kept as it is.
                LoadKeySignatureKeys(MusicTutorMainScreen.SelectedKeySignature);
            }

            // Runs even without a main screen; its clear-then-add lets a repeated Loaded rebuild
            // the dictionaries.
            LoadAllKeys();

            // attach: handler to this event, once however often Loaded fires
            Key.HighlightFinished -= KeyHighlightFinished;
            Key.HighlightFinished += KeyHighlightFinished;
        }

        /// <summary>
        /// Runs each time a Key reports a finished highlight. For this screen's running quiz it
        /// counts one key off, unlights it, repeats the instruction after a wrong answer, then
        /// shows the next key or asks the main screen to stop the quiz.
        /// </summary>
        private void KeyHighlightFinished(object sender, EventArgs e)
        {
            // HighlightFinished is a static event on Key, so every finished key highlight reaches
            // this handler. The recognition-type check stops other screens' highlights from
            // advancing this quiz, and the Quizzing check a red highlight that ends after a stop.
            if (MusicTutorMainScreen == null || MusicTutorMainScreen.SelectedRecognitionType != RecognitionType.KeyRecognition || !MusicTutorMainScreen.Quizzing)
            {
                return;
            }

            // The decrement happens before the check below, so with one key remaining the count
            // reaches 0 and the quiz stops instead of showing another key.
            DecrementKeysRemaining();
            // The index goes to -1, but _lastIndex keeps the finished key's index, so DisplayKey
            // avoids it.
            UnhighlightKey();

            if (_lastQuizResult == QuizResult.Incorrect)
            {
                MusicTutorMainScreen.MakeNoteySpeak("Select the name of the highlighted key.");
            }

            // For any quiz type but Numbered the count stays at 30000, so a new key follows every
            // finished highlight until the quiz is stopped.
            if (MusicTutorMainScreen.NotesOrKeysRemaining > 0)
            {
                DisplayKey();
            }
            else
            {
                MusicTutorMainScreen.StopQuiz();
            }
        }

        /// <summary>
        /// Reloads _keys for a newly selected signature and redraws what depends on it: the
        /// signature display if it is on, and the current prompt if this screen's quiz is running.
        /// </summary>
        private void MainScreen_KeySignatureChanged(object sender, EventArgs e)
        {
            if (MusicTutorMainScreen == null)
            {
                return;
            }

            if (_keysInSignatureDisplayed)
            {
                // Clears the old signature's highlights and labels before its keys are replaced.
                UnhighlightAllKeys();
            }

            // A highlighted black key's path is off the piano, and a Key built from it then would
            // not find its place, so the prompted key is unhighlighted before the reload. Its index
            // is kept, unlike in UnhighlightKey, as the branches below light it again or replace it.
            if (_currentHighlightedKey != null)
            {
                _currentHighlightedKey.Unhighlight();
            }

            // Labels go back to their default text before the reload, since
            // HighlightAllKeysInKeySignature below finds white labels by that text.
            ResetAllKeyLabels();
            // Choosing the name already loaded leaves _keys unchanged.
            LoadKeySignatureKeys(MusicTutorMainScreen.SelectedKeySignature);

            if (_keysInSignatureDisplayed)
            {
                HighlightAllKeysInKeySignature();
            }

            // Quizzing is shared by the three screens, so the prompt is redrawn only for this
            // screen's own quiz.
            if (MusicTutorMainScreen.SelectedRecognitionType != RecognitionType.KeyRecognition)
            {
                return;
            }

            // do the following to make Noteys show the next key from the new list of keys even if the key did not change
            if (MusicTutorMainScreen.Quizzing && _currentHighlightedKey != null && !_keySig.Keys.Contains(_currentHighlightedKey.KeyName))
            {
                // Example: moving from a signature listing F# to one without it leaves an F#
                // prompt with no matching name, so the old prompt is dropped and a new key is
                // drawn from the new _keys.
                UnhighlightKey();
                DisplayKey();
            }
            else if (MusicTutorMainScreen.Quizzing && _currentHighlightedKey != null)
            {
                // The name is still in the signature, so the same Key object, taken from the list
                // before the reload, is lit again at the same place.
                HighlightKey();
            }
        }

        /// <summary>
        /// Steps the tutorial forward. The page number is raised first, so leaving page 1 shows
        /// page 2; a value with no branch, such as 1 or anything above 12, changes the number but
        /// shows nothing.
        /// </summary>
        private void MainScreen_NextHelpButtonClicked(object sender, EventArgs e)
        {
            if (MusicTutorMainScreen == null || MusicTutorMainScreen.SelectedRecognitionType != RecognitionType.KeyRecognition)
            {
                return;
            }

            _currentHelpPage++;

            if (_currentHelpPage == 2)
            {
                ShowHelpPage2();
            }
            else if (_currentHelpPage == 3)
            {
                ShowHelpPage3();
            }
            else if (_currentHelpPage == 4)
            {
                ShowHelpPage4();
            }
            else if (_currentHelpPage == 5)
            {
                ShowHelpPage5();
            }
            else if (_currentHelpPage == 6)
            {
                ShowHelpPage6();
            }
            else if (_currentHelpPage == 7)
            {
                ShowHelpPage7();
            }
            else if (_currentHelpPage == 8)
            {
                ShowHelpPage8();
            }
            else if (_currentHelpPage == 9)
            {
                ShowHelpPage9();
            }
            else if (_currentHelpPage == 10)
            {
                ShowHelpPage10();
            }
            else if (_currentHelpPage == 11)
            {
                ShowHelpPage11();
            }
            else if (_currentHelpPage == 12)
            {
                ShowHelpPage12();
            }
        }

        /// <summary>
        /// Steps the tutorial back. The number is lowered first, so from page 2 it shows page 1;
        /// there is no branch for 12, as stepping back never shows the last page.
        /// </summary>
        private void MainScreen_PreviousHelpButtonClicked(object sender, EventArgs e)
        {
            if (MusicTutorMainScreen == null || MusicTutorMainScreen.SelectedRecognitionType != RecognitionType.KeyRecognition)
            {
                return;
            }

            _currentHelpPage--;

            if (_currentHelpPage == 1)
            {
                ShowHelpPage1();
            }
            else if (_currentHelpPage == 2)
            {
                ShowHelpPage2();
            }
            else if (_currentHelpPage == 3)
            {
                ShowHelpPage3();
            }
            else if (_currentHelpPage == 4)
            {
                ShowHelpPage4();
            }
            else if (_currentHelpPage == 5)
            {
                ShowHelpPage5();
            }
            else if (_currentHelpPage == 6)
            {
                ShowHelpPage6();
            }
            else if (_currentHelpPage == 7)
            {
                ShowHelpPage7();
            }
            else if (_currentHelpPage == 8)
            {
                ShowHelpPage8();
            }
            else if (_currentHelpPage == 9)
            {
                ShowHelpPage9();
            }
            else if (_currentHelpPage == 10)
            {
                ShowHelpPage10();
            }
            else if (_currentHelpPage == 11)
            {
                ShowHelpPage11();
            }
        }

        /// <summary>
        /// Builds a one-section flow document with the quiz results and opens it in print preview:
        /// title, date and time, a pie chart, the signature name, the number of keys prompted and a
        /// two-row legend with counts and percentages. The wait cursor is set before the building
        /// and put back after the preview call.
        /// </summary>
        private void MainScreen_PrinterButtonClicked(object sender, EventArgs e)
        {
            if (MusicTutorMainScreen == null || MusicTutorMainScreen.SelectedRecognitionType != RecognitionType.KeyRecognition)
            {
                return;
            }

            Cursor = Cursors.Wait;

            Section section = new Section();

            Paragraph paragraph = new Paragraph();
            Run run = new Run("Key Recognition Quiz Results") { FontSize = 28, FontWeight = FontWeights.Bold };
            paragraph.Inlines.Add(run);
            section.Blocks.Add(paragraph);

            // Date and time use the current culture's short formats.
            section.Blocks.Add(new Paragraph(new Run(DateTime.Now.ToShortDateString() + "  " + DateTime.Now.ToShortTimeString())));
            section.Blocks.Add(new Paragraph(new LineBreak()));

            Paragraph graphParagraph = new Paragraph();

            // PlottedProperty names Results, the property filled on each PieChartData item below.
            PieChart.PiePlotter pie = new PieChart.PiePlotter
                                          {
                                              HoleSize = 0.3,
                                              Width = 350,
                                              Height = 350,
                                              PlottedProperty = "Results"
                                          };

            PieChart.MyMusicTutor.IndexedColorSelector selector = new PieChart.MyMusicTutor.IndexedColorSelector();

            // Blue, then slate gray; the legend squares below take Brushes[0] and Brushes[1] from
            // this same selector, so their colors match the chart.
            selector.SetBrushes(new Collection<Brush>
                                    {
                                        Brushes.Blue,
                                        Brushes.SlateGray
                                    });

            List<PieChart.PieChartData> pieData = new List<PieChart.PieChartData>();

            // With no answers the division would be 0 by 0, which gives NaN for doubles, so fixed
            // "0 %" text is used instead.
            if (_numCorrect + _numIncorrect == 0)
            {
                pieData.Add(new PieChart.PieChartData { Text = "Correct", Results = _numCorrect, Percentage = "0 %" });
                pieData.Add(new PieChart.PieChartData { Text = "Incorrect", Results = _numIncorrect, Percentage = "0 %" });
            }
            else
            {
                // Example: 7 right and 3 wrong give 0.7 and 0.3, which the P0 format shows as 70
                // and 30 percent, rounded to whole numbers and laid out by the current culture.
                pieData.Add(new PieChart.PieChartData { Text = "Correct", Results = _numCorrect, Percentage = (_numCorrect / (double)(_numCorrect + _numIncorrect)).ToString("P0", CultureInfo.CurrentCulture) });
                pieData.Add(new PieChart.PieChartData { Text = "Incorrect", Results = _numIncorrect, Percentage = (_numIncorrect / (double)(_numCorrect + _numIncorrect)).ToString("P0", CultureInfo.CurrentCulture) });
            }

            pie.ColorSelector = selector;
            pie.DataContext = pieData;

            graphParagraph.Inlines.Add(pie);

            section.Blocks.Add(graphParagraph);

            Paragraph resultsParagraph = new Paragraph();

            resultsParagraph.Inlines.Add(new LineBreak());
            resultsParagraph.Inlines.Add(new LineBreak());
            // Reads _keySig, so a signature has to have been loaded.
            run = new Run("Key Signature: " + _keySig.SignatureName)
                      {
                          FontSize = 20
                      };
            resultsParagraph.Inlines.Add(run);

            resultsParagraph.Inlines.Add(new LineBreak());
            // The singular text is used only for exactly one prompt; 0 answers give "0 keys
            // prompted:".
            run = _numCorrect + _numIncorrect != 1 ? new Run((_numCorrect + _numIncorrect) + " keys prompted:") { FontSize = 20 } : new Run("1 key prompted:") { FontSize = 20 };

            resultsParagraph.Inlines.Add(run);
            resultsParagraph.Inlines.Add(new LineBreak());
            resultsParagraph.Inlines.Add(new LineBreak());

            Rectangle rectangle = new Rectangle
                                      {
                                          Width = 20,
                                          Height = 20,
                                          Fill = selector.Brushes[0]
                                      };

            resultsParagraph.Inlines.Add(rectangle);

            // {0,3} right-aligns the count in three characters, so 7 becomes two spaces and a 7,
            // lining the two legend rows up.
            run = new Run("    Correct:    " + string.Format(CultureInfo.CurrentCulture, "{0,3}", _numCorrect))
                      {
                          FontSize = 20
                      };
            resultsParagraph.Inlines.Add(run);

            double correctPercentage;
            double incorrectPercentage;

            // Same zero guard as the chart data, here for the legend's percentages.
            if (_numCorrect + _numIncorrect == 0)
            {
                correctPercentage = 0;
                incorrectPercentage = 0;
            }
            else
            {
                correctPercentage = _numCorrect / (double)(_numCorrect + _numIncorrect);
                incorrectPercentage = _numIncorrect / (double)(_numCorrect + _numIncorrect);
            }

            run = new Run("   " + correctPercentage.ToString("P0", CultureInfo.CurrentCulture))
                      {
                          FontWeight = FontWeights.Bold,
                          FontSize = 24
                      };
            resultsParagraph.Inlines.Add(run);
            resultsParagraph.Inlines.Add(new LineBreak());

            rectangle = new Rectangle
            {
                Width = 20,
                Height = 20,
                Fill = selector.Brushes[1]
            };

            resultsParagraph.Inlines.Add(rectangle);

            run = new Run("    Incorrect: " + string.Format(CultureInfo.CurrentCulture, "{0,3}", _numIncorrect))
                      {
                          FontSize = 20
                      };
            resultsParagraph.Inlines.Add(run);

            run = new Run(string.Format(CultureInfo.CurrentCulture, "   {0}", incorrectPercentage.ToString("P0", CultureInfo.CurrentCulture)))
                      {
                          FontWeight = FontWeights.Bold,
                          FontSize = 24
                      };

            resultsParagraph.Inlines.Add(run);
            section.Blocks.Add(resultsParagraph);

            // Segoe UI at 16 is the base style; the runs above that set their own size override
            // it, and 100 units of padding surround the content on every page.
            FlowDocument flowDocument = new FlowDocument(section) { FontFamily = new FontFamily("Segoe UI"), FontSize = 16, PagePadding = new Thickness(100) };

            // The preview is opened with the main screen passed as its owner argument.
            PrintHelper.PrintPreview(MusicTutorMainScreen, flowDocument);

            Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Starts a quiz on this screen: turns off the signature display, clears any old prompt,
        /// shows the answer and remaining-count labels, sets the count, zeroes the scores and shows
        /// the first key.
        /// </summary>
        private void MainScreen_QuizStarted(object sender, EventArgs e)
        {
            if (MusicTutorMainScreen == null || MusicTutorMainScreen.SelectedRecognitionType != RecognitionType.KeyRecognition)
            {
                return;
            }

            // This toggle call comes before Quizzing is set here, because the toggle handler does
            // nothing while Quizzing is true.
            if (_keysInSignatureDisplayed)
            {
                LabelDisplayKeysInSignatureMouseLeftButtonUp(this, null);
            }

            UnhighlightKey();
            MusicTutorMainScreen.Quizzing = true;
            DisplayKeySelectionLabels();

            // Numbered quizzes count down from the chosen length; the other type gets 30000, which
            // DecrementKeysRemaining does not reduce.
            MusicTutorMainScreen.NotesOrKeysRemaining = MusicTutorMainScreen.SelectedQuizType == QuizType.Numbered ?
                                                            MusicTutorMainScreen.SelectedQuizLength : 30000;
            MusicTutorMainScreen.labelNumRemaining.Visibility = Visibility.Visible;
            MusicTutorMainScreen.labelNumRemaining2.Visibility = Visibility.Visible;

            // Scores are zeroed before the first key appears, so the first answer counts from 0.
            _numCorrect = 0;
            _numIncorrect = 0;
            DisplayKey();
        }

        private void MainScreen_QuizStopped(object sender, EventArgs e)
        {
            // A switch of screens stops this quiz with the new screen already selected, so the
            // answer labels are hidden and the prompted key let go before the recognition-type
            // check, whatever screen is active. A key from an earlier quiz (index -1) is left
            // alone, as the signature display may have lit it.
            HideKeySelectionLabels();
            // The index check is inside; the labels are hidden first so they disappear even when
            // another screen's quiz is the one stopping.
            if (_currentHighlightedKeyIndex != -1)
            {
                UnhighlightKey();
            }

            if (MusicTutorMainScreen == null || MusicTutorMainScreen.SelectedRecognitionType != RecognitionType.KeyRecognition)
            {
                return;
            }

            // With Quizzing false, KeyHighlightFinished ignores any highlight that ends later.
            MusicTutorMainScreen.Quizzing = false;
            UpdateNoteysMessage();
            HideKeysRemainingLabels();
            MusicTutorMainScreen.HideOrShowClefChoices(Visibility.Hidden);
            // The chart receives the final scores, correct count first.
            MusicTutorMainScreen.RefreshPieChart(_numCorrect, _numIncorrect);
        }

        /// <summary>
        /// Starts the tutorial at page 1 after turning the signature display off, so its flag and
        /// link text agree with the keyboard the pages clear.
        /// </summary>
        private void MainScreen_TutoringStarted(object sender, EventArgs e)
        {
            if (MusicTutorMainScreen == null || MusicTutorMainScreen.SelectedRecognitionType != RecognitionType.KeyRecognition)
            {
                return;
            }

            if (_keysInSignatureDisplayed)
            {
                LabelDisplayKeysInSignatureMouseLeftButtonUp(this, null);
            }

            _currentHelpPage = 1;
            ShowHelpPage1();
        }

        /// <summary>
        /// Leaves the tutorial: unlights every key, restores the label text and hides both label
        /// groups, then gives the start prompt.
        /// </summary>
        private void MainScreen_TutoringStopped(object sender, EventArgs e)
        {
            if (MusicTutorMainScreen == null || MusicTutorMainScreen.SelectedRecognitionType != RecognitionType.KeyRecognition)
            {
                return;
            }

            UnhighlightAllKeys();
            // Undoes the C# text and any signature relabeling, so a later display or page starts
            // from the default names.
            ResetAllKeyLabels();

            var storyboard = (Storyboard)FindResource("StoryboardHideAllWhiteKeyLabels");
            if (storyboard != null)
            {
                BeginStoryboard(storyboard);
            }

            storyboard = (Storyboard) FindResource("StoryboardHideAllBlackKeyLabels");
            if (storyboard != null)
            {
                BeginStoryboard(storyboard);
            }

            MusicTutorMainScreen.MakeNoteySpeak("Press the start button when you're ready to begin the quiz.");
        }      

        /// <summary>
        /// Hover color for the link, applied only while neither a quiz nor the tutorial runs, the
        /// same times when a click on it does anything.
        /// </summary>
        private void LabelDisplayKeysInSignatureMouseEnter(object sender, MouseEventArgs e)
        {
            if (MusicTutorMainScreen.Quizzing || MusicTutorMainScreen.Tutoring)
            {
                return;
            }

            labelDisplayKeysInSignature.Foreground = Brushes.LightBlue;
            lineUnderlineKeysLink.Stroke = Brushes.LightBlue;
        }

        /// <summary>
        /// Restores white on leave with no check, so a hover color does not stay after the pointer
        /// moves away.
        /// </summary>
        private void LabelDisplayKeysInSignatureMouseLeave(object sender, MouseEventArgs e)
        {
            labelDisplayKeysInSignature.Foreground = Brushes.White;
            lineUnderlineKeysLink.Stroke = Brushes.White;
        }

        /// <summary>
        /// Toggles the signature display. MainScreen_QuizStarted and MainScreen_TutoringStarted
        /// call it as an off switch with a null event argument, which this method never reads.
        /// Clicks during a quiz or the tutorial are ignored.
        /// </summary>
        private void LabelDisplayKeysInSignatureMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (MusicTutorMainScreen.Quizzing || MusicTutorMainScreen.Tutoring)
            {
                return;
            }

            if (_keysInSignatureDisplayed)
            {
                // Turning the display off clears all highlights and label text, so a later display
                // or help page starts from the defaults.
                UnhighlightAllKeys();
                ResetAllKeyLabels();
                labelDisplayKeysInSignature.Content = "Show Keys In Signature";
                _keysInSignatureDisplayed = false;
            }
            else
            {
                // Turning the display on lights the loaded signature's keys; the flag lets a later
                // signature change redraw them.
                HighlightAllKeysInKeySignature();
                labelDisplayKeysInSignature.Content = "Hide Keys In Signature";
                _keysInSignatureDisplayed = true;
            }
        }
    }
}
