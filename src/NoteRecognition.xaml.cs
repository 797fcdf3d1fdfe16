/*
 * Runs a note-naming quiz on a two-staff canvas: it shows up to 16 random notes per clef,
 * highlights one at a time, checks the clicked note name against it, and keeps correct and
 * incorrect counts that feed the main screen's chart, its spoken messages and a printable results
 * page. Template notes in _notes (keys 0–14 treble, 15–28 bass) are copied into display notes by
 * DisplayNote, and the canvas position of each copy is kept in _selectedNoteIndexes so
 * HighlightNote can find the control and its Tag again. Answers flow from
 * LabelNoteSelectionMouseLeftButtonUp to CheckNote, and the next note comes from
 * NoteHighlightFinished calling HighlightNote, which draws a fresh batch once the current one is
 * used up. Main screen events hooked in UserControl_Loaded drive quiz start and stop, key
 * signature changes, clef choice, printing and a fourteen-page tutoring walkthrough, so
 * MusicTutorMainScreen must be set before the control loads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using MPCWpfControlLibrary.PieChart;
using MPCWpfControlLibrary.PieChart.MyMusicTutor;

namespace MyMusicTutor
{
	public partial class NoteRecognition : IDisposable
	{
		/// <summary>
		/// Canvas Y positions of the notes that need short lines above or below the staff; the same
		/// values are passed to the Note constructors below and compared in
		/// ShowUpperOrLowerShortLines, so a change here must stay in step with both.
		/// </summary>
		private const int HighTrebleCPos = 39;
		private const int HighTrebleBPos = 49;
		private const int HighTrebleAPos = 59;
		private const int LowBassC = 285;
		private const int LowBassD = 275;
		private const int LowBassE = 265;
		private const int MiddleCPos = 132;

		/// <summary>
		/// All 28 key signature accidentals, treble and bass copies; DisplayKeySignatureSymbols
		/// collapses every one before showing the set for the current key.
		/// </summary>
		private readonly Image[] _allSymbols;
		/// <summary>
		/// Each key's array lists its treble accidentals in order, then the same accidentals on the
		/// bass staff, and each sharp or flat key adds one symbol per staff to the previous key's
		/// set.
		/// </summary>
		private readonly Image[] _gMajorSymbols;
		private readonly Image[] _dMajorSymbols;
		private readonly Image[] _aMajorSymbols;
		private readonly Image[] _eMajorSymbols;
		private readonly Image[] _bMajorSymbols;
		private readonly Image[] _fSharpMajorSymbols;
		private readonly Image[] _cSharpMajorSymbols;
		private readonly Image[] _fMajorSymbols;
		private readonly Image[] _bbMajorSymbols;
		private readonly Image[] _ebMajorSymbols;
		private readonly Image[] _abMajorSymbols;
		private readonly Image[] _dbMajorSymbols;
		private readonly Image[] _gbMajorSymbols;
		private readonly Image[] _cbMajorSymbols;

		/// <summary>
		/// The display copy now waiting for an answer, read from the Tag of
		/// _currentHighlightNoteControl; CheckNote, TurnNoteOff, TurnNoteRed and UnhighlightNote
		/// all act on it.
		/// </summary>
		private Note _currentHighlightedNote;
		private UserControl _currentHighlightNoteControl;
		private KeySignature _keySig;
		private QuizResult _lastQuizResult;
		/// <summary>
		/// Counts displayed notes whose name is one of the key's sharps or flats; when it reaches
		/// _naturalInterval that note is shown as natural and the count starts again from zero.
		/// </summary>
		private int _naturalIntervalCounter;
		/// <summary>
		/// Template notes keyed 0–14 for treble and 15–28 for bass, filled by LoadNotes for the
		/// clefs currently shown; RandomlySelect*Notes index straight into this, so the matching
		/// range must be loaded before a quiz draws notes.
		/// </summary>
		private readonly Dictionary<int, Note> _notes;
		private readonly List<Label> _noteSelectionLabels;
		private int _numCorrect;
		private int _numIncorrect;

		/// <summary>
		/// Template notes: the control name sets stem direction (PointsDownward), the third
		/// argument is the piano key name, the boolean marks treble staff, and the last value is
		/// the canvas Y position. The X of 0 is replaced per column by SetNotePosition on each
		/// display copy.
		/// </summary>
		private readonly Note _noteCTrebleHigh = new Note("ucMusicNoteDown", "C", "C5", true, 0, HighTrebleCPos);
		private readonly Note _noteBTrebleHigh = new Note("ucMusicNoteDown", "B", "B4", true, 0, HighTrebleBPos);
		private readonly Note _noteATrebleHigh = new Note("ucMusicNoteDown", "A", "A4", true, 0, HighTrebleAPos);
		private readonly Note _noteGTrebleHigh = new Note("ucMusicNoteDown", "G", "G4", true, 0, 69);
		private readonly Note _noteFTrebleHigh = new Note("ucMusicNoteDown", "F", "F4", true, 0, 79);
		private readonly Note _noteETrebleHigh = new Note("ucMusicNoteDown", "E", "E4", true, 0, 89);
		private readonly Note _noteDTrebleHigh = new Note("ucMusicNoteDown", "D", "D4", true, 0, 99);
		private readonly Note _noteCTreble = new Note("ucMusicNoteDown", "C", "C4", true, 0, 109);

		private readonly Note _noteBTreble = new Note("ucMusicNoteUp", "B", "B3", true, 0, 57);
		private readonly Note _noteATreble = new Note("ucMusicNoteUp", "A", "A3", true, 0, 67);
		private readonly Note _noteGTreble = new Note("ucMusicNoteUp", "G", "G3", true, 0, 77);
		private readonly Note _noteFTreble = new Note("ucMusicNoteUp", "F", "F3", true, 0, 87);
		private readonly Note _noteETreble = new Note("ucMusicNoteUp", "E", "E3", true, 0, 97);
		private readonly Note _noteDTreble = new Note("ucMusicNoteUp", "D", "D3", true, 0, 108);
		private readonly Note _noteMiddleC = new Note("ucMusicNoteUp", "C", "C3", true, 0, MiddleCPos);

		private readonly Note _noteBBass = new Note("ucMusicNoteDown", "B", "B2", false, 0, 217);
		private readonly Note _noteABass = new Note("ucMusicNoteDown", "A", "A2", false, 0, 227);
		private readonly Note _noteGBass = new Note("ucMusicNoteDown", "G", "G2", false, 0, 237);
		private readonly Note _noteFBass = new Note("ucMusicNoteDown", "F", "F2", false, 0, 247);
		private readonly Note _noteEBass = new Note("ucMusicNoteDown", "E", "E2", false, 0, 257);
		private readonly Note _noteDBass = new Note("ucMusicNoteUp", "D", "D2", false, 0, 205);
		private readonly Note _noteCBass = new Note("ucMusicNoteUp", "C", "C2", false, 0, 215);

		private readonly Note _noteBBassLow = new Note("ucMusicNoteUp", "B", "B1", false, 0, 225);
		private readonly Note _noteABassLow = new Note("ucMusicNoteUp", "A", "A1", false, 0, 235);
		private readonly Note _noteGBassLow = new Note("ucMusicNoteUp", "G", "G1", false, 0, 245);
		private readonly Note _noteFBassLow = new Note("ucMusicNoteUp", "F", "F1", false, 0, 256);
		private readonly Note _noteEBassLow = new Note("ucMusicNoteUp", "E", "E1", false, 0, LowBassE);
		private readonly Note _noteDBassLow = new Note("ucMusicNoteUp", "D", "D1", false, 0, LowBassD);
		private readonly Note _noteCBassLow = new Note("ucMusicNoteUp", "C", "C1", false, 0, LowBassC);
		/// <summary>
		/// Short staff lines, one Path per note column 0–15, turned on per column by
		/// ShowUpperOrLowerShortLines and collapsed again by ClearNotes.
		/// </summary>
		private readonly Dictionary<int, Path> _aTrebleLines = new Dictionary<int, Path>();
		private readonly Dictionary<int, Path> _cBassLines = new Dictionary<int, Path>();
		private readonly Dictionary<int, Path> _cTrebleLines = new Dictionary<int, Path>();
		/// <summary>
		/// Tutoring page from 1 to 14, moved by the Next and Previous help handlers and reset to 1
		/// when tutoring starts.
		/// </summary>
		private int _currentHelpPage = 1;
		/// <summary>
		/// Position in _selectedNoteIndexes of the highlighted note, or -1 before the first of a
		/// batch; sequential order increments it, so -1 makes the first call land on 0.
		/// </summary>
		private int _currentHighlightedNoteIndex = -1;
		private readonly Dictionary<int, Path> _eBassLines = new Dictionary<int, Path>();

		/// <summary>
		/// Positions in _selectedNoteIndexes already highlighted in random order, so each note of a
		/// batch is asked once before a new batch is drawn.
		/// </summary>
		private readonly List<int> _highlightedNoteIndexes = new List<int>();

		/// <summary>
		/// Every this-many-th sharp or flat note is shown as a natural; the constructor adds a
		/// value taken from the clock to the base of 10.
		/// </summary>
		private readonly int _naturalInterval = 10;
		/// <summary>
		/// Natural symbols per note column 0–15, one set per staff, placed by DisplayNaturalSymbol.
		/// </summary>
		private readonly Dictionary<int, Image> _naturalSymbols = new Dictionary<int, Image>();
		private readonly Dictionary<int, Image> _naturalBassSymbols = new Dictionary<int, Image>();
		/// <summary>
		/// Indexes into canvasControl.Children of the note controls shown in this batch, in the
		/// order they were added: treble notes first, then bass.
		/// </summary>
		private readonly List<int> _selectedNoteIndexes = new List<int>();
		private readonly Dictionary<int, Path> _middleLines = new Dictionary<int, Path>();

		/// <summary>
		/// _notes is created before InitializeComponent because the XAML load can raise events such
		/// as Loaded and IsVisibleChanged that reach LoadNotes.
		/// </summary>
		public NoteRecognition()
		{
			_notes = new Dictionary<int, Note>();
			InitializeComponent();

			// Adds 0–30 to the base interval: seconds 0–30 add themselves and 31–59 add seconds
			// minus 30. At second 45 the interval becomes 10 + 15 = 25, at second 12 it becomes
			// 22, so it ranges over 10–40.
			int currentSecond = DateTime.Now.Second;
			if (currentSecond > 30) {
				_naturalInterval += currentSecond - 30;
			} else {
				_naturalInterval += currentSecond;
			}

			// The answer labels; their Content text is compared with the note's expected name in
			// CheckNote, and they are shown only during a quiz.
			_noteSelectionLabels = new List<Label>
			{
				labelA, labelAb, labelAsharp,
				labelB, labelBb, labelBsharp,
				labelC, labelCb, labelCsharp,
				labelD, labelDb, labelDsharp,
				labelE, labelEb, labelEsharp,
				labelF, labelFb, labelFsharp,
				labelG, labelGb, labelGsharp
			};

			// All lists below are built after InitializeComponent, because the named XAML elements
			// are null before it runs.
			_allSymbols = new[]
			{ 
				FSharp, CSharp, GSharp, DSharp, ASharp, ESharp, BSharp,
				FSharp_Bass, CSharp_Bass, GSharp_Bass, DSharp_Bass, ASharp_Bass, ESharp_Bass, BSharp_Bass,
				Bb, Eb, Ab, Db, Gb, Cb, Fb,
				Bb_Bass, Eb_Bass, Ab_Bass, Db_Bass, Gb_Bass, Cb_Bass, Fb_Bass
			 };

			_gMajorSymbols = new[] { FSharp, FSharp_Bass };
			_dMajorSymbols = new[] { FSharp, CSharp, FSharp_Bass, CSharp_Bass };
			_aMajorSymbols = new[] { FSharp, CSharp, GSharp, FSharp_Bass, CSharp_Bass, GSharp_Bass };
			_eMajorSymbols = new[] { FSharp, CSharp, GSharp, DSharp, FSharp_Bass, CSharp_Bass, GSharp_Bass, DSharp_Bass };
			_bMajorSymbols = new[] { FSharp, CSharp, GSharp, DSharp, ASharp, FSharp_Bass, CSharp_Bass, GSharp_Bass, DSharp_Bass, ASharp_Bass };
			_fSharpMajorSymbols = new[] { FSharp, CSharp, GSharp, DSharp, ASharp, ESharp, FSharp_Bass, CSharp_Bass, GSharp_Bass, DSharp_Bass, ASharp_Bass, ESharp_Bass };
			_cSharpMajorSymbols = new[] { FSharp, CSharp, GSharp, DSharp, ASharp, ESharp, BSharp, FSharp_Bass, CSharp_Bass, GSharp_Bass, DSharp_Bass, ASharp_Bass, ESharp_Bass, BSharp_Bass };
			_fMajorSymbols = new[] { Bb, Bb_Bass };
			_bbMajorSymbols = new[] { Bb, Eb, Bb_Bass, Eb_Bass };
			_ebMajorSymbols = new[] { Bb, Eb, Ab, Bb_Bass, Eb_Bass, Ab_Bass };
			_abMajorSymbols = new[] { Bb, Eb, Ab, Db, Bb_Bass, Eb_Bass, Ab_Bass, Db_Bass };
			_dbMajorSymbols = new[] { Bb, Eb, Ab, Db, Gb, Bb_Bass, Eb_Bass, Ab_Bass, Db_Bass, Gb_Bass };
			_gbMajorSymbols = new[] { Bb, Eb, Ab, Db, Gb, Cb, Bb_Bass, Eb_Bass, Ab_Bass, Db_Bass, Gb_Bass, Cb_Bass };
			_cbMajorSymbols = new[] { Bb, Eb, Ab, Db, Gb, Cb, Fb, Bb_Bass, Eb_Bass, Ab_Bass, Db_Bass, Gb_Bass, Cb_Bass, Fb_Bass };

			// Each staff-line and natural-symbol dictionary is keyed by note column 0–15, the same
			// column number SetNotePosition uses for X, so a note and its extra marks line up.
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
		}

		public MainScreen MusicTutorMainScreen { get; set; }

		#region Private Methods

		/// <summary>
		/// The expected answer depends on the key signature, so the same staff note can demand
		/// different text in different keys or when shown as natural. A right answer turns the note
		/// off, a wrong one flashes it red with the second argument set to true; the main screen's
		/// sounds and messages follow the same branch.
		/// </summary>
		private void CheckNote(string strSelectedNote)
		{
			string strAnswer = _currentHighlightedNote.GetNoteNameWithSymbol(_keySig);
			if (strSelectedNote == strAnswer) {				
				_lastQuizResult = QuizResult.Correct;
				_numCorrect++;
				MusicTutorMainScreen.PlayCorrectSound();
				MusicTutorMainScreen.MakeNoteySpeakCorrectPhrase();
				TurnNoteOff();
			} else {
				_lastQuizResult = QuizResult.Incorrect;
				_numIncorrect++;
				MusicTutorMainScreen.PlayIncorrectSound();
				MusicTutorMainScreen.MakeNoteySpeakIncorrectPhrase(strAnswer);
				TurnNoteRed();
			}
		}

		/// <summary>
		/// Walks the children from the end so removing one does not shift the children still to be
		/// visited. Note controls are removed, while short lines and natural symbols are only
		/// collapsed because they belong to the XAML and are reused.
		/// </summary>
		private void ClearNotes()
		{
			for (int i = canvasControl.Children.Count - 1; i > -1; i--)
			{
				UIElement element = canvasControl.Children[i];
				Type type = element.GetType();
				if (type == typeof(MusicNoteDown) || type == typeof(MusicNoteUp))
				{
					canvasControl.Children.Remove(element);
				}
				else if (type == typeof(Path))
				{
					// Only the short-line Paths are matched by name prefix; other Paths on the
					// canvas keep their visibility.
					if (((Path) element).Name.StartsWith("MiddleCLine") || ((Path) element).Name.StartsWith("EBassLine") || ((Path) element).Name.StartsWith("CBassLine") || ((Path) element).Name.StartsWith("ATrebleLine") || ((Path) element).Name.StartsWith("CTrebleLine")) {
						element.Visibility = Visibility.Collapsed;
					}
				}
			}

			for (int iCount = 0; iCount < 16; iCount++) {
				_naturalSymbols[iCount].Visibility = Visibility.Collapsed;
				_naturalBassSymbols[iCount].Visibility = Visibility.Collapsed;
			}

			// Resetting these lists and the index to -1 makes the next HighlightNote start a new
			// batch from its first note.
			_selectedNoteIndexes.Clear();
			_highlightedNoteIndexes.Clear();
			_currentHighlightedNoteIndex = -1;
		}

		/// <summary>
		/// Only numbered quizzes count down; other quiz types keep the value set at quiz start.
		/// </summary>
		private void DecrementNotesRemaining()
		{
			if (MusicTutorMainScreen.SelectedQuizType == QuizType.Numbered) {
				MusicTutorMainScreen.NotesOrKeysRemaining--;
			}
		}

		/// <summary>
		/// Public so the main screen can redraw the accidentals. A signature name not matched
		/// below, such as "C", leaves the empty array in place, so every symbol stays collapsed.
		/// </summary>
		public void DisplayKeySignatureSymbols()
		{
			if (_keySig == null) {
				return;
			}

			foreach (Image symbol in _allSymbols) {
				symbol.Visibility = Visibility.Collapsed;
			}

			Image[] symbols = new Image[0];
			string signature = _keySig.SignatureName;
			if (signature == "G")
			{
				symbols = _gMajorSymbols;
			}
			else if (signature == "D")
			{
				symbols = _dMajorSymbols;
			}
			else if (signature == "A")
			{
				symbols = _aMajorSymbols;
			}
			else if (signature == "E")
			{
				symbols = _eMajorSymbols;
			}
			else if (signature == "B")
			{
				symbols = _bMajorSymbols;
			}
			else if (signature == "F#")
			{
				symbols = _fSharpMajorSymbols;
			}
			else if (signature == "C#")
			{
				symbols = _cSharpMajorSymbols;
			}
			else if (signature == "F")
			{
				symbols = _fMajorSymbols;
			}
			else if (signature == "Bb")
			{
				symbols = _bbMajorSymbols;
			}
			else if (signature == "Eb")
			{
				symbols = _ebMajorSymbols;
			}
			else if (signature == "Ab")
			{
				symbols = _abMajorSymbols;
			}
			else if (signature == "Db")
			{
				symbols = _dbMajorSymbols;
			}
			else if (signature == "Gb")
			{
				symbols = _gbMajorSymbols;
			}
			else if (signature == "Cb")
			{
				symbols = _cbMajorSymbols;
			}

			foreach (Image symbol in symbols) {
				symbol.Visibility = Visibility.Visible;
			}
		}

		/// <summary>
		/// Only notes whose name is in the key's sharp or flat list advance the counter. With an
		/// interval of 25, the 25th such note displayed is marked natural and gets a symbol at its
		/// column, and the counter restarts. The symbol goes 10 above the note's Y for downward
		/// stems and 50 below it for upward ones; the counter carries over between batches and
		/// quizzes.
		/// </summary>
		private void DisplayNaturalSymbol(Note note, int iNumNote)
		{
			if (_keySig == null) {
				return;
			}

			if (_keySig.SharpOrFlatKeys.Contains(note.NoteName)) {
				_naturalIntervalCounter++;
				if (_naturalIntervalCounter == _naturalInterval) {
					_naturalIntervalCounter = 0;
					note.IsNatural = true;
					if (note.IsTrebleNote) {
						_naturalSymbols[iNumNote].Visibility = Visibility.Visible;
						if (note.PointsDownward) {
							Canvas.SetTop(_naturalSymbols[iNumNote], note.YPosition - 10);
						} else {
							Canvas.SetTop(_naturalSymbols[iNumNote], note.YPosition + 50);
						}
					} else {
						_naturalBassSymbols[iNumNote].Visibility = Visibility.Visible;
						if (note.PointsDownward) {
							Canvas.SetTop(_naturalBassSymbols[iNumNote], note.YPosition - 10);
						} else {
							Canvas.SetTop(_naturalBassSymbols[iNumNote], note.YPosition + 50);
						}
					}
				} else {
					note.IsNatural = false;
				}
			}
		}

		/// <summary>
		/// iNumNote is the column 0–15; treble and bass notes of the same batch share column
		/// numbers and differ only by staff.
		/// </summary>
		private void DisplayNote(Note note, int iNumNote)
		{
			if (note == null) {
				return;
			}

			// A fresh Note is built from the template, so SetNotePosition and IsNatural change
			// this instance and leave the shared entries in _notes untouched. The note is later
			// found again through the control's Tag and highlighted, so it is not disposed here:
			// a disposed note's timer could not time its red highlight.
			var dispNote = new Note(note.MusicNoteControlName, note.NoteName, note.CorrespondingPianoKeyName, note.IsTrebleNote, note.XPosition, note.YPosition);
			// Canvas.Children.Add returns the child's index, which is what HighlightNote later
			// uses to find this control, so children must not be inserted or removed ahead of it
			// while the batch is live.
			_selectedNoteIndexes.Add(canvasControl.Children.Add(dispNote.MusicNoteControl));
			SetNotePosition(dispNote, iNumNote);
			dispNote.MusicNoteControl.Tag = dispNote;
			// The template can be passed here because its Y position and stem direction are the
			// same as the copy's.
			ShowUpperOrLowerShortLines(note, iNumNote);
			DisplayNaturalSymbol(dispNote, iNumNote);
		}

		/// <summary>
		/// The treble count is taken first; when both clefs show, it gets half of what remains, and
		/// bass gets what is left after the treble notes. With 10 remaining: treble min(16, 5) = 5,
		/// bass min(16, 10 − 5) = 5. With 40 remaining: treble 16, bass min(16, 24) = 16. With only
		/// bass shown, the treble call does nothing and bass takes min(16, remaining).
		/// </summary>
		private void DisplayNotes()
		{
			ClearNotes();
			int notesToDisplay;
			if (MusicTutorMainScreen.ShowTrebleNotes && MusicTutorMainScreen.ShowBassNotes)
			{
				notesToDisplay = Math.Min(16, MusicTutorMainScreen.NotesOrKeysRemaining / 2);
			}
			else
			{
				notesToDisplay = Math.Min(16, MusicTutorMainScreen.NotesOrKeysRemaining);
			}
			RandomlySelectTrebleNotes(notesToDisplay);

			notesToDisplay = Math.Min(16, MusicTutorMainScreen.NotesOrKeysRemaining - _selectedNoteIndexes.Count);
			RandomlySelectBassNotes(notesToDisplay);

			// Highlights the first note of the new batch; ClearNotes has reset the index to -1.
			HighlightNote();
		}

		private void HideKeysRemainingLabels()
		{
			MusicTutorMainScreen.labelNumRemaining.Visibility =
				MusicTutorMainScreen.labelNumRemaining2.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Sequential order moves to the next position; random order draws positions until it finds
		/// one not yet used. When the batch is used up, DisplayNotes draws a new batch, which calls
		/// back here for its first note, and this call returns at once. Clearing
		/// IsCheckingKeyOrNote re-enables the answer labels that
		/// LabelNoteSelectionMouseLeftButtonUp blocked.
		/// </summary>
		private void HighlightNote()
		{
			if (MusicTutorMainScreen.NotesOrderType == OrderType.Sequentially) {
				_currentHighlightedNoteIndex++;
				if (_currentHighlightedNoteIndex < _selectedNoteIndexes.Count) {
					_currentHighlightNoteControl = (UserControl) canvasControl.Children[_selectedNoteIndexes[_currentHighlightedNoteIndex]];
					_currentHighlightedNote = (Note) _currentHighlightNoteControl.Tag;
					_currentHighlightedNote.Highlight(Colors.DarkBlue, false);

				} else {
					DisplayNotes();
					return;
				}
			} else {
				if (_highlightedNoteIndexes.Count == _selectedNoteIndexes.Count) {
					DisplayNotes();
					return;
				}

				do {
					_currentHighlightedNoteIndex = MusicTutorMainScreen.RandomNumber.Next(_selectedNoteIndexes.Count);
				} while (_highlightedNoteIndexes.Contains(_currentHighlightedNoteIndex));

				_highlightedNoteIndexes.Add(_currentHighlightedNoteIndex);
				_currentHighlightNoteControl = (UserControl) canvasControl.Children[_selectedNoteIndexes[_currentHighlightedNoteIndex]];
				_currentHighlightedNote = (Note) _currentHighlightNoteControl.Tag;
				_currentHighlightedNote.Highlight(Colors.DarkBlue, false);
			}

			if (MusicTutorMainScreen != null) {
				MusicTutorMainScreen.IsCheckingKeyOrNote = false;
			}
		}

		/// <summary>
		/// Rebuilds the template map from the current clef choices, so a clef toggled off has no
		/// keys here and its notes cannot be drawn.
		/// </summary>
		private void LoadNotes()
		{
			_notes.Clear();
			if (MusicTutorMainScreen == null) {
				return;
			}

			if (MusicTutorMainScreen.ShowTrebleNotes) {
				LoadTrebleNotes();
			}

			if (MusicTutorMainScreen.ShowBassNotes) {
				LoadBassNotes();
			}
		}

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

		#region Note Selection

		/// <summary>
		/// Random.Next has an exclusive upper bound, so 15–28 covers all 14 bass keys; the same
		/// note may be drawn more than once, each time as its own copy.
		/// </summary>
		private void RandomlySelectBassNotes(int numNotesToGenerate)
		{
			if (MusicTutorMainScreen.ShowBassNotes) {
				for (int i = 0; i < numNotesToGenerate; i++) {
					int notePosition = MusicTutorMainScreen.RandomNumber.Next(15, 29);
					DisplayNote(_notes[notePosition], i);
				}
			}
		}

		/// <summary>
		/// Next(0, 15) yields 0–14, the 15 treble keys.
		/// </summary>
		private void RandomlySelectTrebleNotes(int numNotesToGenerate)
		{
			if (!MusicTutorMainScreen.ShowTrebleNotes) {
				return;
			}

			for (int i = 0; i < numNotesToGenerate; i++) {
				int notePosition = MusicTutorMainScreen.RandomNumber.Next(0, 15);
				DisplayNote(_notes[notePosition], i);
			}
		}

		/// <summary>
		/// Columns are 47 apart starting at 275, and down-stem notes sit one unit further right:
		/// column 3 gives 275 + 141 = 416, or 417 for a downward stem. XPosition is read back so
		/// the note's stored X matches where it was placed.
		/// </summary>
		private static void SetNotePosition(Note note, int iNumNote)
		{
			if (note.PointsDownward) {
				Canvas.SetLeft(note.MusicNoteControl, 275 + iNumNote * 47 + 1);
			} else {
				Canvas.SetLeft(note.MusicNoteControl, 275 + iNumNote * 47);
			}
			note.XPosition = (int) Canvas.GetLeft(note.MusicNoteControl);
			Canvas.SetTop(note.MusicNoteControl, note.YPosition);
		}

		#endregion Note Selection

		#region Tutoring

		/// <summary>
		/// Each help page sets the staff highlight, labels and Next/Previous buttons it needs,
		/// starts a storyboard and has the main screen speak a line. Pages 5–11 leave the buttons
		/// as earlier pages set them.
		/// </summary>
		private void ShowHelpPage1()
		{
			MusicTutorMainScreen.ShowNextHelpButton(true);
			MusicTutorMainScreen.ShowPreviousHelpButton(false);

			rectangleTrebleStaff.Visibility = Visibility.Visible;
			rectangleBassStaff.Visibility = Visibility.Hidden;

			var storyboardHide = (Storyboard) FindResource("StoryboardHideTrebleLines");
			if (storyboardHide != null) {
				BeginStoryboard(storyboardHide);
			}
			MusicTutorMainScreen.MakeNoteySpeak("Piano sheet music is made up of two parts.  A 'Treble Clef Staff', for the high notes...");
		}

		private void ShowHelpPage2()
		{
			MusicTutorMainScreen.ShowNextHelpButton(true);
			MusicTutorMainScreen.ShowPreviousHelpButton(true);
			labelMiddleC.Visibility = Visibility.Hidden;
			_middleLines[1].Visibility = Visibility.Hidden;

			rectangleTrebleStaff.Visibility = Visibility.Hidden;
			rectangleBassStaff.Visibility = Visibility.Visible;

			var storyboardHide = (Storyboard) FindResource("StoryboardHideTrebleLines");
			if (storyboardHide != null) {
				BeginStoryboard(storyboardHide);
			}
			MusicTutorMainScreen.MakeNoteySpeak("and a 'Bass Clef Staff' for the low notes.");
		}

		private void ShowHelpPage3()
		{
			MusicTutorMainScreen.ShowNextHelpButton(true);
			MusicTutorMainScreen.ShowPreviousHelpButton(true);
			rectangleBassStaff.Visibility = Visibility.Hidden;

			labelMiddleC.Visibility = Visibility.Visible;
			_middleLines[1].Visibility = Visibility.Visible;

			var storyboardHide = (Storyboard) FindResource("StoryboardHideTrebleLines");
			if (storyboardHide != null) {
				BeginStoryboard(storyboardHide);
			}
			MusicTutorMainScreen.MakeNoteySpeak("The note in the middle of the staffs is called 'C'.  It's also known as 'Middle C'");
		}

		private void ShowHelpPage4()
		{
			MusicTutorMainScreen.ShowPreviousHelpButton(true);

			labelMiddleC.Visibility = Visibility.Collapsed;
			_middleLines[1].Visibility = Visibility.Collapsed;
			// The staff line labels move to single-letter spacing here; page 5 moves them again to
			// fit whole words, so going back and forth between the two must reposition both ways.
			Canvas.SetLeft(labelTrebleG, 388);
			Canvas.SetLeft(labelTrebleB, 458);
			Canvas.SetLeft(labelTrebleD, 528);
			Canvas.SetLeft(labelTrebleF, 598);
			labelTrebleE.Content = "E";
			labelTrebleG.Content = "G";
			labelTrebleB.Content = "B";
			labelTrebleD.Content = "D";
			labelTrebleF.Content = "F";

			var storyboardShow = (Storyboard) FindResource("StoryboardShowTrebleLines");
			if (storyboardShow != null) {
				BeginStoryboard(storyboardShow);
			}
			MusicTutorMainScreen.MakeNoteySpeak("The lines of the 'Treble Clef' are: E  G  B  D  F");
		}

		private void ShowHelpPage5()
		{
			Canvas.SetLeft(labelTrebleG, 404);
			Canvas.SetLeft(labelTrebleB, 489);
			Canvas.SetLeft(labelTrebleD, 549);
			Canvas.SetLeft(labelTrebleF, 624);
			labelTrebleE.Content = "Every";
			labelTrebleG.Content = "Good";
			labelTrebleB.Content = "Boy";
			labelTrebleD.Content = "Does";
			labelTrebleF.Content = "Fine";
			MusicTutorMainScreen.MakeNoteySpeak("You can remember it like this: Every Good Boy Does Fine");

			var storyboardShow = (Storyboard) FindResource("StoryboardShowTrebleLines2");
			if (storyboardShow != null) {
				BeginStoryboard(storyboardShow);
			}
		}

		private void ShowHelpPage6()
		{
			labelTrebleF2.Content = "F";
			labelTrebleA.Content = "A";
			labelTrebleC.Content = "C";
			labelTrebleE2.Content = "E";
			MusicTutorMainScreen.MakeNoteySpeak("The spaces on the 'Treble Clef' are: F  A  C  E");

			var storyboardShow = (Storyboard) FindResource("StoryboardShowTrebleSpaces");
			if (storyboardShow != null) {
				BeginStoryboard(storyboardShow);
			}
		}
		
		private void ShowHelpPage7() {
			MusicTutorMainScreen.MakeNoteySpeak("That spells 'FACE'!");

			var storyboardShow = (Storyboard) FindResource("StoryboardShowTrebleSpaces2");
			if (storyboardShow != null) {
				BeginStoryboard(storyboardShow);
			}
		}

		private void ShowHelpPage8()
		{
			// The same pattern on the bass staff: letter positions on this page, word positions on
			// the next.
			Canvas.SetLeft(labelBassB, 388);
			Canvas.SetLeft(labelBassD, 457);
			Canvas.SetLeft(labelBassF, 528);
			Canvas.SetLeft(labelBassA, 598);
			labelBassG.Content = "G";
			labelBassB.Content = "B";
			labelBassD.Content = "D";
			labelBassF.Content = "F";
			labelBassA.Content = "A";
			MusicTutorMainScreen.MakeNoteySpeak("The lines of the 'Bass Clef' are: G  B  D  F  A");

			var storyboardShow = (Storyboard) FindResource("StoryboardShowBassLines");
			if (storyboardShow != null) {
				BeginStoryboard(storyboardShow);
			}
		}

		private void ShowHelpPage9()
		{
			Canvas.SetLeft(labelBassB, 408);
			Canvas.SetLeft(labelBassD, 482);
			Canvas.SetLeft(labelBassF, 530);
			Canvas.SetLeft(labelBassA, 598);
			labelBassG.Content = "Good";
			labelBassB.Content = "Boys";
			labelBassD.Content = "Do";
			labelBassF.Content = "Fine";
			labelBassA.Content = "Always";
			MusicTutorMainScreen.MakeNoteySpeak("You can remember it like this: Good Boys Do Fine Always");

			var storyboardShow = (Storyboard) FindResource("StoryboardShowBassLines2");
			if (storyboardShow != null) {
				BeginStoryboard(storyboardShow);
			}
		}

		private void ShowHelpPage10()
		{
			MusicTutorMainScreen.ShowNextHelpButton(true);
			Canvas.SetLeft(labelBassC, 417);
			Canvas.SetLeft(labelBassE, 487);
			Canvas.SetLeft(labelBassG2, 557);
			labelBassA2.Content = "A";
			labelBassC.Content = "C";
			labelBassE.Content = "E";
			labelBassG2.Content = "G";
			MusicTutorMainScreen.MakeNoteySpeak("The spaces on the Bass Clef are: A  C  E  G");

			var storyboardShow = (Storyboard) FindResource("StoryboardShowBassSpaces");
			if (storyboardShow != null) {
				BeginStoryboard(storyboardShow);
			}
		}

		private void ShowHelpPage11()
		{
			Canvas.SetLeft(labelBassC, 386);
			Canvas.SetLeft(labelBassE, 469);
			Canvas.SetLeft(labelBassG2, 523);
			labelBassA2.Content = "All";
			labelBassC.Content = "Cows";
			labelBassE.Content = "Eat";
			labelBassG2.Content = "Grass";
			MusicTutorMainScreen.MakeNoteySpeak("You can remember it like this: All Cows Eat Grass");

			var storyboardShow = (Storyboard) FindResource("StoryboardShowBassSpaces2");
			if (storyboardShow != null) {
				BeginStoryboard(storyboardShow);
			}
		}

		/// <summary>
		/// Reads _keySig, so it relies on MainScreen_KeySignatureChanged having run, which
		/// UserControl_Loaded does on load.
		/// </summary>
		private void ShowHelpPage12()
		{
			MusicTutorMainScreen.ShowNextHelpButton(true);
			rectangleKeySigSymbolsTreble.Visibility =
				rectangleKeySigSymbolsBas.Visibility = Visibility.Collapsed;
			var storyboardHide = (Storyboard) FindResource("StoryboardStopTutoring");
			if (storyboardHide != null) {
				BeginStoryboard(storyboardHide);
			}

			if (MusicTutorMainScreen.SelectedKeySignature == "C") {
				MusicTutorMainScreen.MakeNoteySpeak("You have the 'C' Key Signature selected, which has no 'sharps' or 'flats'");
			} else {
				if (_keySig.ContainsSharps) {
					MusicTutorMainScreen.MakeNoteySpeak("You have the '" + MusicTutorMainScreen.SelectedKeySignature + "' key signature selected, which contains 'sharps'");
				} else {
					MusicTutorMainScreen.MakeNoteySpeak("You have the '" + MusicTutorMainScreen.SelectedKeySignature + "' key signature selected, which contains 'flats'");
				}
			}
		}

		/// <summary>
		/// On the "C" key the walkthrough ends here by hiding Next. Otherwise the sharp or flat
		/// names are joined with ", " and the last two characters are cut: {"F#", "C#"} gives "F#,
		/// C#, " and then "F#, C#". The list must hold at least one entry, since Substring takes
		/// length − 2.
		/// </summary>
		private void ShowHelpPage13()
		{
			NaturalSymbol.Visibility = Visibility.Collapsed;

			if (MusicTutorMainScreen.SelectedKeySignature == "C")
			{
				MusicTutorMainScreen.ShowNextHelpButton(false);
				MusicTutorMainScreen.MakeNoteySpeak("Select another key signature & click on me again to learn more");
			}
			else
			{
				MusicTutorMainScreen.ShowNextHelpButton(true);
				rectangleKeySigSymbolsTreble.Visibility = rectangleKeySigSymbolsBas.Visibility = Visibility.Visible;

				if (_keySig.ContainsSharps) {
					string sharpsList = _keySig.SharpOrFlatKeys.Aggregate("", (currentList, sharpKey) => currentList + sharpKey + ", ");
					sharpsList = sharpsList.Substring(0, sharpsList.Length - 2);
					MusicTutorMainScreen.MakeNoteySpeak("The '" + MusicTutorMainScreen.SelectedKeySignature + "' key signature contains these sharps: " + sharpsList);
				} else {
					string flatsList = _keySig.SharpOrFlatKeys.Aggregate("", (currentList, flatKey) => currentList + flatKey + ", ");
					flatsList = flatsList.Substring(0, flatsList.Length - 2);
					MusicTutorMainScreen.MakeNoteySpeak("The '" + MusicTutorMainScreen.SelectedKeySignature + "' key signature contains these flats: " + flatsList);
				}
			}
		}

		/// <summary>
		/// Last page: Next is hidden, so MainScreen_NextHelpButtonClicked never reaches a page 15.
		/// </summary>
		private void ShowHelpPage14()
		{
			MusicTutorMainScreen.ShowNextHelpButton(false);
			NaturalSymbol.Visibility = Visibility.Visible;
			if (MusicTutorMainScreen != null) {
				if (_keySig.ContainsSharps) {
					MusicTutorMainScreen.MakeNoteySpeak("So the notes are sharp unless this 'natural' symbol is in front of them");
				} else {
					MusicTutorMainScreen.MakeNoteySpeak("So the notes are flat unless this 'natural' symbol is in front of them");
				}
			}
		}

		/// <summary>
		/// A note at the top treble position needs two short lines (C and A), the next two down
		/// need only the A line, and A4 is matched by its stem direction as well as its Y. Middle C
		/// gets one line, the two lowest bass positions above C one line, and low C both bass
		/// lines. Notes at any other Y get no short line.
		/// </summary>
		private void ShowUpperOrLowerShortLines(Note note, int numNote)
		{
			if (note.YPosition == HighTrebleCPos) {
				_cTrebleLines[numNote].Visibility = Visibility.Visible;
				_aTrebleLines[numNote].Visibility = Visibility.Visible;
			} else if (note.YPosition == HighTrebleBPos || (note.YPosition == HighTrebleAPos && note.PointsDownward)) {
				_aTrebleLines[numNote].Visibility = Visibility.Visible;
			} else if (note.YPosition == MiddleCPos) {
				_middleLines[numNote].Visibility = Visibility.Visible;
			} else if (note.YPosition == LowBassE || note.YPosition == LowBassD) {
				_eBassLines[numNote].Visibility = Visibility.Visible;
			} else if (note.YPosition == LowBassC) {
				_eBassLines[numNote].Visibility = Visibility.Visible;
				_cBassLines[numNote].Visibility = Visibility.Visible;
			}
		}

		#endregion Tutoring

		/// <summary>
		/// Each of these three acts on the current note only when one has been highlighted.
		/// </summary>
		private void TurnNoteOff()
		{
			if (_currentHighlightedNote != null) {
				_currentHighlightedNote.TurnNoteOff();
			}
		}

		private void TurnNoteRed()
		{
			if (_currentHighlightedNote != null) {
				_currentHighlightedNote.Highlight(Colors.Red, true);
			}
		}

		private void UnhighlightNote()
		{
			if (_currentHighlightedNote != null) {
				_currentHighlightedNote.Unhighlight();
			}
		}

		/// <summary>
		/// Speaks a score summary only when at least one answer was given: more right than wrong
		/// gets praise, a tie or worse gets encouragement and a hint to use tutoring.
		/// </summary>
		private void UpdateNoteysMessage()
		{
			if (MusicTutorMainScreen == null) {
				return;
			}

			if ((_numCorrect + _numIncorrect) > 0) {
				string noteysMessage;
				if (_numCorrect > _numIncorrect) {
					noteysMessage = $"That was great!!!{Environment.NewLine}You got {_numCorrect} out of {_numCorrect + _numIncorrect}!";
				} else {
					noteysMessage = $"Good try!{Environment.NewLine}You got {_numCorrect} out of {_numCorrect + _numIncorrect}  Click on me for tutoring.";
				}
				MusicTutorMainScreen.MakeNoteySpeak(noteysMessage);
			} else {
				MusicTutorMainScreen.MakeNoteySpeak("Press the start button when you're ready to begin the quiz.");
			}
		}

		#endregion Private Methods

		#region EventHandlers

		/// <summary>
		/// Subscribing needs MusicTutorMainScreen set; the key signature and note loads after it
		/// also depend on it and return early without it.
		/// </summary>
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			if (MusicTutorMainScreen != null) {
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
			}
			// Called directly so _keySig and the accidentals match the main screen's selection
			// before any quiz or help page reads them.
			MainScreen_KeySignatureChanged(this, null);

			LoadNotes();
			// HighlightFinished is a static event on Note, so it can fire for notes shown by other
			// screens. NoteHighlightFinished checks the recognition type to ignore those.
			Note.HighlightFinished -= NoteHighlightFinished;
			Note.HighlightFinished += NoteHighlightFinished;
		}

		/// <summary>
		/// Runs after a note's highlight ends, as after the red flash of a wrong answer, and moves
		/// the quiz on. The remaining count drops first, so the check below sees the note just
		/// finished; when it reaches zero the main screen stops the quiz.
		/// </summary>
		private void NoteHighlightFinished(object sender, EventArgs e)
		{
			// A red highlight that ends after the quiz has stopped advances nothing.
			if (MusicTutorMainScreen == null || MusicTutorMainScreen.SelectedRecognitionType != RecognitionType.NoteRecognition || !MusicTutorMainScreen.Quizzing) {
				return;
			}

			DecrementNotesRemaining();
			UnhighlightNote();

			// After a wrong answer the spoken correction is replaced by the standing prompt before
			// the next note is shown.
			if (_lastQuizResult == QuizResult.Incorrect) {
				MusicTutorMainScreen.MakeNoteySpeak("Select the name of the highlighted note.");
			}

			if (MusicTutorMainScreen.NotesOrKeysRemaining > 0) {
				HighlightNote();
			} else {
				MusicTutorMainScreen.StopQuiz();
			}
		}

		/// <summary>
		/// Ignores clicks outside a quiz, before any note is highlighted, or while an answer is
		/// being handled; setting IsCheckingKeyOrNote blocks further clicks until HighlightNote
		/// clears it.
		/// </summary>
		private void LabelNoteSelectionMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (MusicTutorMainScreen == null || MusicTutorMainScreen.IsCheckingKeyOrNote || !MusicTutorMainScreen.Quizzing || _currentHighlightedNote == null) {
				return;
			}

			MusicTutorMainScreen.IsCheckingKeyOrNote = true;
			string strSelectedNote = ((Label) sender).Content.ToString();
			CheckNote(strSelectedNote);
			// The counts go to UpdateChart incorrect first, while MainScreen_QuizStopped passes
			// them to RefreshPieChart correct first.
			MusicTutorMainScreen.UpdateChart(_numIncorrect, _numCorrect);
		}

		/// <summary>
		/// The selected name must be a key in KeySignatures; the dictionary indexer throws for an
		/// unknown key.
		/// </summary>
		private void MainScreen_KeySignatureChanged(object sender, EventArgs e)
		{
			if (MusicTutorMainScreen == null) {
				return;
			}

			_keySig = MusicTutorMainScreen.KeySignatures[MusicTutorMainScreen.SelectedKeySignature];
			DisplayKeySignatureSymbols();
		}

		/// <summary>
		/// Help handlers act only while note recognition is the selected type, because the main
		/// screen raises the same events for every recognition screen.
		/// </summary>
		private void MainScreen_NextHelpButtonClicked(object sender, EventArgs e)
		{
			if (MusicTutorMainScreen == null || MusicTutorMainScreen.SelectedRecognitionType != RecognitionType.NoteRecognition) {
				return;
			}

			// The page is advanced before the lookup; values past 14 match no branch and show
			// nothing.
			_currentHelpPage++;
			if (_currentHelpPage == 2) {
				ShowHelpPage2();
			} else if (_currentHelpPage == 3) {
				ShowHelpPage3();
			} else if (_currentHelpPage == 4) {
				ShowHelpPage4();
			} else if (_currentHelpPage == 5) {
				ShowHelpPage5();
			} else if (_currentHelpPage == 6) {
				ShowHelpPage6();
			} else if (_currentHelpPage == 7) {
				ShowHelpPage7();
			} else if (_currentHelpPage == 8) {
				ShowHelpPage8();
			} else if (_currentHelpPage == 9) {
				ShowHelpPage9();
			} else if (_currentHelpPage == 10) {
				ShowHelpPage10();
			} else if (_currentHelpPage == 11) {
				ShowHelpPage11();
			} else if (_currentHelpPage == 12) {
				ShowHelpPage12();
			} else if (_currentHelpPage == 13) {
				ShowHelpPage13();
			} else if (_currentHelpPage == 14) {
				ShowHelpPage14();
			}
		}

		private void MainScreen_PreviousHelpButtonClicked(object sender, EventArgs e)
		{
			if (MusicTutorMainScreen == null || MusicTutorMainScreen.SelectedRecognitionType != RecognitionType.NoteRecognition) {
				return;
			}

			// Moving back from page 14 lands on 13, and the lowest page is 1.
			_currentHelpPage--;
			if (_currentHelpPage == 1) {
				ShowHelpPage1();
			} else if (_currentHelpPage == 2) {
				ShowHelpPage2();
			} else if (_currentHelpPage == 3) {
				ShowHelpPage3();
			} else if (_currentHelpPage == 4) {
				ShowHelpPage4();
			} else if (_currentHelpPage == 5) {
				ShowHelpPage5();
			} else if (_currentHelpPage == 6) {
				ShowHelpPage6();
			} else if (_currentHelpPage == 7) {
				ShowHelpPage7();
			} else if (_currentHelpPage == 8) {
				ShowHelpPage8();
			} else if (_currentHelpPage == 9) {
				ShowHelpPage9();
			} else if (_currentHelpPage == 10) {
				ShowHelpPage10();
			} else if (_currentHelpPage == 11) {
				ShowHelpPage11();
			} else if (_currentHelpPage == 12) {
				ShowHelpPage12();
			} else if (_currentHelpPage == 13) {
				ShowHelpPage13();
			}
		}

		/// <summary>
		/// Builds a FlowDocument of the current counts and opens a print preview through
		/// PrintHelper, with the wait cursor shown while it is built.
		/// </summary>
		private void MainScreen_PrinterButtonClicked(object sender, EventArgs e)
		{
			if (MusicTutorMainScreen == null || MusicTutorMainScreen.SelectedRecognitionType != RecognitionType.NoteRecognition) {
				return;
			}

			Cursor = Cursors.Wait;

			// create some inlines for the printable object

			var section = new Section();

			var para = new Paragraph();
			var run = new Run("Note Recognition Quiz Results") {
				FontSize = 28,
				FontWeight = FontWeights.Bold
			};
			para.Inlines.Add(run);
			section.Blocks.Add(para);
			section.Blocks.Add(new Paragraph(new Run(DateTime.Now.ToShortDateString() + "  " + DateTime.Now.ToShortTimeString())));
			if (MusicTutorMainScreen.ShowTrebleNotes && MusicTutorMainScreen.ShowBassNotes) {
				section.Blocks.Add(new Paragraph(new Run("Treble and Bass Notes quizzed")));
			} else if (MusicTutorMainScreen.ShowTrebleNotes) {
				section.Blocks.Add(new Paragraph(new Run("Treble Notes quizzed")));
			} else {
				section.Blocks.Add(new Paragraph(new Run("Bass Notes quizzed")));
			}
			section.Blocks.Add(new Paragraph(new LineBreak()));

			var graphParagraph = new Paragraph();
			var pieChart = new PiePlotter
			{
				HoleSize = 0.3,
				Width = 350,
				Height = 350,
				PlottedProperty = "Results"
			};

			var indexedColorSelector = new IndexedColorSelector();
			indexedColorSelector.SetBrushes(new System.Collections.ObjectModel.Collection<Brush>() { Brushes.Blue, Brushes.SlateGray });
			// With no answers both slices get their counts of 0 and "0 %", which avoids dividing
			// by zero. Otherwise each share is its count over the total: 7 right and 3 wrong give
			// 0.7 and 0.3, formatted by P0 as whole percents in the current culture.
			var pieChartValues = new List<PieChartData>();
			if (_numCorrect + _numIncorrect == 0) {
				pieChartValues.Add(new PieChartData() {
					Text = "Correct",
					Results = _numCorrect,
					Percentage = "0 %"
				});
				pieChartValues.Add(new PieChartData() {
					Text = "Incorrect",
					Results = _numIncorrect,
					Percentage = "0 %"
				});
			} else {
				pieChartValues.Add(new PieChartData() {
					Text = "Correct",
					Results = _numCorrect,
					Percentage = (_numCorrect / (double) (_numCorrect + _numIncorrect)).ToString("P0", CultureInfo.CurrentCulture)
				});
				pieChartValues.Add(new PieChartData() {
					Text = "Incorrect",
					Results = _numIncorrect,
					Percentage = (_numIncorrect / (double) (_numCorrect + _numIncorrect)).ToString("P0", CultureInfo.CurrentCulture)
				});
			}

			pieChart.ColorSelector = indexedColorSelector;
			pieChart.DataContext = pieChartValues;
			graphParagraph.Inlines.Add(pieChart);
			section.Blocks.Add(graphParagraph);

			var results = new Paragraph();
			results.Inlines.Add(new LineBreak());
			results.Inlines.Add(new LineBreak());

			// Reads _keySig.SignatureName, so a key signature must have been loaded.
			var keySignatureRun = new Run("Key Signature: " + _keySig.SignatureName) {
				FontSize = 20
			};
			results.Inlines.Add(keySignatureRun);

			results.Inlines.Add(new LineBreak());
			// A total of exactly 1 reads "1 note prompted:", any other total, 0 included, uses the
			// plural.
			var totalRun = new Run((_numCorrect + _numIncorrect) != 1 ? (_numCorrect + _numIncorrect) + " notes prompted:" : "1 note prompted:") {
				FontSize = 20
			};
			results.Inlines.Add(totalRun);

			results.Inlines.Add(new LineBreak());
			results.Inlines.Add(new LineBreak());

			// Swatch fills come from the same color selector as the chart, index 0 for correct and
			// 1 for incorrect, so the legend matches the slices.
			var correctRectangle = new Rectangle() {
				Width = 20,
				Height = 20,
				Fill = indexedColorSelector.Brushes[0]
			};
			results.Inlines.Add(correctRectangle);
			// "{0,3}" right-aligns the count in three characters so the correct and incorrect rows
			// line up.
			var correctRun = new Run("    Correct:    " + string.Format(CultureInfo.CurrentCulture, "{0,3}", _numCorrect)) {
				FontSize = 20
			};
			results.Inlines.Add(correctRun);
			double numCorrectPercent;
			double numIncorrectPercent;
			if (_numCorrect + _numIncorrect == 0) {
				numCorrectPercent = numIncorrectPercent = 0;
			} else {
				numCorrectPercent = _numCorrect / (double) (_numCorrect + _numIncorrect);
				numIncorrectPercent = _numIncorrect / (double) (_numCorrect + _numIncorrect);
			}
			var rightPercentRun = new Run("   " + numCorrectPercent.ToString("P0", CultureInfo.CurrentCulture)) {
				FontWeight = FontWeights.Bold,
				FontSize = 24
			};
			results.Inlines.Add(rightPercentRun);

			results.Inlines.Add(new LineBreak());

			var incorrectRectangle = new Rectangle() {
				Width = 20,
				Height = 20,
				Fill = indexedColorSelector.Brushes[1]
			};
			results.Inlines.Add(incorrectRectangle);
			var incorrectRun = new Run("    Incorrect: " + string.Format(CultureInfo.CurrentCulture, "{0,3}", _numIncorrect)) {
				FontSize = 20
			};
			results.Inlines.Add(incorrectRun);
			var wrongPercentRun = new Run("   " + numIncorrectPercent.ToString("P0", CultureInfo.CurrentCulture)) {
				FontWeight = FontWeights.Bold,
				FontSize = 24
			};
			results.Inlines.Add(wrongPercentRun);

			section.Blocks.Add(results);

			// now put some document printing stuff in place
			var doc = new FlowDocument(section) {
				FontFamily = new FontFamily("Segoe UI"),
				FontSize = 16,
				PagePadding = new Thickness(100)
			};

			PrintHelper.PrintPreview(MusicTutorMainScreen, doc);

			Cursor = Cursors.Arrow;
		}

		/// <summary>
		/// With neither clef chosen, treble is switched on so there is always a range to draw from.
		/// </summary>
		private void MainScreen_QuizStarted(object sender, EventArgs e)
		{
			if (MusicTutorMainScreen == null || MusicTutorMainScreen.SelectedRecognitionType != RecognitionType.NoteRecognition) {
				return;
			}

			if (!MusicTutorMainScreen.ShowTrebleNotes && !MusicTutorMainScreen.ShowBassNotes) {
				MusicTutorMainScreen.ShowTrebleNotes = true;
			}

			MusicTutorMainScreen.Quizzing = true;
			foreach (Label selectionLabel in _noteSelectionLabels) {
				selectionLabel.Visibility = Visibility.Visible;
			}
			// A numbered quiz counts down from the chosen length; any other type starts at 30000,
			// which DecrementNotesRemaining never lowers, so the quiz runs until stopped.
			if (MusicTutorMainScreen.SelectedQuizType == QuizType.Numbered) {
				MusicTutorMainScreen.NotesOrKeysRemaining = MusicTutorMainScreen.SelectedQuizLength;
			} else {
				MusicTutorMainScreen.NotesOrKeysRemaining = 30000;
			}
			MusicTutorMainScreen.labelNumRemaining.Visibility = MusicTutorMainScreen.labelNumRemaining2.Visibility = Visibility.Visible;

			// Counts reset here, not on stop, so the printout and messages after a stop still show
			// the finished quiz.
			_numCorrect = _numIncorrect = 0;

			DisplayNotes();
		}


		/// <summary>
		/// Notes are cleared and answer labels hidden before the recognition-type check, so this
		/// part runs whichever screen is selected.
		/// </summary>
		private void MainScreen_QuizStopped(object sender, EventArgs e)
		{
			ClearNotes();
			foreach (Label selectionLabel in _noteSelectionLabels) {
				selectionLabel.Visibility = Visibility.Collapsed;
			}

			if (MusicTutorMainScreen == null || MusicTutorMainScreen.SelectedRecognitionType != RecognitionType.NoteRecognition) {
				return;
			}

			UnhighlightNote();

			MusicTutorMainScreen.Quizzing = false;
			UpdateNoteysMessage();
			HideKeysRemainingLabels();
			MusicTutorMainScreen.RefreshPieChart(_numCorrect, _numIncorrect);
		}

		/// <summary>
		/// Both clef toggles rebuild the template map so the next draw uses only the clefs now
		/// shown.
		/// </summary>
		private void MainScreen_ShowBassNotesClicked(object sender, EventArgs e)
		{
			LoadNotes();
		}

		private void MainScreen_ShowTrebleNotesClicked(object sender, EventArgs e)
		{
			LoadNotes();
		}

		/// <summary>
		/// Tutoring always starts from page 1.
		/// </summary>
		private void MainScreen_TutoringStarted(object sender, EventArgs e)
		{
			if (MusicTutorMainScreen == null || MusicTutorMainScreen.SelectedRecognitionType != RecognitionType.NoteRecognition) {
				return;
			}

			_currentHelpPage = 1;
			ShowHelpPage1();
		}

		/// <summary>
		/// Hides every highlight, label and symbol the help pages may have shown, whatever page
		/// tutoring stopped on.
		/// </summary>
		private void MainScreen_TutoringStopped(object sender, EventArgs e)
		{
			if (MusicTutorMainScreen == null || MusicTutorMainScreen.SelectedRecognitionType != RecognitionType.NoteRecognition) {
				return;
			}

			rectangleTrebleStaff.Visibility = Visibility.Hidden;
			rectangleBassStaff.Visibility = Visibility.Hidden;
			labelMiddleC.Visibility = Visibility.Collapsed;
			_middleLines[1].Visibility = Visibility.Collapsed;
			rectangleKeySigSymbolsTreble.Visibility = rectangleKeySigSymbolsBas.Visibility = Visibility.Collapsed;
			NaturalSymbol.Visibility = Visibility.Collapsed;
			var storyboardHide = (Storyboard) FindResource("StoryboardStopTutoring");
			if (storyboardHide != null) {
				BeginStoryboard(storyboardHide);
			}
			MusicTutorMainScreen.MakeNoteySpeak("Press the start button when you're ready to begin the quiz.");
		}

		/// <summary>
		/// Runs only when the control becomes visible; FindResource throws if the named storyboard
		/// is missing.
		/// </summary>
		private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (IsVisible) {
				if (MusicTutorMainScreen != null) {
					MusicTutorMainScreen.HideOrShowClefChoices(Visibility.Visible);

					MusicTutorMainScreen.MakeNoteySpeak("Press the start button when you're ready to begin the quiz.");
				}
				var storyboard = (Storyboard) FindResource("StoryboardIntro");
				BeginStoryboard(storyboard);
			}
		}

		#endregion EventHandlers

		#region IDisposable

		/// <summary>
		/// Disposes the 29 template notes held in fields; the display copies made by DisplayNote
		/// are not disposed here.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing) {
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
		}


		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion IDisposable
	}
}
