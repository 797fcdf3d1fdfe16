/*
 * Shows a print preview for a WPF document. The document is written as A4 XPS into an in-memory
 * package that is registered in PackageStore under a fixed URI. Its fixed document sequence is
 * then shown in a modal preview window owned by owner, and the package is unregistered afterwards.
 * A null document does nothing.
 */
namespace MyMusicTutor
{
  using System;
  using System.IO;
  using System.IO.Packaging;
  using System.Printing;
  using System.Windows;
  using System.Windows.Documents;
  using System.Windows.Xps;
  using System.Windows.Xps.Packaging;
  using MPCWpfControlLibrary;

  public static class PrintHelper
  {
    public static void PrintPreview(Window owner, IDocumentPaginatorSource doc)
    {
      if (doc == null)
        return;

      MemoryStream strmPrintPreview = null;

      try
      {
        strmPrintPreview = new MemoryStream();
        Uri uriData = new Uri("memorystream://data.xps");

        using (Package packagePrintPreview = Package.Open(strmPrintPreview, FileMode.Create, FileAccess.ReadWrite))
        {
          // Clearing the reference means the finally block disposes the stream only if
          // Package.Open threw.
          strmPrintPreview = null;
          // The XpsDocument below resolves its parts through this URI. The package must therefore
          // be registered before the document is built and stay registered while the preview is
          // shown.
          PackageStore.AddPackage(uriData, packagePrintPreview);

          FixedDocumentSequence xpsFixedDocument = null;

          using (XpsDocument xpsDocument = new XpsDocument(packagePrintPreview,
                                                           CompressionOption.Maximum,
                                                           "memorystream://data.xps"))
          {
            XpsDocumentWriter xpsWriter = XpsDocument.CreateXpsDocumentWriter(xpsDocument);
            PrintTicket printTicket = new PrintTicket{ PageMediaSize = A4PaperSize };
            xpsWriter.Write(doc.DocumentPaginator, printTicket);
            // The sequence is taken before the XpsDocument is disposed. It still reads from the
            // package, which stays open until the outer using block ends.
            xpsFixedDocument = xpsDocument.GetFixedDocumentSequence();
          }

          if (xpsFixedDocument != null)
          {
            Window winPrintPreview = new PrintPreviewWindow(xpsFixedDocument);
            winPrintPreview.Owner = owner;
            // ShowDialog blocks until the preview closes, so the package is removed only after the
            // user is done with it.
            winPrintPreview.ShowDialog();
          }

          PackageStore.RemovePackage(uriData);
        }
      }
      finally
      {
        if (strmPrintPreview != null)
          strmPrintPreview.Dispose();
      }
    }

    // A4 is 210 by 297 mm, given here in 1/96 inch.
    private static readonly PageMediaSize A4PaperSize = new PageMediaSize(PageMediaSizeName.ISOA4, 793.7, 1122.5);
  }
}
