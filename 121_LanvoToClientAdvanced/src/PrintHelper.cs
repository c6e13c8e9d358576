using System;
using System.IO;
using System.IO.Packaging;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Xps.Packaging;
using System.Printing;
using System.Windows.Xps;

namespace LanvoTo.Client.Advanced {
  public static class PrintHelper {
    /// <summary>
    /// Size in 1/96 inch units; 816 is 8.5 inches wide.
    /// </summary>
    static PageMediaSize A4PaperSize = new PageMediaSize(816, 1248);

    /// <summary>
    /// The element drawn at 96 dpi times the scale, as PNG bytes.
    /// </summary>
    public static byte[] GetPngImage(System.Windows.UIElement element, double scale) {
      var size = element.RenderSize;
      var bitmap = new System.Windows.Media.Imaging.RenderTargetBitmap((int)Math.Ceiling(size.Width * scale), (int)Math.Ceiling(size.Height * scale), 96 * scale, 96 * scale, PixelFormats.Pbgra32);
      bitmap.Render(element);
      var encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
      encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bitmap));
      using (var stream = new MemoryStream()) {
        encoder.Save(stream);
        return stream.ToArray();
      }
    }

    public static void PrintPreview(Visual visual) {
      using (MemoryStream stream = new MemoryStream()) {
        // Create a container for the XPS document
        using (Package package = Package.Open(stream, FileMode.Create, FileAccess.ReadWrite)) {
          // Temporarily register this package so the document viewer can find it
          // Must be a unique address for this package
          Uri packageUri = new Uri("memorystream://data.xps");
          // Registration lets the XpsDocument resolve parts through packageUri; the same Uri is
          // reused on every call, so it is removed again before the package is disposed.
          PackageStore.AddPackage(packageUri, package);
          try {

          // In-memory XPS file
          XpsDocument xpsDocument = new XpsDocument(package, CompressionOption.Maximum, packageUri.OriginalString);

          XpsDocumentWriter xpsWriter = XpsDocument.CreateXpsDocumentWriter(xpsDocument);

          PrintTicket t = new PrintTicket();
          t.PageMediaSize = A4PaperSize;


          // Write visual to xps document
          xpsWriter.Write(visual, t);

          // The sequence is read before Close so it can still be handed to the print dialog
          // afterwards.
          FixedDocumentSequence fds = xpsDocument.GetFixedDocumentSequence();
          xpsDocument.Close();

          PrintDialog pd = new PrintDialog();

          // ShowDialog returns a nullable bool, so cancel and closing the dialog both skip
          // printing.
          if (pd.ShowDialog() == true) {
            pd.PrintDocument(fds.DocumentPaginator, "Tidkorrigering");
          }


          } finally {
          // Remove package from temporary store
          PackageStore.RemovePackage(packageUri);
          }
        }
      }
    }
  }

}
