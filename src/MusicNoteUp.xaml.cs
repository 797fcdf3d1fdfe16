/*
 * This user control mirrors MusicNoteDown. Assigning PathBrush stores the brush and repaints
 * PathMusicNote at once, and ResetPathColor reapplies the stored brush later.
 */
namespace MyMusicTutor
{
  using System.Windows.Controls;
  using System.Windows.Media;

  /// <summary>
  /// Interaction logic for MusicNoteUp.xaml
  /// </summary>
  public partial class MusicNoteUp : UserControl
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

    public MusicNoteUp()
    {
      InitializeComponent();

      // The stored brush starts as the path's XAML fill, so ResetPathColor has a value to restore
      // before PathBrush is ever set.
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
