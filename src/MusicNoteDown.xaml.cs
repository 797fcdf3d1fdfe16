/*
 * A user control whose PathMusicNote path takes its fill from PathBrush. The brush is kept in a
 * field so that ResetPathColor can restore it after other code has recolored the path.
 */
namespace MyMusicTutor
{
  using System.Windows.Controls;
  using System.Windows.Media;

  /// <summary>
  /// Interaction logic for MusicNoteDown.xaml
  /// </summary>
  public partial class MusicNoteDown : UserControl
  {
    #region Accessor methods (Public) ************************************************************

    public Brush PathBrush
    {
      get
      {
        return _pathBrush;
      }

      set
      {
        _pathBrush = value;
        ResetPathColor();
      }
    }

    #endregion

    #region Constructors *************************************************************************

    public MusicNoteDown()
    {
      InitializeComponent();

      // The fill set in XAML becomes the starting brush, so a reset before any assignment keeps
      // the designed color.
      _pathBrush = PathMusicNote.Fill;
    }

    #endregion

    #region Public methods ***********************************************************************

    public void ResetPathColor()
    {
      PathMusicNote.Fill = _pathBrush;
    }

    #endregion

    private Brush _pathBrush;
  }
}
