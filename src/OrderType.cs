/*
 * Names two orders, Random and Sequentially; Random, at 0, is the default.
 */
namespace MyMusicTutor
{
  public enum OrderType
  {
    Random,
    Sequentially
  }
}
