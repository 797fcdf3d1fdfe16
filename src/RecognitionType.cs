/*
 * Names three kinds of exercise; KeyRecognition, at 0, is the default.
 */
namespace MyMusicTutor
{
  public enum RecognitionType
  {
    KeyRecognition,
    NoteRecognition,
    ReadingAndPlaying
  }
}
