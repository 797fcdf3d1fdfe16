/*
 * Names an answer's two outcomes; Correct, at 0, is the default.
 */
namespace MyMusicTutor
{
  public enum QuizResult
  {
    Correct,
    Incorrect
  }
}
