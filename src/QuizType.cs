/*
 * Names two kinds of quiz; Numbered, at 0, is the default.
 */
namespace MyMusicTutor
{
  public enum QuizType
  {
    Numbered,
    Timed
  }
}
