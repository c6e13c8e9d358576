using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Pdf.IO;

namespace Reports.Tests
{
    /// <summary>Reads a PDF back with PDFsharp: the strings its pages show (Tj/TJ), one list per page.</summary>
    static class PdfText
    {
        public static List<List<string>> Pages(byte[] pdf)
        {
            using (PdfDocument document = PdfReader.Open(new MemoryStream(pdf), PdfDocumentOpenMode.Import))
            {
                return document.Pages.Cast<PdfPage>().Select(page =>
                {
                    List<string> texts = new List<string>();
                    Collect(ContentReader.ReadContent(page), texts);
                    return texts;
                }).ToList();
            }
        }

        /// <summary>The font names (BaseFont) a page's resources hold.</summary>
        public static List<string> Fonts(byte[] pdf, int pageIndex)
        {
            using (PdfDocument document = PdfReader.Open(new MemoryStream(pdf), PdfDocumentOpenMode.Import))
            {
                PdfDictionary fonts = document.Pages[pageIndex].Resources.Elements.GetDictionary("/Font");
                return fonts.Elements.Values.Select(v => ((PdfDictionary)((PdfSharp.Pdf.Advanced.PdfReference)v).Value).Elements.GetName("/BaseFont")).ToList();
            }
        }

        static void Collect(CObject obj, List<string> texts)
        {
            COperator op = obj as COperator;
            if (op != null && (op.OpCode.Name == "Tj" || op.OpCode.Name == "TJ"))
            {
                StringBuilder text = new StringBuilder();
                foreach (CObject operand in op.Operands)
                    AppendStrings(operand, text);
                texts.Add(text.ToString());
            }
            CSequence sequence = obj as CSequence;
            if (sequence != null)
                foreach (CObject item in sequence)
                    Collect(item, texts);
        }

        static void AppendStrings(CObject operand, StringBuilder text)
        {
            CString s = operand as CString;
            if (s != null)
                text.Append(s.Value);
            CArray array = operand as CArray;
            if (array != null)
                foreach (CObject item in array)
                    AppendStrings(item, text);
        }
    }
}
