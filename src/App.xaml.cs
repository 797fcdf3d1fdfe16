using System.Windows;

namespace MyMusicTutor
{
    public partial class App : Application
    {
    }
}
