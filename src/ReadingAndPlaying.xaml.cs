/*
 * Runs a note-reading quiz on a WPF staff and piano: template notes are copied into up to 28
 * columns, one copy at a time is highlighted, and the user must click the piano key that plays it
 * in the selected key signature. A quiz start resets the counts and calls DisplayNotes, which
 * clears the sheet, draws random notes and calls HighlightNote. Mouse moves hit-test the piano to
 * track the hovered key, and a left click runs CheckNote, which scores the answer and colours the
 * key and note. The static Note.HighlightFinished event then counts the note off and either
 * highlights the next note or stops the quiz. The state these steps share is _keySig, _notes,
 * _allKeys, _selectedNoteIndexes and the _currentHighlighted fields, so UserControlLoaded must run
 * before a quiz, because it fills _allKeys, _keySig and _notes. The class also drives a three-page
 * tutoring mode that moves the tutoring notes for sharp or flat keys, and a print handler that
 * builds a results document with a pie chart.
 */
using MPCWpfControlLibrary.PieChart;
using MPCWpfControlLibrary.PieChart.MyMusicTutor;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

using Path = System.Windows.Shapes.Path;

namespace MyMusicTutor
    {
    /// <summary>
    /// Interaction logic for ReadingAndPlaying.xaml
    /// </summary>
    public partial class ReadingAndPlaying : UserControl, IDisposable
        {
        #region Member Variables

        /// <summary>
        /// Holds every visual that MyHitTestResult reports for one mouse position;
        /// UserControl_MouseMove clears it before each hit test and then scans it for key names.
        /// </summary>
        private readonly ArrayList _hitResultsList = new ArrayList();

        /// <summary>
        /// Canvas Y positions of the three highest treble notes. ShowUpperOrLowerShortLines
        /// compares a note's YPosition with these values to decide which short lines above the
        /// staff to show in that note's column.
        /// </summary>
        private const int HighTrebleCPos = 39;
        private const int HighTrebleBPos = 49;
        private const int HighTrebleAPos = 59;
        /// <summary>
        /// Canvas Y positions of the three lowest bass notes, used by the templates below and by
        /// ShowUpperOrLowerShortLines to pick the short lines under the bass staff.
        /// </summary>
        private const int LowBassC = 285;
        private const int LowBassD = 275;
        private const int LowBassE = 265;

        /// <summary>
        /// Shared by the middle C template and the short-line check, so that only a note placed at
        /// exactly this height gets the middle C line.
        /// </summary>
        private const int MiddleCPos = 132;  // top of middle C

        /// <summary>
        /// One image array for each signature, built in the constructor; each array holds the
        /// treble sign images and then their bass copies, so G major's one sharp is two images.
        /// DisplayKeySignatureSymbols picks one array by signature name.
        /// </summary>
        private readonly Image[] _aMajorSymbols;
        private readonly Image[] _abMajorSymbols;
        /// <summary>
        /// Short lines keyed by column 0 to 27, matching the column index that SetNotePosition
        /// uses, so each column can show its own line.
        /// </summary>
        private readonly Dictionary<int, Path> _aTrebleLines = new Dictionary<int, Path>();
        /// <summary>
        /// Every sharp and flat sign image on both staves; DisplayKeySignatureSymbols hides all of
        /// them before it shows the chosen signature's set.
        /// </summary>
        private readonly Image[] _allSymbols;
        /// <summary>
        /// Piano keys by name, filled by LoadAllKeys. White key names have two characters and black
        /// key names four, which is what the two substring lookups in UserControl_MouseMove rely
        /// on.
        /// </summary>
        private readonly Dictionary<string, Key> _allKeys = new Dictionary<string, Key>();
        private readonly Image[] _bMajorSymbols;
        private readonly Image[] _bbMajorSymbols;
        /// <summary>
        /// Bass and treble short-line sets, each keyed by column 0 to 27 like _aTrebleLines.
        /// </summary>
        private readonly Dictionary<int, Path> _cBassLines = new Dictionary<int, Path>();
        private readonly Dictionary<int, Path> _cTrebleLines = new Dictionary<int, Path>();
        private readonly Image[] _cSharpMajorSymbols;
        private readonly Image[] _cbMajorSymbols;
        private readonly Image[] _dMajorSymbols;
        private readonly Image[] _dbMajorSymbols;
        private readonly Image[] _eMajorSymbols;
        private readonly Dictionary<int, Path> _eBassLines = new Dictionary<int, Path>();
        private readonly Image[] _ebMajorSymbols;
        private readonly Image[] _fMajorSymbols;
        private readonly Image[] _fSharpMajorSymbols;
        private readonly Image[] _gMajorSymbols;
        private readonly Image[] _gbMajorSymbols;
        /// <summary>
        /// Used only in random order: positions in _selectedNoteIndexes that have already been
        /// highlighted on the current sheet. When its count reaches the number of notes on the
        /// sheet, a new sheet is drawn.
        /// </summary>
        private readonly List<int> _highlightedNoteIndexes = new List<int>();
        /// <summary>
        /// The tutoring arrays are parallel, ordered C1 to C5 (29 entries), so index 14 to 20 is
        /// the C3 to B3 row that the help pages move. In _tutoringLines, index 13 is
        /// TutoringMiddleCLine.
        /// </summary>
        private readonly Label[] _tutoringLabels;
        private readonly Path[] _tutoringLines;
        private readonly UserControl[] _tutoringNotes;
        private readonly Dictionary<int, Path> _middleLines = new Dictionary<int, Path>();
        /// <summary>
        /// Template notes: control name, note name, piano key name, treble flag, an X of 0 that
        /// SetNotePosition replaces on each copy, and the canvas Y. These objects are never placed
        /// on the sheet; DisplayNote copies them.
        /// </summary>
        private readonly Note _noteABass = new Note("ucMusicNoteDown", "A", "A2", false, 0, 227);
        private readonly Note _noteABassLow = new Note("ucMusicNoteUp", "A", "A1", false, 0, 235);
        private readonly Note _noteATreble = new Note("ucMusicNoteUp", "A", "A3", true, 0, 67);
        private readonly Note _noteATrebleHigh = new Note("ucMusicNoteDown", "A", "A4", true, 0, HighTrebleAPos);
        private readonly Note _noteBBass = new Note("ucMusicNoteDown", "B", "B2", false, 0, 217);
        private readonly Note _noteBBassLow = new Note("ucMusicNoteUp", "B", "B1", false, 0, 225);
        private readonly Note _noteBTreble = new Note("ucMusicNoteUp", "B", "B3", true, 0, 57);
        private readonly Note _noteBTrebleHigh = new Note("ucMusicNoteDown", "B", "B4", true, 0, HighTrebleBPos);
        private readonly Note _noteCBass = new Note("ucMusicNoteUp", "C", "C2", false, 0, 215);
        private readonly Note _noteCBassLow = new Note("ucMusicNoteUp", "C", "C1", false, 0, LowBassC);
        private readonly Note _noteCTreble = new Note("ucMusicNoteDown", "C", "C4", true, 0, 109);
        private readonly Note _noteCTrebleHigh = new Note("ucMusicNoteDown", "C", "C5", true, 0, HighTrebleCPos);
        private readonly Note _noteDBass = new Note("ucMusicNoteUp", "D", "D2", false, 0, 205);
        private readonly Note _noteDBassLow = new Note("ucMusicNoteUp", "D", "D1", false, 0, LowBassD);
        private readonly Note _noteDTreble = new Note("ucMusicNoteUp", "D", "D3", true, 0, 108);
        private readonly Note _noteDTrebleHigh = new Note("ucMusicNoteDown", "D", "D4", true, 0, 99);
        private readonly Note _noteEBass = new Note("ucMusicNoteDown", "E", "E2", false, 0, 257);
        private readonly Note _noteEBassLow = new Note("ucMusicNoteUp", "E", "E1", false, 0, LowBassE);
        private readonly Note _noteETreble = new Note("ucMusicNoteUp", "E", "E3", true, 0, 97);
        private readonly Note _noteETrebleHigh = new Note("ucMusicNoteDown", "E", "E4", true, 0, 89);
        private readonly Note _noteFBass = new Note("ucMusicNoteDown", "F", "F2", false, 0, 247);
        private readonly Note _noteFBassLow = new Note("ucMusicNoteUp", "F", "F1", false, 0, 256);
        private readonly Note _noteFTreble = new Note("ucMusicNoteUp", "F", "F3", true, 0, 87);
        private readonly Note _noteFTrebleHigh = new Note("ucMusicNoteDown", "F", "F4", true, 0, 79);
        private readonly Note _noteGBass = new Note("ucMusicNoteDown", "G", "G2", false, 0, 237);
        private readonly Note _noteGBassLow = new Note("ucMusicNoteUp", "G", "G1", false, 0, 245);
        private readonly Note _noteGTreble = new Note("ucMusicNoteUp", "G", "G3", true, 0, 77);
        private readonly Note _noteGTrebleHigh = new Note("ucMusicNoteDown", "G", "G4", true, 0, 69);
        private readonly Note _noteMiddleC = new Note("ucMusicNoteUp", "C", "C3", true, 0, MiddleCPos);
        /// <summary>
        /// How many qualifying notes pass between natural signs. The constructor raises it from 10
        /// by a clock-based amount, so it ends up between 10 and 40.
        /// </summary>
        private readonly int _naturalInterval = 10;
        /// <summary>
        /// Natural sign images keyed by column 0 to 27, one set per staff, so a treble note and a
        /// bass note in the same column each have their own sign.
        /// </summary>
        private readonly Dictionary<int, Image> _naturalBassSymbols = new Dictionary<int, Image>();
        private readonly Dictionary<int, Image> _naturalSymbols = new Dictionary<int, Image>();
        /// <summary>
        /// Templates keyed 0 to 14 for treble and 15 to 28 for bass. Only the clefs that are
        /// switched on are present, and the RandomlySelect methods draw from exactly these key
        /// ranges.
        /// </summary>
        private readonly Dictionary<int, Note> _notes = new Dictionary<int, Note>();
        /// <summary>
        /// Canvas child indexes of the note copies on the current sheet, in the order they were
        /// drawn. HighlightNote turns them back into controls, so they stay valid only until
        /// ClearNotes removes the notes and clears this list.
        /// </summary>
        private readonly List<int> _selectedNoteIndexes = new List<int>();
        /// <summary>
        /// Help page 1 to 3; the Next and Previous handlers change it and pick the page.
        /// </summary>
        private int _currentHelpPage = 1;
        /// <summary>
        /// -1 means no note has been highlighted yet. In sequential order it is increased before
        /// use, so the first note is index 0; in random order it is a random position in
        /// _selectedNoteIndexes.
        /// </summary>
        private int _currentHighlightedNoteIndex = -1;
        /// <summary>
        /// The key turned green after a wrong answer, kept so that UnhighlightKey can clear it
        /// later.
        /// </summary>
        private Key _correctKey;
        private UserControl _currentHighlightNoteControl;
        private Key _currentHighlightedKey;
        private Note _currentHighlightedNote;
        /// <summary>
        /// While true, mouse moves leave the green and red keys as they are until
        /// NoteHighlightFinished calls UnhighlightKey.
        /// </summary>
        private bool _displayingCorrectKey;
        /// <summary>
        /// Set when help page 3 moves the tutoring notes. ResetNotesAndLabels undoes the moves only
        /// while it is set and then clears it, so the moves are undone once.
        /// </summary>
        private bool _isPositionChangeNeeded;
        private KeySignature _keySig;
        private bool _keysInSignatureDisplayed;
        /// <summary>
        /// Result of the last click, read by NoteHighlightFinished to choose the follow-up message.
        /// </summary>
        private QuizResult _lastQuizResult;
        /// <summary>
        /// Counts notes in the signature's sharp or flat set since the last natural sign.
        /// ClearNotes does not reset it, so the count carries over from one sheet to the next.
        /// </summary>
        private int _naturalIntervalCounter;
        /// <summary>
        /// Score counts; QuizStarted sets both to zero, and CheckNote, the printout and the
        /// messages read them.
        /// </summary>
        private int _numCorrect;
        private int _numIncorrect;
        #endregion

        #region Constructors

        /// <summary>
        /// Wires up the lookup arrays and dictionaries over the named XAML elements, and picks the
        /// natural-sign interval.
        /// </summary>
        public ReadingAndPlaying()
            {
            // Must come first, because the named elements used below are null until
            // InitializeComponent has created them.
            InitializeComponent();

            // used to add a degree of randomness for the generation of Natural key signs
            int iSec = DateTime.Now.Second;
            // Seconds above 30 are folded down: second 45 gives 10 + 15 = 25, second 12 gives 22,
            // and second 30 gives 40, so the interval stays between 10 and 40.
            if ( iSec > 30 )
                {
                _naturalInterval = _naturalInterval + ( iSec - 30 );
                }
            else
                {
                _naturalInterval = _naturalInterval + iSec;
                }

            // The order of this list does not matter; it is only used to hide every sign.
            _allSymbols = new[]
                              {
                                  FSharp, CSharp, GSharp, DSharp, ASharp, ESharp, BSharp, FSharp_Bass, CSharp_Bass,
                                  GSharp_Bass, DSharp_Bass, ASharp_Bass, ESharp_Bass, BSharp_Bass,
                                  Bb, Eb, Ab, Db, Gb, Cb, Fb, Bb_Bass, Eb_Bass, Ab_Bass, Db_Bass, Gb_Bass, Cb_Bass,
                                  Fb_Bass
                              };

            // Each sharp key adds one sign to the previous key's list, in order, with the bass
            // copies listed after the treble ones; the flat keys below build up the same way.
            _gMajorSymbols = new[] { FSharp, FSharp_Bass };
            _dMajorSymbols = new[] { FSharp, CSharp, FSharp_Bass, CSharp_Bass };
            _aMajorSymbols = new[] { FSharp, CSharp, GSharp, FSharp_Bass, CSharp_Bass, GSharp_Bass };
            _eMajorSymbols = new[] { FSharp, CSharp, GSharp, DSharp, FSharp_Bass, CSharp_Bass, GSharp_Bass, DSharp_Bass };
            _bMajorSymbols = new[] { FSharp, CSharp, GSharp, DSharp, ASharp, FSharp_Bass, CSharp_Bass, GSharp_Bass, DSharp_Bass, ASharp_Bass };
            _fSharpMajorSymbols = new[] { FSharp, CSharp, GSharp, DSharp, ASharp, ESharp, FSharp_Bass, CSharp_Bass, GSharp_Bass, DSharp_Bass, ASharp_Bass, ESharp_Bass };
            _cSharpMajorSymbols = new[] { FSharp, CSharp, GSharp, DSharp, ASharp, ESharp,BSharp, FSharp_Bass, CSharp_Bass, GSharp_Bass, DSharp_Bass, ASharp_Bass, ESharp_Bass, BSharp_Bass };
            _fMajorSymbols = new[] { Bb, Bb_Bass };
            _bbMajorSymbols = new[] { Bb, Eb, Bb_Bass, Eb_Bass };
            _ebMajorSymbols = new[] { Bb, Eb, Ab, Bb_Bass, Eb_Bass, Ab_Bass };
            _abMajorSymbols = new[] { Bb, Eb, Ab, Db, Bb_Bass, Eb_Bass, Ab_Bass, Db_Bass };
            _dbMajorSymbols = new[] { Bb, Eb, Ab, Db, Gb, Bb_Bass, Eb_Bass, Ab_Bass, Db_Bass, Gb_Bass };
            _gbMajorSymbols = new[] { Bb, Eb, Ab, Db, Gb, Cb, Bb_Bass, Eb_Bass, Ab_Bass, Db_Bass, Gb_Bass, Cb_Bass };
            _cbMajorSymbols = new[] { Bb, Eb, Ab, Db, Gb, Cb, Fb, Bb_Bass, Eb_Bass, Ab_Bass, Db_Bass, Gb_Bass, Cb_Bass, Fb_Bass};

            // Index i of the labels matches index i of _tutoringNotes, so code that moves or hides
            // a note can handle its label at the same index.
            _tutoringLabels = new[]
                              {
                                  labelC1,labelD1,labelE1,labelF1,labelG1,labelA1,labelB1,
                                  labelC2,labelD2,labelE2,labelF2,labelG2,labelA2,labelB2,
                                  labelC3,labelD3,labelE3,labelF3,labelG3,labelA3,labelB3,
                                  labelC4,labelD4,labelE4,labelF4,labelG4,labelA4,labelB4,
                                  labelC5
                              };
            // The order here fixes the indexes used elsewhere; the help pages move index 13 (the
            // middle C line) together with tutoring note 14 (C3).
            _tutoringLines = new[]
                             {
                                 TutoringBeginningBar,TutoringEndingBar,TutoringTrebleSymbol,TutoringBassSymbol,TutoringCTrebleLine,TutoringCTrebleLine2,TutoringBTrebleLine,TutoringATrebleLine,
                                 TutoringTrebleLine1,TutoringTrebleLine2,TutoringTrebleLine3,TutoringTrebleLine4,TutoringTrebleLine5,
                                 TutoringMiddleCLine,
                                 TutoringBassLine1,TutoringBassLine2,TutoringBassLine3,TutoringBassLine4,TutoringBassLine5,
                                 TutoringEBassLine,TutoringDBassLine,TutoringCBassLine,TutoringCBassLine2
                             };
            _tutoringNotes = new UserControl[]
                             {
                                 TutoringC1, TutoringD1,TutoringE1,TutoringF1,TutoringG1,TutoringA1,TutoringB1,
                                 TutoringC2, TutoringD2,TutoringE2,TutoringF2,TutoringG2,TutoringA2,TutoringB2,
                                 TutoringC3, TutoringD3,TutoringE3,TutoringF3,TutoringG3,TutoringA3,TutoringB3,
                                 TutoringC4, TutoringD4,TutoringE4,TutoringF4,TutoringG4,TutoringA4,TutoringB4,
                                 TutoringC5
                             };

            // Column index to control; 28 entries, matching the cap of 28 notes per staff in
            // DisplayNotes.
            _cTrebleLines.Add(0, CTrebleLine1);
            _cTrebleLines.Add(1, CTrebleLine2);
            _cTrebleLines.Add(2, CTrebleLine3);
            _cTrebleLines.Add(3, CTrebleLine4);
            _cTrebleLines.Add(4, CTrebleLine5);
            _cTrebleLines.Add(5, CTrebleLine6);
            _cTrebleLines.Add(6, CTrebleLine7);
            _cTrebleLines.Add(7, CTrebleLine8);
            _cTrebleLines.Add(8, CTrebleLine9);
            _cTrebleLines.Add(9, CTrebleLine10);
            _cTrebleLines.Add(10, CTrebleLine11);
            _cTrebleLines.Add(11, CTrebleLine12);
            _cTrebleLines.Add(12, CTrebleLine13);
            _cTrebleLines.Add(13, CTrebleLine14);
            _cTrebleLines.Add(14, CTrebleLine15);
            _cTrebleLines.Add(15, CTrebleLine16);
            _cTrebleLines.Add(16, CTrebleLine17);
            _cTrebleLines.Add(17, CTrebleLine18);
            _cTrebleLines.Add(18, CTrebleLine19);
            _cTrebleLines.Add(19, CTrebleLine20);
            _cTrebleLines.Add(20, CTrebleLine21);
            _cTrebleLines.Add(21, CTrebleLine22);
            _cTrebleLines.Add(22, CTrebleLine23);
            _cTrebleLines.Add(23, CTrebleLine24);
            _cTrebleLines.Add(24, CTrebleLine25);
            _cTrebleLines.Add(25, CTrebleLine26);
            _cTrebleLines.Add(26, CTrebleLine27);
            _cTrebleLines.Add(27, CTrebleLine28);

            // Short line keyed by column, as above.
            _aTrebleLines.Add(0, ATrebleLine1);
            _aTrebleLines.Add(1, ATrebleLine2);
            _aTrebleLines.Add(2, ATrebleLine3);
            _aTrebleLines.Add(3, ATrebleLine4);
            _aTrebleLines.Add(4, ATrebleLine5);
            _aTrebleLines.Add(5, ATrebleLine6);
            _aTrebleLines.Add(6, ATrebleLine7);
            _aTrebleLines.Add(7, ATrebleLine8);
            _aTrebleLines.Add(8, ATrebleLine9);
            _aTrebleLines.Add(9, ATrebleLine10);
            _aTrebleLines.Add(10, ATrebleLine11);
            _aTrebleLines.Add(11, ATrebleLine12);
            _aTrebleLines.Add(12, ATrebleLine13);
            _aTrebleLines.Add(13, ATrebleLine14);
            _aTrebleLines.Add(14, ATrebleLine15);
            _aTrebleLines.Add(15, ATrebleLine16);
            _aTrebleLines.Add(16, ATrebleLine17);
            _aTrebleLines.Add(17, ATrebleLine18);
            _aTrebleLines.Add(18, ATrebleLine19);
            _aTrebleLines.Add(19, ATrebleLine20);
            _aTrebleLines.Add(20, ATrebleLine21);
            _aTrebleLines.Add(21, ATrebleLine22);
            _aTrebleLines.Add(22, ATrebleLine23);
            _aTrebleLines.Add(23, ATrebleLine24);
            _aTrebleLines.Add(24, ATrebleLine25);
            _aTrebleLines.Add(25, ATrebleLine26);
            _aTrebleLines.Add(26, ATrebleLine27);
            _aTrebleLines.Add(27, ATrebleLine28);

            // Middle C short line for each column.
            _middleLines.Add(0, MiddleCLine1);
            _middleLines.Add(1, MiddleCLine2);
            _middleLines.Add(2, MiddleCLine3);
            _middleLines.Add(3, MiddleCLine4);
            _middleLines.Add(4, MiddleCLine5);
            _middleLines.Add(5, MiddleCLine6);
            _middleLines.Add(6, MiddleCLine7);
            _middleLines.Add(7, MiddleCLine8);
            _middleLines.Add(8, MiddleCLine9);
            _middleLines.Add(9, MiddleCLine10);
            _middleLines.Add(10, MiddleCLine11);
            _middleLines.Add(11, MiddleCLine12);
            _middleLines.Add(12, MiddleCLine13);
            _middleLines.Add(13, MiddleCLine14);
            _middleLines.Add(14, MiddleCLine15);
            _middleLines.Add(15, MiddleCLine16);
            _middleLines.Add(16, MiddleCLine17);
            _middleLines.Add(17, MiddleCLine18);
            _middleLines.Add(18, MiddleCLine19);
            _middleLines.Add(19, MiddleCLine20);
            _middleLines.Add(20, MiddleCLine21);
            _middleLines.Add(21, MiddleCLine22);
            _middleLines.Add(22, MiddleCLine23);
            _middleLines.Add(23, MiddleCLine24);
            _middleLines.Add(24, MiddleCLine25);
            _middleLines.Add(25, MiddleCLine26);
            _middleLines.Add(26, MiddleCLine27);
            _middleLines.Add(27, MiddleCLine28);

            // Treble natural signs by column; ClearNotes loops over this count and also indexes
            // _naturalBassSymbols, so both dictionaries need the same keys.
            _naturalSymbols.Add(0, NaturalSymbol1);
            _naturalSymbols.Add(1, NaturalSymbol2);
            _naturalSymbols.Add(2, NaturalSymbol3);
            _naturalSymbols.Add(3, NaturalSymbol4);
            _naturalSymbols.Add(4, NaturalSymbol5);
            _naturalSymbols.Add(5, NaturalSymbol6);
            _naturalSymbols.Add(6, NaturalSymbol7);
            _naturalSymbols.Add(7, NaturalSymbol8);
            _naturalSymbols.Add(8, NaturalSymbol9);
            _naturalSymbols.Add(9, NaturalSymbol10);
            _naturalSymbols.Add(10, NaturalSymbol11);
            _naturalSymbols.Add(11, NaturalSymbol12);
            _naturalSymbols.Add(12, NaturalSymbol13);
            _naturalSymbols.Add(13, NaturalSymbol14);
            _naturalSymbols.Add(14, NaturalSymbol15);
            _naturalSymbols.Add(15, NaturalSymbol16);
            _naturalSymbols.Add(16, NaturalSymbol17);
            _naturalSymbols.Add(17, NaturalSymbol18);
            _naturalSymbols.Add(18, NaturalSymbol19);
            _naturalSymbols.Add(19, NaturalSymbol20);
            _naturalSymbols.Add(20, NaturalSymbol21);
            _naturalSymbols.Add(21, NaturalSymbol22);
            _naturalSymbols.Add(22, NaturalSymbol23);
            _naturalSymbols.Add(23, NaturalSymbol24);
            _naturalSymbols.Add(24, NaturalSymbol25);
            _naturalSymbols.Add(25, NaturalSymbol26);
            _naturalSymbols.Add(26, NaturalSymbol27);
            _naturalSymbols.Add(27, NaturalSymbol28);

            // Bass natural signs by column, parallel to the treble set.
            _naturalBassSymbols.Add(0, NaturalSymbolBass1);
            _naturalBassSymbols.Add(1, NaturalSymbolBass2);
            _naturalBassSymbols.Add(2, NaturalSymbolBass3);
            _naturalBassSymbols.Add(3, NaturalSymbolBass4);
            _naturalBassSymbols.Add(4, NaturalSymbolBass5);
            _naturalBassSymbols.Add(5, NaturalSymbolBass6);
            _naturalBassSymbols.Add(6, NaturalSymbolBass7);
            _naturalBassSymbols.Add(7, NaturalSymbolBass8);
            _naturalBassSymbols.Add(8, NaturalSymbolBass9);
            _naturalBassSymbols.Add(9, NaturalSymbolBass10);
            _naturalBassSymbols.Add(10, NaturalSymbolBass11);
            _naturalBassSymbols.Add(11, NaturalSymbolBass12);
            _naturalBassSymbols.Add(12, NaturalSymbolBass13);
            _naturalBassSymbols.Add(13, NaturalSymbolBass14);
            _naturalBassSymbols.Add(14, NaturalSymbolBass15);
            _naturalBassSymbols.Add(15, NaturalSymbolBass16);
            _naturalBassSymbols.Add(16, NaturalSymbolBass17);
            _naturalBassSymbols.Add(17, NaturalSymbolBass18);
            _naturalBassSymbols.Add(18, NaturalSymbolBass19);
            _naturalBassSymbols.Add(19, NaturalSymbolBass20);
            _naturalBassSymbols.Add(20, NaturalSymbolBass21);
            _naturalBassSymbols.Add(21, NaturalSymbolBass22);
            _naturalBassSymbols.Add(22, NaturalSymbolBass23);
            _naturalBassSymbols.Add(23, NaturalSymbolBass24);
            _naturalBassSymbols.Add(24, NaturalSymbolBass25);
            _naturalBassSymbols.Add(25, NaturalSymbolBass26);
            _naturalBassSymbols.Add(26, NaturalSymbolBass27);
            _naturalBassSymbols.Add(27, NaturalSymbolBass28);

            // Bass short lines for each column, shown for the lowest bass E, D and C.
            _eBassLines.Add(0, EBassLine1);
            _eBassLines.Add(1, EBassLine2);
            _eBassLines.Add(2, EBassLine3);
            _eBassLines.Add(3, EBassLine4);
            _eBassLines.Add(4, EBassLine5);
            _eBassLines.Add(5, EBassLine6);
            _eBassLines.Add(6, EBassLine7);
            _eBassLines.Add(7, EBassLine8);
            _eBassLines.Add(8, EBassLine9);
            _eBassLines.Add(9, EBassLine10);
            _eBassLines.Add(10, EBassLine11);
            _eBassLines.Add(11, EBassLine12);
            _eBassLines.Add(12, EBassLine13);
            _eBassLines.Add(13, EBassLine14);
            _eBassLines.Add(14, EBassLine15);
            _eBassLines.Add(15, EBassLine16);
            _eBassLines.Add(16, EBassLine17);
            _eBassLines.Add(17, EBassLine18);
            _eBassLines.Add(18, EBassLine19);
            _eBassLines.Add(19, EBassLine20);
            _eBassLines.Add(20, EBassLine21);
            _eBassLines.Add(21, EBassLine22);
            _eBassLines.Add(22, EBassLine23);
            _eBassLines.Add(23, EBassLine24);
            _eBassLines.Add(24, EBassLine25);
            _eBassLines.Add(25, EBassLine26);
            _eBassLines.Add(26, EBassLine27);
            _eBassLines.Add(27, EBassLine28);

            // Lowest bass short line for each column, shown only for the lowest bass C.
            _cBassLines.Add(0, CBassLine1);
            _cBassLines.Add(1, CBassLine2);
            _cBassLines.Add(2, CBassLine3);
            _cBassLines.Add(3, CBassLine4);
            _cBassLines.Add(4, CBassLine5);
            _cBassLines.Add(5, CBassLine6);
            _cBassLines.Add(6, CBassLine7);
            _cBassLines.Add(7, CBassLine8);
            _cBassLines.Add(8, CBassLine9);
            _cBassLines.Add(9, CBassLine10);
            _cBassLines.Add(10, CBassLine11);
            _cBassLines.Add(11, CBassLine12);
            _cBassLines.Add(12, CBassLine13);
            _cBassLines.Add(13, CBassLine14);
            _cBassLines.Add(14, CBassLine15);
            _cBassLines.Add(15, CBassLine16);
            _cBassLines.Add(16, CBassLine17);
            _cBassLines.Add(17, CBassLine18);
            _cBassLines.Add(18, CBassLine19);
            _cBassLines.Add(19, CBassLine20);
            _cBassLines.Add(20, CBassLine21);
            _cBassLines.Add(21, CBassLine22);
            _cBassLines.Add(22, CBassLine23);
            _cBassLines.Add(23, CBassLine24);
            _cBassLines.Add(24, CBassLine25);
            _cBassLines.Add(25, CBassLine26);
            _cBassLines.Add(26, CBassLine27);
            _cBassLines.Add(27, CBassLine28);
            }

        #endregion

        #region Properties

        /// <summary>
        /// Set by the hosting screen; several handlers check for null, but the quiz path
        /// (DisplayNotes, CheckNote, mouse handlers) reads it without a check, so it must be set
        /// before a quiz runs.
        /// </summary>
        public MainScreen MusicTutorMainScreen { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Scores the click on _currentHighlightedKey against the key that _currentHighlightedNote
        /// needs in _keySig, updates the counts and plays the feedback. Nothing here moves on to
        /// the next note; in this class that happens in NoteHighlightFinished.
        /// </summary>
        private void CheckNote()
            {
            // The answer key name depends on the signature, and it is also the _allKeys key that
            // the wrong-answer branch uses to find the key to turn green.
            string sPianoKeyName = _currentHighlightedNote.GetCorrespondingPianoKeyNameWithSharpOrFlat(_keySig);
            string sNoteNameWithSymbol = _currentHighlightedNote.GetNoteNameWithSymbol(_keySig);
            // With no note name there is nothing to judge, so the method returns without scoring
            // or changing any colours.
            if (String.IsNullOrEmpty(sNoteNameWithSymbol))
                {
                return;
                }

            // click the correct key?
            if ( _currentHighlightedKey.PianoKeyName == sPianoKeyName )
                {
                _lastQuizResult = QuizResult.Correct;

                // Score first, then sound and speech from the main screen; the caller passes the
                // new counts to UpdateChart right after this method returns.
                _numCorrect++;
                MusicTutorMainScreen.PlayCorrectSound();
                MusicTutorMainScreen.MakeNoteySpeakCorrectPhrase();

                // A correct answer clears the hover highlight on the key and the blue highlight on
                // the note straight away.
                TurnKeyOff();
                TurnNoteOff();
                }
            else  // click the wrong key
                {
                // Read later by NoteHighlightFinished, which adds a reminder message when the
                // answer was incorrect.
                _lastQuizResult = QuizResult.Incorrect;
                 
                _numIncorrect++;
                MusicTutorMainScreen.PlayIncorrectSound();
                MusicTutorMainScreen.MakeNoteySpeakIncorrectPhrase(sNoteNameWithSymbol);
                
                // Shows the right key in green, then the clicked key and the note in red. The
                // _allKeys lookup throws if the expected name has no key, so LoadAllKeys must
                // cover every name a note can ask for.
                TurnKeyGreen(_allKeys[sPianoKeyName]);
                TurnKeyRed();
                TurnNoteRed();
                }
            }

        /// <summary>
        /// Takes the drawn notes off the sheet, hides every short line and natural sign, and resets
        /// the sheet's index state so the next HighlightNote starts from the first note.
        /// </summary>
        private void ClearNotes()
            {
            // Walks backward because removing a child shifts the later children down; a forward
            // loop would skip the element that follows each removal.
            for (int index = (canvasMusicSheet.Children.Count - 1); index > -1; index--)
                {
                UIElement uiElement = canvasMusicSheet.Children[index];
                // Only note controls are removed. Short lines are reused by column, so they are
                // collapsed by name prefix rather than taken off the canvas.
                if (uiElement.GetType() == typeof (MusicNoteDown) || uiElement.GetType() == typeof (MusicNoteUp))
                    {
                    canvasMusicSheet.Children.Remove(uiElement);
                    }
                else if (uiElement.GetType() == typeof (Path))
                    {
                    if ( ((Path)uiElement).Name.StartsWith("MiddleCLine")
                        || ((Path)uiElement).Name.StartsWith("EBassLine") || ((Path)uiElement).Name.StartsWith("CBassLine")
                        || ((Path)uiElement).Name.StartsWith("ATrebleLine") || ((Path)uiElement).Name.StartsWith("CTrebleLine"))
                        {
                        uiElement.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            // Loops over the treble count and indexes the bass dictionary with the same key, so
            // both need keys 0 to 27.
            for (int iIndex = 0; iIndex < _naturalSymbols.Count; iIndex++)
                {
                _naturalSymbols[iIndex].Visibility = Visibility.Collapsed;
                _naturalBassSymbols[iIndex].Visibility = Visibility.Collapsed;
                }
            // These lists hold indexes into the children just removed, so they must be emptied
            // together with the sheet; -1 makes the sequential ++ in HighlightNote start at 0.
            _selectedNoteIndexes.Clear();
            _highlightedNoteIndexes.Clear();
            _currentHighlightedNoteIndex = -1;
            }

        /// <summary>
        /// Only numbered quizzes count down; any other quiz type starts at 30000 in QuizStarted and
        /// is not decremented here.
        /// </summary>
        private void DecrementNotesRemaining()
            {
            if (MusicTutorMainScreen.SelectedQuizType == QuizType.Numbered)
                MusicTutorMainScreen.NotesOrKeysRemaining--;
            }

        /// <summary>
        /// Shows the treble and bass sign images for _keySig; a signature name missing from the
        /// switch, such as "C", leaves every sign hidden.
        /// </summary>
        public void DisplayKeySignatureSymbols()
            {
            if (_keySig == null)
                return;

            // Hiding everything first means that switching from a signature with more signs to one
            // with fewer leaves no old signs showing.
            foreach (Image symbol in _allSymbols)
                {
                symbol.Visibility = Visibility.Collapsed;
                }

            // Stays empty for any name the switch does not list, so the loop below then shows
            // nothing.
            Image[] signatureSymbols = new Image[] { };

            switch (_keySig.SignatureName)
                {
                case "G":
                    signatureSymbols = _gMajorSymbols;
                    break;
                case "D":
                    signatureSymbols = _dMajorSymbols;
                    break;
                case "A":
                    signatureSymbols = _aMajorSymbols;
                    break;
                case "E":
                    signatureSymbols = _eMajorSymbols;
                    break;
                case "B":
                    signatureSymbols = _bMajorSymbols;
                    break;
                case "F#":
                    signatureSymbols = _fSharpMajorSymbols;
                    break;
                case "C#":
                    signatureSymbols = _cSharpMajorSymbols;
                    break;
                case "F":
                    signatureSymbols = _fMajorSymbols;
                    break;
                case "Bb":
                    signatureSymbols = _bbMajorSymbols;
                    break;
                case "Eb":
                    signatureSymbols = _ebMajorSymbols;
                    break;
                case "Ab":
                    signatureSymbols = _abMajorSymbols;
                    break;
                case "Db":
                    signatureSymbols = _dbMajorSymbols;
                    break;
                case "Gb":
                    signatureSymbols = _gbMajorSymbols;
                    break;
                case "Cb":
                    signatureSymbols = _cbMajorSymbols;
                    break;
                }

            foreach (Image symbol in signatureSymbols)
                {
                symbol.Visibility = Visibility.Visible;
                }
            }

        /// <summary>
        /// Every Nth note whose name is in the signature's sharp or flat list is marked natural and
        /// gets a natural sign in its column. With _naturalInterval 25, the 25th such note is
        /// marked and the counter goes back to 0. Notes whose names are not in that list are
        /// neither counted nor changed.
        /// </summary>
        private void DisplayNaturalSymbol(Note note, int iNumNote)
            {
            if (_keySig == null)
                return;
            
            // A natural sign only makes sense on a note the signature would otherwise alter, so
            // other note names are skipped.
            if (_keySig.SharpOrFlatKeys.Contains(note.NoteName))
                {
                _naturalIntervalCounter++;
                if (_naturalIntervalCounter == _naturalInterval)
                    {
                    _naturalIntervalCounter = 0;
                    // The flag is set on the column's own copy, which is the object HighlightNote
                    // and CheckNote later reach through the control's Tag.
                    note.IsNatural = true;
                    if (note.IsTrebleNote)
                        {
                        _naturalSymbols[iNumNote].Visibility = Visibility.Visible;
                        // The sign's top depends on stem direction: a downward note at Y 69 puts
                        // the sign at 59, and an upward note at Y 77 puts it at 127.
                        if (note.PointsDownward)
                            Canvas.SetTop(_naturalSymbols[iNumNote], note.YPosition - 10);
                        else
                            Canvas.SetTop(_naturalSymbols[iNumNote], note.YPosition + 50);
                        }
                    else  // bass note
                        {
                        _naturalBassSymbols[iNumNote].Visibility = Visibility.Visible;
                        if (note.PointsDownward)
                            Canvas.SetTop(_naturalBassSymbols[iNumNote], note.YPosition - 10);
                        else
                            Canvas.SetTop(_naturalBassSymbols[iNumNote], note.YPosition + 50);
                        }
                    }
                else
                    note.IsNatural = false;
                }
            }

        private void DisplayNote(Note note, int iNumNote)
            {
            if (note == null)
                return;

            // Each column needs its own control, so the template note is copied. The templates in
            // _notes are shared across columns and sheets. The copy is highlighted later, so it is
            // not disposed here: a disposed note's timer could not time its red highlight.
            Note newNote = new Note(note.MusicNoteControlName, note.NoteName, note.CorrespondingPianoKeyName, note.IsTrebleNote, note.XPosition, note.YPosition);
            // Children.Add returns the new child's index, which is stored so that HighlightNote
            // can find this control again.
            _selectedNoteIndexes.Add(canvasMusicSheet.Children.Add(newNote.MusicNoteControl));
            // Placed before the Tag is set and before the short lines and natural sign are added;
            // SetNotePosition also writes the copy's XPosition.
            SetNotePosition(newNote, iNumNote);
            newNote.MusicNoteControl.Tag = newNote;

            // Passing the template works because the copy has the same YPosition, which is all the
            // short-line check reads.
            ShowUpperOrLowerShortLines(note, iNumNote);

            // Runs on the copy, so IsNatural is set only on this column's note and not on the
            // shared template.
            DisplayNaturalSymbol(newNote, iNumNote);
            }

        /// <summary>
        /// Draws a new sheet sized by the remaining count and highlights its first note.
        /// </summary>
        private void DisplayNotes()
            {
            // Clearing first resets _selectedNoteIndexes, which the bass count below depends on.
            ClearNotes();

            int numNotesToGenerate;
            // With both clefs on, treble gets half the remaining count, rounded down, and bass
            // gets the rest. Remaining 7 gives 3 treble and 4 bass; remaining 30000 gives 28 of
            // each.
            if (MusicTutorMainScreen.ShowTrebleNotes && MusicTutorMainScreen.ShowBassNotes)
                {
                numNotesToGenerate = Math.Min(28, MusicTutorMainScreen.NotesOrKeysRemaining/2);
                }
            else
                {
                numNotesToGenerate = Math.Min(28, MusicTutorMainScreen.NotesOrKeysRemaining);
                }
            
            RandomlySelectTrebleNotes(numNotesToGenerate);

            // Subtracts the treble notes just drawn. With treble only, remaining 10 gives 10 - 10
            // = 0 here, and the bass method also skips because bass is off.
            numNotesToGenerate = Math.Min(28, MusicTutorMainScreen.NotesOrKeysRemaining - _selectedNoteIndexes.Count);
            RandomlySelectBassNotes(numNotesToGenerate);
            
            // Bass columns also start at 0, so treble and bass notes share columns at different
            // heights, and each column's natural signs stay apart because each staff has its own
            // set.
            HighlightNote();
            }

        /// <summary>
        /// Hides both remaining-count labels on the main screen when a quiz ends.
        /// </summary>
        private void HideKeysRemainingLabels()
            {
            MusicTutorMainScreen.labelNumRemaining.Visibility = Visibility.Collapsed;
            MusicTutorMainScreen.labelNumRemaining2.Visibility = Visibility.Collapsed;
            }

        /// <summary>
        /// Picks the next note to quiz on, either in column order or at random, and colours it dark
        /// blue. When the sheet runs out, it draws a new sheet, and DisplayNotes calls back into
        /// this method.
        /// </summary>
        private void HighlightNote()
            {
            if (MusicTutorMainScreen.NotesOrderType == OrderType.Sequentially)
                {
                // ClearNotes left the index at -1, so the first increment selects the first note
                // drawn.
                _currentHighlightedNoteIndex++;
                if (_currentHighlightedNoteIndex < _selectedNoteIndexes.Count)
                    {
                    // Turns the stored canvas index back into the control, and its Tag back into
                    // the column's Note copy.
                    _currentHighlightNoteControl = (UserControl)canvasMusicSheet.Children[_selectedNoteIndexes[_currentHighlightedNoteIndex]];
                    _currentHighlightedNote = (Note)_currentHighlightNoteControl.Tag;
                    _currentHighlightedNote.Highlight(Colors.DarkBlue, false);
                    }
                else
                    {
                    // Returning right away skips the flag reset below; the nested HighlightNote
                    // call inside DisplayNotes does that instead.
                    DisplayNotes();
                    return;
                    }
                }
            else  // the goal is to have highlighted notes display randomly 
                {
                // Every note on this sheet has been quizzed, so a new one is drawn.
                if (_highlightedNoteIndexes.Count == _selectedNoteIndexes.Count)
                    {
                    DisplayNotes();
                    return;
                    }

                // Retries until it hits a position not yet used, so each note is highlighted at
                // most once per sheet. With 28 notes and 27 used, each try has a 1 in 28 chance.
                do  // going through these steps to ensure the same note isn't highlighted twice in a row
                    {
                    _currentHighlightedNoteIndex = MusicTutorMainScreen.RandomNumber.Next(_selectedNoteIndexes.Count);
                    } while (_highlightedNoteIndexes.Contains(_currentHighlightedNoteIndex));

                _highlightedNoteIndexes.Add(_currentHighlightedNoteIndex);
                
                _currentHighlightNoteControl = (UserControl)canvasMusicSheet.Children[_selectedNoteIndexes[_currentHighlightedNoteIndex]];
                _currentHighlightedNote = (Note)_currentHighlightNoteControl.Tag;
                _currentHighlightedNote.Highlight(Colors.DarkBlue, false);
                }

            // Clearing this flag lets UserControl_MouseLeftButtonUp accept the next click.
            if (MusicTutorMainScreen != null)
                MusicTutorMainScreen.IsCheckingKeyOrNote = false;
            }

        /// <summary>
        /// Builds a Key for every key drawn on the piano. Black keys pass one path as both bottom
        /// and top, while white keys pass separate bottom and top paths.
        /// </summary>
        private void LoadAllKeys()
            {
            // Loaded can run more than once, and Add would throw on a duplicate name without this
            // clear.
            _allKeys.Clear();

            // Black key names such as "Bb_0" are four characters long, which is the length the
            // mouse handler checks second.
            _allKeys.Add("Bb_0", new Key("Bb", "Bb_0", Bb_0, Bb_0, Bb_0_Reflection, PianoCanvas));
            _allKeys.Add("Db_1", new Key("Db", "Db_1", Db_1, Db_1, Db_1_Reflection, PianoCanvas));
            _allKeys.Add("Eb_1", new Key("Eb", "Eb_1", Eb_1, Eb_1, Eb_1_Reflection, PianoCanvas));
            _allKeys.Add("Gb_1", new Key("Gb", "Gb_1", Gb_1, Gb_1, Gb_1_Reflection, PianoCanvas));
            _allKeys.Add("Ab_1", new Key("Ab", "Ab_1", Ab_1, Ab_1, Ab_1_Reflection, PianoCanvas));
            _allKeys.Add("Bb_1", new Key("Bb", "Bb_1", Bb_1, Bb_1, Bb_1_Reflection, PianoCanvas));
            _allKeys.Add("Db_2", new Key("Db", "Db_2", Db_2, Db_2, Db_2_Reflection, PianoCanvas));
            _allKeys.Add("Eb_2", new Key("Eb", "Eb_2", Eb_2, Eb_2, Eb_2_Reflection, PianoCanvas));
            _allKeys.Add("Gb_2", new Key("Gb", "Gb_2", Gb_2, Gb_2, Gb_2_Reflection, PianoCanvas));
            _allKeys.Add("Ab_2", new Key("Ab", "Ab_2", Ab_2, Ab_2, Ab_2_Reflection, PianoCanvas));
            _allKeys.Add("Bb_2", new Key("Bb", "Bb_2", Bb_2, Bb_2, Bb_2_Reflection, PianoCanvas));
            _allKeys.Add("Db_3", new Key("Db", "Db_3", Db_3, Db_3, Db_3_Reflection, PianoCanvas));
            _allKeys.Add("Eb_3", new Key("Eb", "Eb_3", Eb_3, Eb_3, Eb_3_Reflection, PianoCanvas));
            _allKeys.Add("Gb_3", new Key("Gb", "Gb_3", Gb_3, Gb_3, Gb_3_Reflection, PianoCanvas));
            _allKeys.Add("Ab_3", new Key("Ab", "Ab_3", Ab_3, Ab_3, Ab_3_Reflection, PianoCanvas));
            _allKeys.Add("Bb_3", new Key("Bb", "Bb_3", Bb_3, Bb_3, Bb_3_Reflection, PianoCanvas));
            _allKeys.Add("Db_4", new Key("Db", "Db_4", Db_4, Db_4, Db_4_Reflection, PianoCanvas));
            _allKeys.Add("Eb_4", new Key("Eb", "Eb_4", Eb_4, Eb_4, Eb_4_Reflection, PianoCanvas));
            _allKeys.Add("Gb_4", new Key("Gb", "Gb_4", Gb_4, Gb_4, Gb_4_Reflection, PianoCanvas));
            _allKeys.Add("Ab_4", new Key("Ab", "Ab_4", Ab_4, Ab_4, Ab_4_Reflection, PianoCanvas));
            _allKeys.Add("Bb_4", new Key("Bb", "Bb_4", Bb_4, Bb_4, Bb_4_Reflection, PianoCanvas));
            _allKeys.Add("Db_5", new Key("Db", "Db_5", Db_5, Db_5, Db_5_Reflection, PianoCanvas));
            _allKeys.Add("Eb_5", new Key("Eb", "Eb_5", Eb_5, Eb_5, Eb_5_Reflection, PianoCanvas));
            // White key names such as "B0" are two characters long, which is the length the mouse
            // handler checks first.
            _allKeys.Add("B0", new Key("B", "B0", B0_Bottom, B0_Top, B0_Reflection, PianoCanvas));
            _allKeys.Add("C1", new Key("C", "C1", C1_Bottom, C1_Top, C1_Reflection, PianoCanvas));
            _allKeys.Add("D1", new Key("D", "D1", D1_Bottom, D1_Top, D1_Reflection, PianoCanvas));
            _allKeys.Add("E1", new Key("E", "E1", E1_Bottom, E1_Top, E1_Reflection, PianoCanvas));
            _allKeys.Add("F1", new Key("F", "F1", F1_Bottom, F1_Top, F1_Reflection, PianoCanvas));
            _allKeys.Add("G1", new Key("G", "G1", G1_Bottom, G1_Top, G1_Reflection, PianoCanvas));
            _allKeys.Add("A1", new Key("A", "A1", A1_Bottom, A1_Top, A1_Reflection, PianoCanvas));
            _allKeys.Add("B1", new Key("B", "B1", B1_Bottom, B1_Top, B1_Reflection, PianoCanvas));
            _allKeys.Add("C2", new Key("C", "C2", C2_Bottom, C2_Top, C2_Reflection, PianoCanvas));
            _allKeys.Add("D2", new Key("D", "D2", D2_Bottom, D2_Top, D2_Reflection, PianoCanvas));
            _allKeys.Add("E2", new Key("E", "E2", E2_Bottom, E2_Top, E2_Reflection, PianoCanvas));
            _allKeys.Add("F2", new Key("F", "F2", F2_Bottom, F2_Top, F2_Reflection, PianoCanvas));
            _allKeys.Add("G2", new Key("G", "G2", G2_Bottom, G2_Top, G2_Reflection, PianoCanvas));
            _allKeys.Add("A2", new Key("A", "A2", A2_Bottom, A2_Top, A2_Reflection, PianoCanvas));
            _allKeys.Add("B2", new Key("B", "B2", B2_Bottom, B2_Top, B2_Reflection, PianoCanvas));
            // Middle C uses its own differently named paths but is still stored under "C3", the
            // name the middle C template asks for.
            _allKeys.Add("C3", new Key("C", "C3", C3_MiddleC_Bottom, C3_MiddleC_Top, C3_MiddleC_Reflection, PianoCanvas));
            _allKeys.Add("D3", new Key("D", "D3", D3_Bottom, D3_Top, D3_Reflection, PianoCanvas));
            _allKeys.Add("E3", new Key("E", "E3", E3_Bottom, E3_Top, E3_Reflection, PianoCanvas));
            _allKeys.Add("F3", new Key("F", "F3", F3_Bottom, F3_Top, F3_Reflection, PianoCanvas));
            _allKeys.Add("G3", new Key("G", "G3", G3_Bottom, G3_Top, G3_Reflection, PianoCanvas));
            _allKeys.Add("A3", new Key("A", "A3", A3_Bottom, A3_Top, A3_Reflection, PianoCanvas));
            _allKeys.Add("B3", new Key("B", "B3", B3_Bottom, B3_Top, B3_Reflection, PianoCanvas));
            _allKeys.Add("C4", new Key("C", "C4", C4_Bottom, C4_Top, C4_Reflection, PianoCanvas));
            _allKeys.Add("D4", new Key("D", "D4", D4_Bottom, D4_Top, D4_Reflection, PianoCanvas));
            _allKeys.Add("E4", new Key("E", "E4", E4_Bottom, E4_Top, E4_Reflection, PianoCanvas));
            _allKeys.Add("F4", new Key("F", "F4", F4_Bottom, F4_Top, F4_Reflection, PianoCanvas));
            _allKeys.Add("G4", new Key("G", "G4", G4_Bottom, G4_Top, G4_Reflection, PianoCanvas));
            _allKeys.Add("A4", new Key("A", "A4", A4_Bottom, A4_Top, A4_Reflection, PianoCanvas));
            _allKeys.Add("B4", new Key("B", "B4", B4_Bottom, B4_Top, B4_Reflection, PianoCanvas));
            _allKeys.Add("C5", new Key("C", "C5", C5_Bottom, C5_Top, C5_Reflection, PianoCanvas));
            _allKeys.Add("D5", new Key("D", "D5", D5_Bottom, D5_Top, D5_Reflection, PianoCanvas));
            }

        /// <summary>
        /// Looks up the named signature in the main screen's table unless it is already loaded.
        /// </summary>
        private void LoadKeySignatureKeys(string keySignatureName)
            {
            if (_keySig != null && _keySig.SignatureName == keySignatureName)
                return;

            // With no signature loaded and no main screen there is nothing to look up.
            if (_keySig == null && MusicTutorMainScreen == null)
                return;

            // The dictionary indexer throws for a name that is not in KeySignatures.
            _keySig = MusicTutorMainScreen.KeySignatures[keySignatureName];
            }

        /// <summary>
        /// Rebuilds _notes from the treble and bass check boxes, so RandomlySelect draws only from
        /// the clefs that are switched on.
        /// </summary>
        private void LoadNotes()
            {
            // Clearing first keeps the Add calls below from throwing when the check boxes are
            // toggled again.
            _notes.Clear();
            
            if (MusicTutorMainScreen == null)
                return;

            if (MusicTutorMainScreen.ShowTrebleNotes)
                LoadTrebleNotes();

            if (MusicTutorMainScreen.ShowBassNotes)
                LoadBassNotes();

            // While the signature's keys are shown, exactly those of the notes now loaded stay lit.
            if (_keysInSignatureDisplayed)
                {
                UnhighlightAllKeys();
                HighlightAllKeysInKeySignature();
                }
            }

        /// <summary>
        /// Keys 15 to 28 from high B down to low C; RandomlySelectBassNotes draws only from this
        /// range.
        /// </summary>
        private void LoadBassNotes()
            {
            _notes.Add(15, _noteBBass);
            _notes.Add(16, _noteABass);
            _notes.Add(17, _noteGBass);
            _notes.Add(18, _noteFBass);
            _notes.Add(19, _noteEBass);
            _notes.Add(20, _noteDBass);
            _notes.Add(21, _noteCBass);
            _notes.Add(22, _noteBBassLow);
            _notes.Add(23, _noteABassLow);
            _notes.Add(24, _noteGBassLow);
            _notes.Add(25, _noteFBassLow);
            _notes.Add(26, _noteEBassLow);
            _notes.Add(27, _noteDBassLow);
            _notes.Add(28, _noteCBassLow);
            }

        /// <summary>
        /// Keys 0 to 14 from high C down to middle C; RandomlySelectTrebleNotes draws only from
        /// this range.
        /// </summary>
        private void LoadTrebleNotes()
            {
            _notes.Add(0, _noteCTrebleHigh);
            _notes.Add(1, _noteBTrebleHigh);
            _notes.Add(2, _noteATrebleHigh);
            _notes.Add(3, _noteGTrebleHigh);
            _notes.Add(4, _noteFTrebleHigh);
            _notes.Add(5, _noteETrebleHigh);
            _notes.Add(6, _noteDTrebleHigh);
            _notes.Add(7, _noteCTreble);
            _notes.Add(8, _noteBTreble);
            _notes.Add(9, _noteATreble);
            _notes.Add(10, _noteGTreble);
            _notes.Add(11, _noteFTreble);
            _notes.Add(12, _noteETreble);
            _notes.Add(13, _noteDTreble);
            _notes.Add(14, _noteMiddleC);
            }

        /// <summary>
        /// Fills columns 0 to n-1 with random bass templates; the same note can come up more than
        /// once.
        /// </summary>
        private void RandomlySelectBassNotes(int numNotesToGenerate)
            {
            if (MusicTutorMainScreen.ShowBassNotes)
                {
                // 15-28 for listed bass notes
                for (int iIndex = 0; iIndex < numNotesToGenerate; iIndex++)
                    {
                    // Random.Next's upper bound is exclusive, so 29 gives 15 to 28, the full bass
                    // key range.
                    int iRandomNum = MusicTutorMainScreen.RandomNumber.Next(15, 29);
                    DisplayNote(_notes[iRandomNum], iIndex);
                    }
                }
            }

        /// <summary>
        /// Fills columns 0 to n-1 with random treble templates; repeats are allowed.
        /// </summary>
        private void RandomlySelectTrebleNotes(int numNotesToGenerate)
            {
            if (!MusicTutorMainScreen.ShowTrebleNotes)
                return;

            // 0-14 for listed treble notes
            for (int iIndex = 0; iIndex < numNotesToGenerate; iIndex++)
                {
                // Exclusive upper bound 15 gives keys 0 to 14, the treble range.
                int iRandomNum = MusicTutorMainScreen.RandomNumber.Next(0, 15);
                DisplayNote(_notes[iRandomNum], iIndex);
                }
            }

        /// <summary>
        /// Undoes help page 3: shows the tutoring elements again and moves, recolours and relabels
        /// the C3 to B3 notes by the opposite of the amounts page 3 used.
        /// </summary>
        private void ResetNotesAndLabels()
            {
            // Page 3 changes nothing for the C signature, so there is nothing to undo.
            if (MusicTutorMainScreen.SelectedKeySignature == "C")
                return;
            
            // Shows again the short lines and notes outside the C3 to B3 row that page 3 hid.
            TutoringATrebleLine.Visibility = Visibility.Visible;
            TutoringBTrebleLine.Visibility = Visibility.Visible;
            TutoringCTrebleLine.Visibility = Visibility.Visible;
            TutoringCTrebleLine2.Visibility = Visibility.Visible;
            TutoringDBassLine.Visibility = Visibility.Visible;
            TutoringEBassLine.Visibility = Visibility.Visible;
            TutoringCBassLine.Visibility = Visibility.Visible;
            TutoringCBassLine2.Visibility = Visibility.Visible;

            // Indexes 0 to 13 and 21 to 28 skip 14 to 20, the C3 to B3 row, which page 3 leaves
            // visible.
            for (int i = 0; i < 14; i++)
                {
                _tutoringNotes[i].Visibility = Visibility.Visible;
                _tutoringLabels[i].Visibility = Visibility.Visible;
                }
            for (int i = 21; i < _tutoringNotes.Length; i++)
                {
                _tutoringNotes[i].Visibility = Visibility.Visible;
                _tutoringLabels[i].Visibility = Visibility.Visible;
                }

            // Page 3 set this flag, so the moves below are applied only once for each page 3
            // visit.
            if (_isPositionChangeNeeded)
                {
                // Sharp signatures moved notes right on page 3, so this branch moves them left by
                // the same amount (C: +130 then -130) and puts back the blue colour, the white-key
                // labels and the black-key label text.
                if (_keySig.ContainsSharps)
                    {
                    foreach (string key in _keySig.SharpOrFlatKeys)
                        {
                        switch (key)
                            {
                            case "C":
                                Canvas.SetLeft(_tutoringLines[13], Canvas.GetLeft(_tutoringLines[13]) - 130);
                                Canvas.SetLeft(_tutoringNotes[14], Canvas.GetLeft(_tutoringNotes[14]) - 130);
                                _tutoringLines[13].Stroke = new SolidColorBrush(Colors.Blue);
                                ((MusicNoteUp) _tutoringNotes[14]).PathBrush = new SolidColorBrush(Colors.Blue);
                                labelDb3.Content = "Db";
                                labelDb3.Visibility = Visibility.Hidden;
                                _tutoringLabels[14].Visibility = Visibility.Visible;
                                break;

                            case "D":
                                Canvas.SetLeft(_tutoringNotes[15], Canvas.GetLeft(_tutoringNotes[15]) - 130);
                                ((MusicNoteUp) _tutoringNotes[15]).PathBrush = new SolidColorBrush(Colors.Blue);
                                labelEb3.Content = "Eb";
                                labelEb3.Visibility = Visibility.Hidden;
                                _tutoringLabels[15].Visibility = Visibility.Visible;
                                break;

                            case "E":
                                Canvas.SetLeft(_tutoringNotes[16], Canvas.GetLeft(_tutoringNotes[16]) - 160);
                                Canvas.SetLeft(_tutoringLabels[16], Canvas.GetLeft(_tutoringLabels[16]) - 160);
                                ((MusicNoteUp) _tutoringNotes[16]).PathBrush = new SolidColorBrush(Colors.Blue);
                                _tutoringLabels[16].Content = "E";
                                break;

                            case "F":
                                Canvas.SetLeft(_tutoringNotes[17], Canvas.GetLeft(_tutoringNotes[17]) - 130);
                                ((MusicNoteUp) _tutoringNotes[17]).PathBrush = new SolidColorBrush(Colors.Blue);
                                labelGb3.Content = "Gb";
                                labelGb3.Visibility = Visibility.Hidden;
                                _tutoringLabels[17].Visibility = Visibility.Visible;
                                break;

                            case "G":
                                Canvas.SetLeft(_tutoringNotes[18], Canvas.GetLeft(_tutoringNotes[18]) - 110);
                                ((MusicNoteUp) _tutoringNotes[18]).PathBrush = new SolidColorBrush(Colors.Blue);
                                labelAb3.Content = "Ab";
                                labelAb3.Visibility = Visibility.Hidden;
                                _tutoringLabels[18].Visibility = Visibility.Visible;
                                break;

                            case "A":
                                Canvas.SetLeft(_tutoringNotes[19], Canvas.GetLeft(_tutoringNotes[19]) - 110);
                                ((MusicNoteUp) _tutoringNotes[19]).PathBrush = new SolidColorBrush(Colors.Blue);
                                labelBb3.Content = "Bb";
                                labelBb3.Visibility = Visibility.Hidden;
                                _tutoringLabels[19].Visibility = Visibility.Visible;
                                break;

                            case "B":
                                Canvas.SetLeft(_tutoringNotes[20], Canvas.GetLeft(_tutoringNotes[20]) - 160);
                                Canvas.SetLeft(_tutoringLabels[20], Canvas.GetLeft(_tutoringLabels[20]) - 160);
                                ((MusicNoteUp) _tutoringNotes[20]).PathBrush = new SolidColorBrush(Colors.Blue);
                                _tutoringLabels[20].Content = "B";
                                break;
                            }
                        }
                    }
                else
                    {
                    // Flat signatures moved notes left on page 3, so this branch moves them right
                    // again; C's note and middle C line move 160 and its label 190, matching page
                    // 3.
                    foreach (string key in _keySig.SharpOrFlatKeys)
                        {
                        switch (key)
                            {
                            case "C":
                                Canvas.SetLeft(_tutoringLines[13], Canvas.GetLeft(_tutoringLines[13]) + 160);
                                Canvas.SetLeft(_tutoringNotes[14], Canvas.GetLeft(_tutoringNotes[14]) + 160);
                                Canvas.SetLeft(_tutoringLabels[14], Canvas.GetLeft(_tutoringLabels[14]) + 190);
                                _tutoringLines[13].Stroke = new SolidColorBrush(Colors.Blue);
                                ((MusicNoteUp) _tutoringNotes[14]).PathBrush = new SolidColorBrush(Colors.Blue);
                                _tutoringLabels[14].Content = "C";
                                break;

                            case "D":
                                Canvas.SetLeft(_tutoringNotes[15], Canvas.GetLeft(_tutoringNotes[15]) + 130);
                                ((MusicNoteUp) _tutoringNotes[15]).PathBrush = new SolidColorBrush(Colors.Blue);
                                _tutoringLabels[15].Visibility = Visibility.Visible;
                                labelDb3.Visibility = Visibility.Hidden;
                                break;

                            case "E":
                                Canvas.SetLeft(_tutoringNotes[16], Canvas.GetLeft(_tutoringNotes[16]) + 130);
                                ((MusicNoteUp) _tutoringNotes[16]).PathBrush = new SolidColorBrush(Colors.Blue);
                                labelEb3.Visibility = Visibility.Hidden;
                                _tutoringLabels[16].Visibility = Visibility.Visible;
                                break;

                            case "F":
                                Canvas.SetLeft(_tutoringNotes[17], Canvas.GetLeft(_tutoringNotes[17]) + 160);
                                Canvas.SetLeft(_tutoringLabels[17], Canvas.GetLeft(_tutoringLabels[17]) + 190);
                                ((MusicNoteUp) _tutoringNotes[17]).PathBrush = new SolidColorBrush(Colors.Blue);
                                _tutoringLabels[17].Content = "F";
                                break;

                            case "G":
                                Canvas.SetLeft(_tutoringNotes[18], Canvas.GetLeft(_tutoringNotes[18]) + 130);
                                ((MusicNoteUp) _tutoringNotes[18]).PathBrush = new SolidColorBrush(Colors.Blue);
                                labelGb3.Visibility = Visibility.Hidden;
                                _tutoringLabels[18].Visibility = Visibility.Visible;
                                break;

                            case "A":
                                Canvas.SetLeft(_tutoringNotes[19], Canvas.GetLeft(_tutoringNotes[19]) + 110);
                                ((MusicNoteUp) _tutoringNotes[19]).PathBrush = new SolidColorBrush(Colors.Blue);
                                labelAb3.Visibility = Visibility.Hidden;
                                _tutoringLabels[19].Visibility = Visibility.Visible;
                                break;

                            case "B":
                                Canvas.SetLeft(_tutoringNotes[20], Canvas.GetLeft(_tutoringNotes[20]) + 130);
                                ((MusicNoteUp) _tutoringNotes[20]).PathBrush = new SolidColorBrush(Colors.Blue);
                                labelBb3.Visibility = Visibility.Hidden;
                                _tutoringLabels[20].Visibility = Visibility.Visible;
                                break;
                            }
                        }
                    }
                
                // Cleared so that a later reset, such as when tutoring stops after Previous, does
                // not shift the notes a second time.
                _isPositionChangeNeeded = false;
                }
            }

        /// <summary>
        /// Places a note copy in its column and records the resulting X on the copy.
        /// </summary>
        private static void SetNotePosition(Note note, int iNumNote)
            {
            // Column n sits at 376 + 47n + 1: column 0 at 377, column 27 at 1646.
            Canvas.SetLeft(note.MusicNoteControl, 376 + (iNumNote*47) + 1);
            // Read back from the canvas so that XPosition holds the left edge that was actually
            // set, as an int.
            note.XPosition = (int)Canvas.GetLeft(note.MusicNoteControl);
            Canvas.SetTop(note.MusicNoteControl, note.YPosition);
            }

        /// <summary>
        /// Shows every tutoring label, line and note, turns off all piano highlights, and leaves
        /// only Next enabled.
        /// </summary>
        private void ShowHelpPage1()
            {
            MusicTutorMainScreen.ShowNextHelpButton(true);
            MusicTutorMainScreen.ShowPreviousHelpButton(false);

            UnhighlightAllKeys();
            foreach (Label label in _tutoringLabels)
                {
                label.Visibility = Visibility.Visible;
                }

            foreach (Path path in _tutoringLines)
                {
                path.Visibility = Visibility.Visible;
                }

            foreach (UserControl note in _tutoringNotes)
                {
                note.Visibility = Visibility.Visible;
                }

            MusicTutorMainScreen.MakeNoteySpeak("Each of the notes on the staff matches a piano key");
            }

        /// <summary>
        /// Page 2 only talks. The C signature has no page 3, so Next is switched off for it.
        /// </summary>
        private void ShowHelpPage2()
            {
            MusicTutorMainScreen.ShowPreviousHelpButton(true);
            if (MusicTutorMainScreen.SelectedKeySignature == "C")
                {
                MusicTutorMainScreen.ShowNextHelpButton(false);
                MusicTutorMainScreen.MakeNoteySpeak("You have the 'C' Key Signature selected, which doesn't use the black keys");
                }
            else
                {
                MusicTutorMainScreen.ShowNextHelpButton(true);
                MusicTutorMainScreen.MakeNoteySpeak("You have the '" + MusicTutorMainScreen.SelectedKeySignature + "' key signature selected, which also uses the black keys");
                }
            }

        /// <summary>
        /// Moves each C3 to B3 tutoring note named in the signature's sharp or flat list onto the
        /// matching black key position, colours it light blue, relabels it and speaks the list. It
        /// also hides everything else so that row stands out.
        /// </summary>
        private void ShowHelpPage3()
            {
            MusicTutorMainScreen.ShowNextHelpButton(false);
            // Nothing is moved for C, which matches the early return in ResetNotesAndLabels.
            if (MusicTutorMainScreen.SelectedKeySignature == "C")
                {
                MusicTutorMainScreen.MakeNoteySpeak("Select another key signature & click on me again when you're ready to learn more");
                return;
                }

            // Hidden rather than Collapsed, so the hidden elements keep their layout space.
            TutoringATrebleLine.Visibility = Visibility.Hidden;
            TutoringBTrebleLine.Visibility = Visibility.Hidden;
            TutoringCTrebleLine.Visibility = Visibility.Hidden;
            TutoringCTrebleLine2.Visibility = Visibility.Hidden;
            TutoringDBassLine.Visibility = Visibility.Hidden;
            TutoringEBassLine.Visibility = Visibility.Hidden;
            TutoringCBassLine.Visibility = Visibility.Hidden;
            TutoringCBassLine2.Visibility = Visibility.Hidden;

            for (int i = 0; i < 14; i++)
                {
                _tutoringNotes[i].Visibility = Visibility.Hidden;
                _tutoringLabels[i].Visibility = Visibility.Hidden;
                }
            for (int i = 21; i < _tutoringNotes.Length; i++)
                {
                _tutoringNotes[i].Visibility = Visibility.Hidden;
                _tutoringLabels[i].Visibility = Visibility.Hidden;
                }

            // Tells ResetNotesAndLabels that the moves below need undoing.
            _isPositionChangeNeeded = true;

            if (_keySig.ContainsSharps)
                {
                // Builds "F, C, " one key at a time; the trailing ", " is cut off after the loop.
                string message = "";
                foreach (string key in _keySig.SharpOrFlatKeys)
                    {
                    message = message + key + ", ";
                    switch (key)
                        {
                        // For a sharp C, the middle C line moves with the C3 note, and the free
                        // label next to it shows "C#" in place of C3's own label.
                        case "C":
                            Canvas.SetLeft(_tutoringLines[13], Canvas.GetLeft(_tutoringLines[13]) + 130);
                            Canvas.SetLeft(_tutoringNotes[14], Canvas.GetLeft(_tutoringNotes[14]) + 130);
                            _tutoringLines[13].Stroke = new SolidColorBrush(Colors.LightBlue);
                            ((MusicNoteUp) _tutoringNotes[14]).PathBrush = new SolidColorBrush(Colors.LightBlue);
                            // labelDb3 is reused to show the sharp name; ResetNotesAndLabels puts
                            // back "Db" and hides it again.
                            labelDb3.Content = "C#";
                            labelDb3.Visibility = Visibility.Visible;
                            _tutoringLabels[14].Visibility = Visibility.Hidden;
                            break;

                        case "D":
                            Canvas.SetLeft(_tutoringNotes[15], Canvas.GetLeft(_tutoringNotes[15]) + 130);
                            ((MusicNoteUp) _tutoringNotes[15]).PathBrush = new SolidColorBrush(Colors.LightBlue);
                            labelEb3.Content = "D#";
                            labelEb3.Visibility = Visibility.Visible;
                            _tutoringLabels[15].Visibility = Visibility.Hidden;
                            break;

                        // E# and B# have no black key between them and the next white key, so the
                        // note and its own label move 160 and the label text is changed instead.
                        case "E":
                            Canvas.SetLeft(_tutoringNotes[16], Canvas.GetLeft(_tutoringNotes[16]) + 160);
                            Canvas.SetLeft(_tutoringLabels[16], Canvas.GetLeft(_tutoringLabels[16]) + 160);
                            ((MusicNoteUp) _tutoringNotes[16]).PathBrush = new SolidColorBrush(Colors.LightBlue);
                            _tutoringLabels[16].Content = "E#";
                            break;

                        case "F":
                            Canvas.SetLeft(_tutoringNotes[17], Canvas.GetLeft(_tutoringNotes[17]) + 130);
                            ((MusicNoteUp) _tutoringNotes[17]).PathBrush = new SolidColorBrush(Colors.LightBlue);
                            labelGb3.Content = "F#";
                            labelGb3.Visibility = Visibility.Visible;
                            _tutoringLabels[17].Visibility = Visibility.Hidden;
                            break;

                        case "G":
                            Canvas.SetLeft(_tutoringNotes[18], Canvas.GetLeft(_tutoringNotes[18]) + 110);
                            ((MusicNoteUp) _tutoringNotes[18]).PathBrush = new SolidColorBrush(Colors.LightBlue);
                            labelAb3.Content = "G#";
                            labelAb3.Visibility = Visibility.Visible;
                            _tutoringLabels[18].Visibility = Visibility.Hidden;
                            break;

                        case "A":
                            Canvas.SetLeft(_tutoringNotes[19], Canvas.GetLeft(_tutoringNotes[19]) + 110);
                            ((MusicNoteUp) _tutoringNotes[19]).PathBrush = new SolidColorBrush(Colors.LightBlue);
                            labelBb3.Content = "A#";
                            labelBb3.Visibility = Visibility.Visible;
                            _tutoringLabels[19].Visibility = Visibility.Hidden;
                            break;

                        case "B":
                            Canvas.SetLeft(_tutoringNotes[20], Canvas.GetLeft(_tutoringNotes[20]) + 160);
                            Canvas.SetLeft(_tutoringLabels[20], Canvas.GetLeft(_tutoringLabels[20]) + 160);
                            ((MusicNoteUp) _tutoringNotes[20]).PathBrush = new SolidColorBrush(Colors.LightBlue);
                            _tutoringLabels[20].Content = "B#";
                            break;
                        }
                    }

                // Drops the last ", ", so keys F and C read "F, C".
                message = message.Substring(0, message.Length - 2);
                MusicTutorMainScreen.MakeNoteySpeak("The '" + MusicTutorMainScreen.SelectedKeySignature + "' key signature contains these sharp keys: " + message);
                }
            else
                {
                // Same layout as the sharp branch, with the notes moved left and flat names.
                string message = "";
                foreach (string key in _keySig.SharpOrFlatKeys)
                    {
                    message = message + key + ", ";
                    switch (key)
                        {
                        case "C":
                            Canvas.SetLeft(_tutoringLines[13], Canvas.GetLeft(_tutoringLines[13]) - 160);
                            Canvas.SetLeft(_tutoringNotes[14], Canvas.GetLeft(_tutoringNotes[14]) - 160);
                            Canvas.SetLeft(_tutoringLabels[14], Canvas.GetLeft(_tutoringLabels[14]) - 190);
                            _tutoringLines[13].Stroke = new SolidColorBrush(Colors.LightBlue);
                            ((MusicNoteUp) _tutoringNotes[14]).PathBrush = new SolidColorBrush(Colors.LightBlue);
                            _tutoringLabels[14].Content = "Cb";
                            break;

                        case "D":
                            Canvas.SetLeft(_tutoringNotes[15], Canvas.GetLeft(_tutoringNotes[15]) - 130);
                            ((MusicNoteUp) _tutoringNotes[15]).PathBrush = new SolidColorBrush(Colors.LightBlue);
                            _tutoringLabels[15].Visibility = Visibility.Hidden;
                            labelDb3.Visibility = Visibility.Visible;
                            break;

                        case "E":
                            Canvas.SetLeft(_tutoringNotes[16], Canvas.GetLeft(_tutoringNotes[16]) - 130);
                            ((MusicNoteUp) _tutoringNotes[16]).PathBrush = new SolidColorBrush(Colors.LightBlue);
                            labelEb3.Visibility = Visibility.Visible;
                            _tutoringLabels[16].Visibility = Visibility.Hidden;
                            break;

                        // Fb, like Cb, keeps its own label, moves it further than the note and
                        // renames it.
                        case "F":
                            Canvas.SetLeft(_tutoringNotes[17], Canvas.GetLeft(_tutoringNotes[17]) - 160);
                            Canvas.SetLeft(_tutoringLabels[17], Canvas.GetLeft(_tutoringLabels[17]) - 190);
                            ((MusicNoteUp) _tutoringNotes[17]).PathBrush = new SolidColorBrush(Colors.LightBlue);
                            _tutoringLabels[17].Content = "Fb";
                            break;

                        case "G":
                            Canvas.SetLeft(_tutoringNotes[18], Canvas.GetLeft(_tutoringNotes[18]) - 130);
                            ((MusicNoteUp) _tutoringNotes[18]).PathBrush = new SolidColorBrush(Colors.LightBlue);
                            labelGb3.Visibility = Visibility.Visible;
                            _tutoringLabels[18].Visibility = Visibility.Hidden;
                            break;

                        case "A":
                            Canvas.SetLeft(_tutoringNotes[19], Canvas.GetLeft(_tutoringNotes[19]) - 110);
                            ((MusicNoteUp) _tutoringNotes[19]).PathBrush = new SolidColorBrush(Colors.LightBlue);
                            labelAb3.Visibility = Visibility.Visible;
                            _tutoringLabels[19].Visibility = Visibility.Hidden;
                            break;

                        case "B":
                            Canvas.SetLeft(_tutoringNotes[20], Canvas.GetLeft(_tutoringNotes[20]) - 130);
                            ((MusicNoteUp) _tutoringNotes[20]).PathBrush = new SolidColorBrush(Colors.LightBlue);
                            labelBb3.Visibility = Visibility.Visible;
                            _tutoringLabels[20].Visibility = Visibility.Hidden;
                            break;
                        }
                    }

                // Trims the trailing separator as in the sharp branch.
                message = message.Substring(0, message.Length - 2);
                MusicTutorMainScreen.MakeNoteySpeak("The '" + MusicTutorMainScreen.SelectedKeySignature + "' key signature contains these flat keys: " + message);
                }
            }

        /// <summary>
        /// Picks short lines for a note's column by comparing its Y with the fixed positions; any
        /// other height gets none. The column must be 0 to 27, or the dictionary lookups throw.
        /// </summary>
        private void ShowUpperOrLowerShortLines(Note note, int iNumNote)
            {
            if (note.YPosition == HighTrebleCPos)
                {
                // High C (Y 39) sits above two short lines, so both the C and A lines show.
                _cTrebleLines[iNumNote].Visibility = Visibility.Visible;
                _aTrebleLines[iNumNote].Visibility = Visibility.Visible;
                }
            else if (note.YPosition == HighTrebleBPos || (note.YPosition == HighTrebleAPos && note.PointsDownward))
                {
                // High B (49) and the downward high A (59) need only the A line.
                _aTrebleLines[iNumNote].Visibility = Visibility.Visible;
                }
            else if (note.YPosition == MiddleCPos)
                {
                // Middle C (132) gets its own line.
                _middleLines[iNumNote].Visibility = Visibility.Visible;
                }
            else if (note.YPosition == LowBassE || note.YPosition == LowBassD)
                {
                // Low E (265) and low D (275) share the E line.
                _eBassLines[iNumNote].Visibility = Visibility.Visible;
                }
            else if ( note.YPosition == LowBassC )
                {
                // Low C (285) needs both the E and C lines.
                _eBassLines[iNumNote].Visibility = Visibility.Visible;
                _cBassLines[iNumNote].Visibility = Visibility.Visible;
                }
            }

        /// <summary>
        /// Shows the right key in green after a wrong answer, and freezes hover tracking so the
        /// mouse cannot clear it.
        /// </summary>
        private void TurnKeyGreen(Key correctKey)
            {
            // Read by UserControl_MouseMove; UnhighlightKey sets it back to false.
            _displayingCorrectKey = true;
            _correctKey = correctKey;
            _correctKey.Highlight(Colors.Green, false);
            }

        /// <summary>
        /// The four helpers below act only when a key or note is current, so a click before any
        /// hover or highlight does nothing.
        /// </summary>
        private void TurnKeyOff()
            {
            if (_currentHighlightedKey != null)
            _currentHighlightedKey.TurnKeyOff();
            }

        private void TurnKeyRed()
            {
            if (_currentHighlightedKey != null)
            _currentHighlightedKey.Highlight(Colors.Red, true);
            }

        private void TurnNoteOff()
            {
            if (_currentHighlightedNote != null)
            _currentHighlightedNote.TurnNoteOff();
            }

        private void TurnNoteRed()
            {
            if (_currentHighlightedNote != null)
            _currentHighlightedNote.Highlight(Colors.Red, true);
            }

        /// <summary>
        /// Highlights the piano key that each loaded staff note plays in the current signature.
        /// </summary>
        private void HighlightAllKeysInKeySignature()
            {
            // Looks each key up by the name the note asks for under _keySig; a name missing from
            // _allKeys throws.
            foreach (Note note in _notes.Values)
                _allKeys[note.GetCorrespondingPianoKeyNameWithSharpOrFlat(_keySig)].Highlight(Colors.DarkBlue, false);
            }

        /// <summary>
        /// Clears every piano key, whatever coloured it.
        /// </summary>
        private void UnhighlightAllKeys()
            {
            foreach (Key key in _allKeys.Values)
                key.Unhighlight();
            }

        /// <summary>
        /// Ends the feedback display by clearing the green key, if any, and the clicked key, and
        /// re-enables hover tracking.
        /// </summary>
        private void UnhighlightKey()
            {
            _displayingCorrectKey = false;

            if (_correctKey != null)
                _correctKey.Unhighlight();
            if (_currentHighlightedKey != null )
                _currentHighlightedKey.Unhighlight();
            }

        /// <summary>
        /// Clears the current note's highlight if a note is current.
        /// </summary>
        private void UnhighlightNote()
            {
            if (_currentHighlightedNote != null)
                _currentHighlightedNote.Unhighlight();
            }

        /// <summary>
        /// Chooses Notey's closing line from the score: 7 right and 3 wrong gives "That was
        /// great!!! You got 7 out of 10!", while a 5 to 5 tie falls to "Good try!" with the
        /// tutoring hint. No attempts gives the start prompt.
        /// </summary>
        private void UpdateNoteysMessage()
            {
            if (_numCorrect + _numIncorrect > 0)
                {
                if (_numCorrect > _numIncorrect)
                    {
                    MusicTutorMainScreen.MakeNoteySpeak("That was great!!!\r\nYou got " + _numCorrect +
                                                        " out of " + (_numCorrect + _numIncorrect) + "!");
                    }
                else
                    {
                    MusicTutorMainScreen.MakeNoteySpeak("Good try!\r\nYou got " + _numCorrect +
                                                        " out of " + (_numCorrect + _numIncorrect) + "  Click on me for tutoring.");
                    }
                }
            else
                {
                MusicTutorMainScreen.MakeNoteySpeak("Press the start button when you're ready to begin the quiz.");
                }
            }

        /// <summary>
        /// Subscribes to the main screen's events, loads the piano keys and signature, draws the
        /// signature signs, loads the templates and hooks the note-timer event.
        /// </summary>
        private void UserControlLoaded(object sender, RoutedEventArgs e)
            {
            if (MusicTutorMainScreen != null)
                {
                // Loaded can fire more than once, so each handler here and below is removed
                // before it is added, and runs once per event.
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
                MusicTutorMainScreen.ShowBassNotesClicked -= MainScreen_ShowBassNotesClicked;
                MusicTutorMainScreen.ShowBassNotesClicked += MainScreen_ShowBassNotesClicked;
                MusicTutorMainScreen.ShowTrebleNotesClicked -= MainScreen_ShowTrebleNotesClicked;
                MusicTutorMainScreen.ShowTrebleNotesClicked += MainScreen_ShowTrebleNotesClicked;
                MusicTutorMainScreen.TutoringStarted -= MainScreen_TutoringStarted;
                MusicTutorMainScreen.TutoringStarted += MainScreen_TutoringStarted;
                MusicTutorMainScreen.TutoringStopped -= MainScreen_TutoringStopped;
                MusicTutorMainScreen.TutoringStopped += MainScreen_TutoringStopped;
                // Loads the current signature before the key and note setup below.
                LoadKeySignatureKeys(MusicTutorMainScreen.SelectedKeySignature);
                }
            
            // Must come before the signature-change call and LoadNotes, because both may highlight
            // keys through _allKeys.
            LoadAllKeys();
            // Called directly with a null args object so that the signature signs match the
            // current selection on load.
            MainScreen_KeySignatureChanged(this, null);

            // Builds _notes from the check boxes the main screen already has set.
            LoadNotes();

            // HighlightFinished is static and so shared by every Note; removing before adding
            // keeps this handler attached once.
            Note.HighlightFinished -= NoteHighlightFinished;
            Note.HighlightFinished += NoteHighlightFinished;
            }

        // when the noteAnimation is completed
        // nothing gets checked at the end of this method, because the note will still be highlighted, and needs feedback
        private void NoteHighlightFinished(object sender, EventArgs e)
            {
            // A red highlight that ends after the quiz has stopped advances nothing.
            if (MusicTutorMainScreen == null || MusicTutorMainScreen.SelectedRecognitionType != RecognitionType.ReadingAndPlaying || !MusicTutorMainScreen.Quizzing)
                {
                return;
                }

            // The count drops once for each answered note, after its feedback highlight has ended.
            DecrementNotesRemaining();  // this number of decremented notes can be viewed by user with labelNumRemaining
            // Clears the green and red keys and re-enables hover tracking before the next note is
            // shown.
            UnhighlightKey();
            UnhighlightNote();
            
            // After a wrong answer Notey gives the instruction again.
            if ( _lastQuizResult == QuizResult.Incorrect )
                {
                MusicTutorMainScreen.MakeNoteySpeak("Select the key that matches the highlighted note.");
                }

            // For a numbered quiz of 10, the tenth answer brings the count to 0 and the quiz
            // stops; the 30000 start used for other quiz types is not counted down here.
            if (MusicTutorMainScreen.NotesOrKeysRemaining > 0)
                {
                HighlightNote();
                }
            else
                {
                MusicTutorMainScreen.StopQuiz();
                }
            }

        /// <summary>
        /// Lights the show-keys link on hover, but not during a quiz, when the link does nothing.
        /// </summary>
        private void LabelDisplayKeysInSignatureMouseEnter(object sender, MouseEventArgs e)
            {
            if (MusicTutorMainScreen.Quizzing)
                return;

            labelDisplayKeysInSignature.Foreground = Brushes.LightBlue;
            lineUnderlineKeysLink.Stroke = Brushes.LightBlue;
            }

        /// <summary>
        /// Always goes back to white, so leaving the link clears the hover colour set above.
        /// </summary>
        private void LabelDisplayKeysInSignatureMouseLeave(object sender, MouseEventArgs e)
            {
            labelDisplayKeysInSignature.Foreground = Brushes.White;
            lineUnderlineKeysLink.Stroke = Brushes.White;
            }

        /// <summary>
        /// Toggles the piano highlight of every key that the loaded notes play in the current
        /// signature, and flips the link text. QuizStarted and TutoringStarted call it with null
        /// arguments to turn the display off.
        /// </summary>
        private void LabelDisplayKeysInSignatureMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
            {
            if (MusicTutorMainScreen.Quizzing)
                return;

            // The flag also tells LoadNotes and MainScreen_KeySignatureChanged to refresh the lit
            // keys.
            if (_keysInSignatureDisplayed)
                {
                UnhighlightAllKeys();
                labelDisplayKeysInSignature.Content = "Show Keys In Signature";
                _keysInSignatureDisplayed = false;
                }
            else
                {
                HighlightAllKeysInKeySignature();
                labelDisplayKeysInSignature.Content = "Hide Keys In Signature";
                _keysInSignatureDisplayed = true;
                }
            }

        /// <summary>
        /// Reloads _keySig from the main screen's selection and redraws the signature signs; runs
        /// on load and whenever the selection changes.
        /// </summary>
        private void MainScreen_KeySignatureChanged(object sender, EventArgs e)
            {
            if (MusicTutorMainScreen == null)
                return;

            // Unlike LoadKeySignatureKeys this always reloads, and the indexer throws for an
            // unknown name.
            _keySig = MusicTutorMainScreen.KeySignatures[MusicTutorMainScreen.SelectedKeySignature];

            DisplayKeySignatureSymbols();

            // While the signature's keys are shown, those of the old one are let go and those of
            // the new one lit, whichever screen is selected.
            if (_keysInSignatureDisplayed)
                {
                UnhighlightAllKeys();
                HighlightAllKeysInKeySignature();
                }
            }

        /// <summary>
        /// Moves to the next help page. Page 3 switches Next off, so the counter does not normally
        /// go past 3.
        /// </summary>
        private void MainScreen_NextHelpButtonClicked(object sender, EventArgs e)
            {
            if (MusicTutorMainScreen == null || MusicTutorMainScreen.SelectedRecognitionType != RecognitionType.ReadingAndPlaying)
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
            }

        /// <summary>
        /// Goes back one help page; going from 3 to 2 first undoes page 3's note moves.
        /// </summary>
        private void MainScreen_PreviousHelpButtonClicked(object sender, EventArgs e)
            {
            if (MusicTutorMainScreen == null || MusicTutorMainScreen.SelectedRecognitionType != RecognitionType.ReadingAndPlaying)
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
                // Reset must come before page 2 so that the moved notes are back in place and
                // shown.
                ResetNotesAndLabels();
                ShowHelpPage2();
                }
            }

        /// <summary>
        /// Builds a printable document with title, time, clefs, a two-slice pie chart and a score
        /// legend, then opens a print preview.
        /// </summary>
        private void MainScreen_PrinterButtonClicked(object sender, EventArgs e)
            {
            if (MusicTutorMainScreen == null || MusicTutorMainScreen.SelectedRecognitionType != RecognitionType.ReadingAndPlaying)
                {
                return;
                }

            // Wait cursor while the document is built and previewed; it goes back to the arrow
            // after PrintPreview returns.
            Cursor = Cursors.Wait;

            Section documentSection = new Section();
            Paragraph paragraph = new Paragraph();
            Run run = new Run("Reading and Playing Quiz Results") { FontSize = 28.0, FontWeight = FontWeights.Bold };
            paragraph.Inlines.Add(run);
            documentSection.Blocks.Add(paragraph);
            // Date and time as short strings in the current culture.
            documentSection.Blocks.Add(new Paragraph(new Run(DateTime.Now.ToShortDateString() + "  " + DateTime.Now.ToShortTimeString())));

            // With neither clef on, the else branch reports bass notes.
            if (MusicTutorMainScreen.ShowTrebleNotes && MusicTutorMainScreen.ShowBassNotes)
                {
                documentSection.Blocks.Add(new Paragraph(new Run("Treble and Bass Notes quizzed")));
                }
            else if (MusicTutorMainScreen.ShowTrebleNotes)
                {
                documentSection.Blocks.Add(new Paragraph(new Run("Treble Notes quizzed")));
                }
            else
                {
                documentSection.Blocks.Add(new Paragraph(new Run("Bass Notes quizzed")));
                }

            documentSection.Blocks.Add(new Paragraph(new LineBreak()));

            Paragraph paragraphPieChart = new Paragraph();

            // PlottedProperty names the PieChartData property whose value sizes each slice;
            // HoleSize 0.3 draws a ring.
            PiePlotter piePlotter = new PiePlotter
                                    {
                                        HoleSize = 0.3,
                                        Width = 350,
                                        Height = 350,
                                        PlottedProperty = "Results"
                                    };

            // Brush 0 (blue) is for correct answers and brush 1 (slate grey) for incorrect ones;
            // the legend squares below read the same brushes so they match the slices.
            IndexedColorSelector colorSelector = new IndexedColorSelector();
            colorSelector.SetBrushes(new Collection<Brush>
                                     {
                                         Brushes.Blue,
                                         Brushes.SlateGray
                                     });

            // One entry per slice, in the same order as the brushes.
            List<PieChartData> pieChartDataList = new List<PieChartData>();
            // With no answers, both slices get 0 and a fixed "0 %" text.
            if (_numCorrect + _numIncorrect == 0)  // to prevent dividing by zero
                {
                pieChartDataList.Add(new PieChartData
                                     {
                                         Text = "Correct",
                                         Results = _numCorrect,
                                         Percentage = "0 %"
                                     });
                pieChartDataList.Add(new PieChartData
                                     {
                                         Text = "Incorrect",
                                         Results = _numIncorrect,
                                         Percentage = "0 %"
                                     });
                }
            else
                {
                // The double cast forces real division: 7 right and 3 wrong give 0.7, which "P0"
                // shows as 70 % in the current culture's format.
                pieChartDataList.Add(new PieChartData
                                     {
                                         Text = "Correct",
                                         Results = _numCorrect,
                                         Percentage = (_numCorrect/(_numCorrect + (double) _numIncorrect)).ToString("P0", CultureInfo.CurrentCulture)
                                     });
                pieChartDataList.Add(new PieChartData
                                     {
                                         Text = "Incorrect",
                                         Results = _numIncorrect,
                                         Percentage = (_numIncorrect/(_numCorrect + (double) _numIncorrect)).ToString("P0", CultureInfo.CurrentCulture)
                                     });
                }

            piePlotter.ColorSelector = colorSelector;

            // The pie plotter reads its slices from its DataContext.
            piePlotter.DataContext = pieChartDataList;

            paragraphPieChart.Inlines.Add(piePlotter);
            
            documentSection.Blocks.Add(paragraphPieChart);

            Paragraph resultsParagraph = new Paragraph();
            resultsParagraph.Inlines.Add(new LineBreak());
            resultsParagraph.Inlines.Add(new LineBreak());

            // Reads _keySig without a check, so a signature must be loaded before printing.
            Run keySignatureRun = new Run("Key Signature: " + _keySig.SignatureName) { FontSize = 20.0 };
            resultsParagraph.Inlines.Add(keySignatureRun);
            resultsParagraph.Inlines.Add(new LineBreak());

            // Singular wording only for exactly one answer; zero reads "0 notes prompted:".
            Run totalRun = _numCorrect + _numIncorrect != 1
                        ? new Run((_numCorrect + _numIncorrect) + " notes prompted:") { FontSize = 20.0 }
                        : new Run("1 note prompted:") { FontSize = 20.0 };

            resultsParagraph.Inlines.Add(totalRun);
            resultsParagraph.Inlines.Add(new LineBreak());
            resultsParagraph.Inlines.Add(new LineBreak());

            // Legend square in the correct-slice colour.
            Rectangle correctRectangle = new Rectangle { Width = 20, Height = 20, Fill = colorSelector.Brushes[0] };
            resultsParagraph.Inlines.Add(correctRectangle);

            // "{0,3}" pads the count to three characters on the left, so 7 prints as "  7" and the
            // columns line up.
            Run correctRun = new Run("    Correct:    " + String.Format(CultureInfo.CurrentCulture, "{0,3}", _numCorrect))  { FontSize = 20.0 };
            resultsParagraph.Inlines.Add(correctRun);

            double fCorrectPercent;
            double fIncorrectPercent;
            // Same zero guard as the chart data, so an empty quiz prints 0 %.
            if (_numCorrect + _numIncorrect == 0) // divide by zero check
                {
                fCorrectPercent = 0;
                fIncorrectPercent = 0;
                }
            else
                {
                fCorrectPercent = (_numCorrect/(_numCorrect + (double) _numIncorrect));
                fIncorrectPercent = (_numIncorrect/(_numCorrect + (double) _numIncorrect));
                }

            // Percentages in bold after each count, in the same "P0" format as the chart.
            Run correctPercentRun = new Run("   " + fCorrectPercent.ToString("P0", CultureInfo.CurrentCulture)) { FontWeight = FontWeights.Bold, FontSize = 24.0};
            resultsParagraph.Inlines.Add(correctPercentRun);
            resultsParagraph.Inlines.Add(new LineBreak());

            Rectangle incorrectRectangle = new Rectangle { Width = 20, Height = 20, Fill = colorSelector.Brushes[1] };
            resultsParagraph.Inlines.Add(incorrectRectangle);

            Run incorrectRun = new Run("    Incorrect: " + String.Format(CultureInfo.CurrentCulture, "{0,3}", _numIncorrect)) { FontSize = 20.0 };
            resultsParagraph.Inlines.Add(incorrectRun);
            Run incorrectPercentRun = new Run("   " + fIncorrectPercent.ToString("P0", CultureInfo.CurrentCulture)) { FontWeight = FontWeights.Bold, FontSize = 24.0 };
            resultsParagraph.Inlines.Add(incorrectPercentRun);

            documentSection.Blocks.Add(resultsParagraph);

            // Wraps the section in a flow document with its own font and a 100-unit page margin
            // for the preview.
            FlowDocument flowDocument = new FlowDocument(documentSection)
                                        {
                                            FontFamily = new FontFamily("Segoe UI"),
                                            FontSize = 16,
                                            PagePadding = new Thickness(100)
                                        };

            // The main screen is passed as the owner of the preview.
            PrintHelper.PrintPreview(MusicTutorMainScreen, flowDocument);

            Cursor = Cursors.Arrow;
            }

        /// <summary>
        /// Starts a quiz: makes sure a clef is chosen, clears leftover highlights, sets the
        /// remaining count and score, and draws the first sheet.
        /// </summary>
        private void MainScreen_QuizStarted(object sender, EventArgs e)
            {
            if (MusicTutorMainScreen == null || MusicTutorMainScreen.SelectedRecognitionType != RecognitionType.ReadingAndPlaying)
                {
                return;
                }

            // With neither clef on, DisplayNotes would draw nothing, so treble is switched on.
            if (!MusicTutorMainScreen.ShowTrebleNotes && !MusicTutorMainScreen.ShowBassNotes)
                MusicTutorMainScreen.ShowTrebleNotes = true;

            // Turns off the signature-key display so that its lit keys do not look like answers.
            if ( _keysInSignatureDisplayed )
                LabelDisplayKeysInSignatureMouseLeftButtonUp(this, null);

            // Clears any green or red key left from the last quiz and re-enables hover tracking.
            UnhighlightKey();
            MusicTutorMainScreen.Quizzing = true;
            // A numbered quiz counts down from the chosen length; any other type gets 30000, which
            // NoteHighlightFinished never counts down, so that quiz runs until it is stopped.
            if ( MusicTutorMainScreen.SelectedQuizType == QuizType.Numbered )
                {
                MusicTutorMainScreen.NotesOrKeysRemaining = MusicTutorMainScreen.SelectedQuizLength;
                }
            else
                {
                MusicTutorMainScreen.NotesOrKeysRemaining = 30000;
                }
            MusicTutorMainScreen.labelNumRemaining.Visibility = Visibility.Visible;
            MusicTutorMainScreen.labelNumRemaining2.Visibility = Visibility.Visible;
            // Score reset before the first note is drawn, so the chart and printout cover only
            // this quiz.
            _numCorrect = 0;
            _numIncorrect = 0;

            // Draws the first sheet and highlights its first note.
            DisplayNotes();
            }

        /// <summary>
        /// Ends a quiz: clears the sheet and highlights, then reports the score through Notey and
        /// the main screen's pie chart.
        /// </summary>
        private void MainScreen_QuizStopped(object sender, EventArgs e)
            {
            // Runs before the screen check, so this sheet is cleared even when another recognition
            // type is selected.
            ClearNotes();

            if (MusicTutorMainScreen == null || MusicTutorMainScreen.SelectedRecognitionType != RecognitionType.ReadingAndPlaying)
                {
                return;
                }

            // Note first, then keys, so no red or green colour is left after the quiz.
            UnhighlightNote();
            UnhighlightKey();
            MusicTutorMainScreen.Quizzing = false;
            UpdateNoteysMessage();
            HideKeysRemainingLabels();
            // Hands the final score to the main screen's chart.
            MusicTutorMainScreen.RefreshPieChart(_numCorrect, _numIncorrect);
            }

        /// <summary>
        /// Toggling a clef reloads the templates; a quiz already running keeps its current sheet
        /// until DisplayNotes runs again.
        /// </summary>
        private void MainScreen_ShowBassNotesClicked(object sender, EventArgs e)
            {
            LoadNotes();
            }

        /// <summary>
        /// Same reload for the treble check box.
        /// </summary>
        private void MainScreen_ShowTrebleNotesClicked(object sender, EventArgs e)
            {
            LoadNotes();
            }

        /// <summary>
        /// Switches to tutoring: hides the staff, raises and dims the piano, and opens help page 1.
        /// </summary>
        private void MainScreen_TutoringStarted(object sender, EventArgs e)
            {
            if (MusicTutorMainScreen == null || MusicTutorMainScreen.SelectedRecognitionType != RecognitionType.ReadingAndPlaying)
                {
                return;
                }

            // The piano is moved to top 25 and dimmed to 0.3; TutoringStopped restores 150 and
            // full opacity.
            Music.Visibility = Visibility.Hidden;
            Canvas.SetTop(GrandPiano, 25);
            PianoCanvas.Opacity = 0.3;

            // Turns off the signature-key display so the tutoring view starts with no lit keys.
            if (_keysInSignatureDisplayed)
                LabelDisplayKeysInSignatureMouseLeftButtonUp(this, null);

            // Always starts at page 1, whichever page was open last time.
            _currentHelpPage = 1;
            ShowHelpPage1();
            }

        /// <summary>
        /// Leaves tutoring: undoes page 3's moves, collapses every tutoring element, and restores
        /// the staff and piano.
        /// </summary>
        private void MainScreen_TutoringStopped(object sender, EventArgs e)
            {
            if (MusicTutorMainScreen == null || MusicTutorMainScreen.SelectedRecognitionType != RecognitionType.ReadingAndPlaying)
                {
                return;
                }

            // Must run before the collapse below so that moved notes return to their places; it
            // does nothing when page 3 was not shown.
            ResetNotesAndLabels();

            foreach (Label label in _tutoringLabels)
                {
                label.Visibility = Visibility.Collapsed;
                }

            foreach (Path path in _tutoringLines)
                {
                path.Visibility = Visibility.Collapsed;
                }

            foreach (UserControl note in _tutoringNotes)
                {
                note.Visibility = Visibility.Collapsed;
                }

            // Restores the layout that TutoringStarted changed.
            Music.Visibility = Visibility.Visible;
            Canvas.SetTop(GrandPiano, 150);
            PianoCanvas.Opacity = 1;
            UnhighlightAllKeys();

            MusicTutorMainScreen.MakeNoteySpeak("Press the start button when you're ready to begin the quiz.");
            }

        /// <summary>
        /// Each time the control becomes visible, Notey gives the start prompt and the intro
        /// animation plays.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
            {
            if (IsVisible)
                {
                if (MusicTutorMainScreen != null)
                    {
                    MusicTutorMainScreen.MakeNoteySpeak("Press the start button when you're ready to begin the quiz.");
                    }

                // FindResource throws if no "StoryboardIntro" resource is found.
                Storyboard sb = (Storyboard)FindResource("StoryboardIntro");
                BeginStoryboard(sb);
                }
            }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Hit-test callback that gathers every visual under the point.
        /// </summary>
        public HitTestResultBehavior MyHitTestResult(HitTestResult result)
            {
            // A null result ends the hit test.
            if (result == null)
                {
                return HitTestResultBehavior.Stop;
                }

            // Continue lets WPF report lower visuals too, so a key part under another element is
            // still found; WPF reports hits topmost first.
            _hitResultsList.Add(result.VisualHit);
            return HitTestResultBehavior.Continue;
            }

        /// <summary>
        /// Tracks which piano key is under the pointer during a quiz and colours it dark blue,
        /// releasing the previous key when the pointer leaves it.
        /// </summary>
        private void UserControl_MouseMove(object sender, MouseEventArgs e)
            {
            // No tracking outside a quiz, or while the green and red feedback is showing, so that
            // feedback stays until the note's timer ends.
            if (!MusicTutorMainScreen.Quizzing || _displayingCorrectKey)
                {
                return;
                }

            // Retrieve the coordinate of the mouse position.
            Point pt = e.GetPosition(sender as UIElement);

            // Clear the contents of the list used for hit test results.
            _hitResultsList.Clear();
            
            // Perform the hit test against a given portion of the visual object tree.
            HitTestParameters parameters = new PointHitTestParameters(pt);
            // Fills _hitResultsList through MyHitTestResult.
            VisualTreeHelper.HitTest(this, null, MyHitTestResult, parameters);

            // Kept so the previous key can be released after the new one is found.
            Key tempHighlightedKey = _currentHighlightedKey;
            // Let go of the previous key unless the pointer is still over its top path's shape. A
            // highlighted black key's named top path is off the piano, and its unnamed highlight,
            // which shares that shape, keeps it current. Any other place lets it go.
            if (tempHighlightedKey == null || !_hitResultsList.OfType<Path>().Any(p => p.Data == tempHighlightedKey.PathTop.Data))
                _currentHighlightedKey = null;
            // The first hit whose name maps to a key wins; unnamed visuals have an empty name and
            // are skipped by the length check.
            foreach ( object o in _hitResultsList )
                {
                // Assumes every hit is a DependencyObject; the name is read through
                // FrameworkElement's NameProperty.
                string s = ((DependencyObject) o).GetValue(NameProperty).ToString();
                if ( s.Length >= 2 )
                    {
                    // White key parts are matched on their first two characters, so "C1_Top" maps
                    // to "C1". This check has no Reflection exclusion, so a name like
                    // "C1_Reflection" also maps to "C1".
                    if (_allKeys.ContainsKey(s.Substring(0, 2)))
                        {
                        _currentHighlightedKey = _allKeys[s.Substring(0, 2)];
                        _currentHighlightedKey.Highlight(Colors.DarkBlue, false);
                        break;
                        }

                    // Black key parts are matched on four characters, such as "Bb_2"; their
                    // reflection paths are excluded here.
                    if (s.Length >= 4 && !s.Contains("Reflection") && _allKeys.ContainsKey(s.Substring(0, 4)))
                        {
                        _currentHighlightedKey = _allKeys[s.Substring(0, 4)];
                        _currentHighlightedKey.Highlight(Colors.DarkBlue, false);
                        break;
                        }
                    }
                }
            // The previous key is cleared only when the pointer has moved to a different key or off
            // this one. Staying on one key's named parts re-highlights it on every move.
            if (tempHighlightedKey != null && tempHighlightedKey != _currentHighlightedKey)
                tempHighlightedKey.Unhighlight();
            }

        /// <summary>
        /// Takes a click as an answer only during a quiz, with a key under the pointer, and when no
        /// earlier answer is still being checked.
        /// </summary>
        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
            {
            // IsCheckingKeyOrNote blocks repeat clicks until HighlightNote clears it for the next
            // note.
            if (MusicTutorMainScreen == null || MusicTutorMainScreen.IsCheckingKeyOrNote || !MusicTutorMainScreen.Quizzing || _currentHighlightedKey == null)
                {
                return;
                }

            // Set before CheckNote, so clicks during its sounds and feedback are ignored.
            MusicTutorMainScreen.IsCheckingKeyOrNote = true;
            CheckNote();
            // Sends the new counts to the main screen's chart, incorrect first.
            MusicTutorMainScreen.UpdateChart(_numIncorrect, _numCorrect);
            }
        #endregion

        #region dispose

        /// <summary>
        /// Disposes the 29 template notes; the copies that DisplayNote puts on the sheet are not
        /// disposed here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
            {
            // The finalizer path has nothing to release, so only an explicit Dispose call goes on.
            if (!disposing)
                {
                return;
                }

            // The same 29 template fields declared above, one call each.
            _noteABass.Dispose();
            _noteABassLow.Dispose();
            _noteATreble.Dispose();
            _noteATrebleHigh.Dispose();
            _noteBBass.Dispose();
            _noteBBassLow.Dispose();
            _noteBTreble.Dispose();
            _noteBTrebleHigh.Dispose();
            _noteCBass.Dispose();
            _noteCBassLow.Dispose();
            _noteCTreble.Dispose();
            _noteCTrebleHigh.Dispose();
            _noteDBass.Dispose();
            _noteDBassLow.Dispose();
            _noteDTreble.Dispose();
            _noteDTrebleHigh.Dispose();
            _noteEBass.Dispose();
            _noteEBassLow.Dispose();
            _noteETreble.Dispose();
            _noteETrebleHigh.Dispose();
            _noteFBass.Dispose();
            _noteFBassLow.Dispose();
            _noteFTreble.Dispose();
            _noteFTrebleHigh.Dispose();
            _noteGBass.Dispose();
            _noteGBassLow.Dispose();
            _noteGTreble.Dispose();
            _noteGTrebleHigh.Dispose();
            _noteMiddleC.Dispose();
            }

        /// <summary>
        /// Standard dispose entry point: runs the managed cleanup and then skips finalization.
        /// </summary>
        public void Dispose()
            {
            Dispose(true);
            GC.SuppressFinalize(this);
            }

        #endregion
        }
    }
