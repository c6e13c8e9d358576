/*
 * Reads generated PDF bytes back into per-page lists of text runs, so tests can assert on what was
 * printed, where, and in which font. Runs walks each page's content-stream operators in order and
 * carries two pieces of state across them: the current vertical text offset and the current font,
 * both of which every Tj or TJ run records. Pages is a text-only projection of Runs.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Pdf.IO;

namespace Reports.Tests
{
    /// <summary>Reads a PDF back with PDFsharp: the strings its pages show (Tj/TJ) with their place and font.</summary>
    static class PdfText
    {
        public class Run
        {
            public string Text;
            public double TopMM;   // baseline, millimetres from the top of the page
            public string Font;    // BaseFont of the font resource
        }

        public static List<List<Run>> Runs(byte[] pdf)
        {
            // ToList materialises the pages inside the using block, because the lazy Select would
            // otherwise run after the document is disposed.
            using (PdfDocument document = PdfReader.Open(new MemoryStream(pdf), PdfDocumentOpenMode.Import))
            {
                return document.Pages.Cast<PdfPage>().Select(page =>
                {
                    PdfDictionary fonts = page.Resources.Elements.GetDictionary("/Font");
                    List<Run> runs = new List<Run>();
                    // y is the baseline in points from the bottom of the page, rebuilt from the Td
                    // operators since the last BT, which starts a text object at the origin.
                    double y = 0;
                    string font = null;
                    foreach (COperator op in Operators(ContentReader.ReadContent(page)))
                    {
                        switch (op.OpCode.Name)
                        {
                            case "BT": y = 0; break;
                            // Td takes tx and ty, and only ty, operand 1, moves the baseline.
                            // Example: BT followed by Td 0 757 on an 842-point page gives (842 -
                            // 757) * 25.4 / 72, about 29.99 mm from the top.
                            case "Td": y += Number(op.Operands[1]); break;
                            case "Tf":
                                // The first operand of Tf is the font's resource name, resolved
                                // through the page's /Font dictionary to the font object and its
                                // BaseFont. BT does not reset the font, so it applies to every
                                // later run until the next Tf.
                                PdfReference r = (PdfReference)fonts.Elements[((CName)op.Operands[0]).Name];
                                font = ((PdfDictionary)r.Value).Elements.GetName("/BaseFont");
                                break;
                            case "Tj":
                            case "TJ":
                                StringBuilder text = new StringBuilder();
                                // A TJ operand is an array mixing strings with spacing numbers;
                                // only the strings are joined, so a kerned word still comes back
                                // as one run.
                                foreach (CObject operand in op.Operands)
                                    AppendStrings(operand, text);
                                // 72 points and 25.4 mm each make an inch, which converts the
                                // distance from the top of the page from points to millimetres.
                                runs.Add(new Run { Text = text.ToString(), TopMM = (page.Height.Point - y) * 25.4 / 72, Font = font });
                                break;
                        }
                    }
                    return runs;
                }).ToList();
            }
        }

        public static List<List<string>> Pages(byte[] pdf)
        {
            return Runs(pdf).Select(p => p.Select(r => r.Text).ToList()).ToList();
        }

        /// <summary>
        /// Flattens nested sequences depth-first, so operators come out in content-stream order.
        /// </summary>
        static IEnumerable<COperator> Operators(CObject obj)
        {
            COperator op = obj as COperator;
            if (op != null)
                yield return op;
            CSequence sequence = obj as CSequence;
            if (sequence != null)
                foreach (CObject item in sequence)
                    foreach (COperator inner in Operators(item))
                        yield return inner;
        }

        /// <summary>
        /// An operand that is neither real nor integer fails with an InvalidCastException.
        /// </summary>
        static double Number(CObject obj)
        {
            CReal real = obj as CReal;
            return real != null ? real.Value : ((CInteger)obj).Value;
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
