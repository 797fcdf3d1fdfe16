// Replacement for the maker's MPCWpfControlLibrary, which can't be had: see README.md.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace MPCWpfControlLibrary
{
    /// <summary>
    /// Shows a document in a DocumentViewer, from which the user prints it.
    /// </summary>
    public class PrintPreviewWindow : Window
    {
        public PrintPreviewWindow(FixedDocumentSequence document)
        {
            Title = "Print Preview";
            Width = 900;
            Height = 800;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Content = new DocumentViewer { Document = document };
        }
    }
}
