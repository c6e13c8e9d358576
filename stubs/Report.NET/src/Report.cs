// Stand-in for Report.NET's Report, Page, PdfFormatter, RT and ReportException (only what 041 calls).
using System;
using System.Collections.Generic;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace Root.Reports
{
    /// <summary>A document of A4 pages; a derived class fills it in Create and writes it with the formatter.</summary>
    public class Report
    {
        internal readonly List<Page> pages = new List<Page>();

        /// <summary>The page new content goes to; each new Page becomes the current one.</summary>
        public Page page_Cur;

        protected PdfFormatter formatter = new PdfFormatter();

        protected virtual void Create()
        {
        }

        /// <summary>The pages in order (a snapshot, so drawing may add pages meanwhile).</summary>
        public IEnumerable<Page> enum_Page
        {
            get { return pages.ToArray(); }
        }

        public int iPageCount
        {
            get { return pages.Count; }
        }
    }

    /// <summary>One A4 page holding placed report objects; coordinates in millimetres from the top left corner.</summary>
    public class Page
    {
        internal const double rPageWidthMM = 210;
        internal const double rPageHeightMM = 297;

        internal readonly List<Placed> items = new List<Placed>();
        private readonly int pageNo;

        public Page(Report report)
        {
            report.pages.Add(this);
            pageNo = report.pages.Count;
            report.page_Cur = this;
        }

        /// <summary>Number of the page, from 1.</summary>
        public int iPageNo
        {
            get { return pageNo; }
        }

        /// <summary>Places the object with its own default alignment (strings: left on the baseline).</summary>
        public void AddMM(double rX, double rY, RepObj repObj)
        {
            items.Add(new Placed(rX, rY, repObj, repObj.rAlignH, repObj.rAlignV));
        }

        public void AddLT_MM(double rX, double rY, RepObj repObj)
        {
            items.Add(new Placed(rX, rY, repObj, RepObj.rAlignLeft, RepObj.rAlignTop));
        }

        public void AddCT_MM(double rX, double rY, RepObj repObj)
        {
            items.Add(new Placed(rX, rY, repObj, RepObj.rAlignCenter, RepObj.rAlignTop));
        }

        public void AddRT_MM(double rX, double rY, RepObj repObj)
        {
            items.Add(new Placed(rX, rY, repObj, RepObj.rAlignRight, RepObj.rAlignTop));
        }
    }

    /// <summary>An object at a point, aligned there horizontally (0 left .. 1 right) and vertically (0 top .. 1 bottom).</summary>
    internal struct Placed
    {
        internal readonly double rX, rY, rAlignH, rAlignV;
        internal readonly RepObj repObj;

        internal Placed(double rX, double rY, RepObj repObj, double rAlignH, double rAlignV)
        {
            this.rX = rX;
            this.rY = rY;
            this.repObj = repObj;
            this.rAlignH = rAlignH;
            this.rAlignV = rAlignV;
        }

        internal void Draw(XGraphics gfx, double rOffsetX, double rOffsetY)
        {
            double rLeft = rOffsetX + rX - rAlignH * repObj.rBoxWidthMM;
            double rTop = rOffsetY + rY - rAlignV * repObj.rBoxHeightMM;
            repObj.Draw(gfx, rLeft, rTop);
        }
    }

    /// <summary>Writes the report's pages as a PDF through PDFsharp.</summary>
    public class PdfFormatter
    {
        public void Create(Report report, Stream stream)
        {
            using (PdfDocument document = new PdfDocument())
            {
                foreach (Page page in report.pages)
                {
                    PdfPage pdfPage = document.AddPage();
                    pdfPage.Width = XUnit.FromMillimeter(Page.rPageWidthMM);
                    pdfPage.Height = XUnit.FromMillimeter(Page.rPageHeightMM);
                    using (XGraphics gfx = XGraphics.FromPdfPage(pdfPage))
                    {
                        foreach (Placed placed in page.items)
                        {
                            placed.Draw(gfx, 0, 0);
                        }
                    }
                }
                document.Save(stream, false);
            }
        }
    }

    /// <summary>Unit conversions.</summary>
    public static class RT
    {
        public static double rPointFromMM(double rMM)
        {
            return rMM * 72.0 / 25.4;
        }

        internal static double rMMFromPoint(double rPoint)
        {
            return rPoint * 25.4 / 72.0;
        }
    }

    public enum TextSplitMode
    {
        /// <summary>A line may break between any two characters.</summary>
        SplitCharByChar
    }

    [Serializable]
    public class ReportException : Exception
    {
        public ReportException(string message) : base(message) { }
    }
}
