using System.Diagnostics;

namespace ZenvoVo
{
    /// <summary>
    /// Shows a printout (a PDF file) in the desktop's PDF viewer, or sends it straight to the
    /// default printer.
    /// </summary>
    public class PdfViewer
    {
        readonly string fileName;
        readonly bool print;

        public PdfViewer(string fileName, bool print)
        {
            this.fileName = fileName;
            this.print = print;
        }

        public void Show()
        {
            if (print)
                Process.Start(new ProcessStartInfo(Path, "\"" + fileName + "\"") { UseShellExecute = false });
            else
                Process.Start(new ProcessStartInfo(fileName) { UseShellExecute = true });
        }

        // The print spooler's command: lp where there is one (Unix), else the shell's print verb.
        static string Path
        {
            get { return System.IO.File.Exists("/usr/bin/lp") ? "/usr/bin/lp" : "print"; }
        }
    }
}
