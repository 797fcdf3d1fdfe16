// Replacement for the maker's MPCWpfControlLibrary, which can't be had: see README.md.
using System.Windows;

namespace MpcWpf
{
    public enum MessageType
    {
        Error,
        Failure,
        Exclamation,
        Information
    }

    /// <summary>
    /// A modal message box with an icon for its type. Every caller passes "", "" and false for
    /// the middle three arguments, which carry no meaning here.
    /// </summary>
    public static class MpcMessageBox
    {
        public static void ShowDialog(string message, string caption, string unused1, string unused2, bool unused3, MessageType type)
        {
            var image = MessageBoxImage.Error;
            if (type == MessageType.Exclamation)
            {
                image = MessageBoxImage.Exclamation;
            }
            else if (type == MessageType.Information)
            {
                image = MessageBoxImage.Information;
            }
            MessageBox.Show(message, caption, MessageBoxButton.OK, image);
        }
    }
}
