// Stand-in for Report.NET's report objects and pen/brush properties: RepObj, RepString, RepRect, PenProp, PenPropMM, BrushProp.
using System.Drawing;
using PdfSharp.Drawing;

namespace Root.Reports
{
    /// <summary>Something drawn on a page, with a size in millimetres and a default alignment at its point.</summary>
    public abstract class RepObj
    {
        internal const double rAlignLeft = 0, rAlignCenter = 0.5, rAlignRight = 1;
        internal const double rAlignTop = 0, rAlignBottom = 1;

        internal double rAlignH = rAlignLeft;
        internal double rAlignV = rAlignBottom;

        internal abstract double rBoxWidthMM { get; }
        internal abstract double rBoxHeightMM { get; }

        /// <summary>Draws the object with its top left corner at the given point (millimetres).</summary>
        internal abstract void Draw(XGraphics gfx, double rLeftMM, double rTopMM);

        internal static XPoint Pt(double rXMM, double rYMM)
        {
            return new XPoint(RT.rPointFromMM(rXMM), RT.rPointFromMM(rYMM));
        }

        internal static XColor XColorOf(Color color)
        {
            return XColor.FromArgb(color.A, color.R, color.G, color.B);
        }
    }

    /// <summary>One line of text in a font. Its box reaches from the ascent to the baseline, so AddMM puts the baseline at y.</summary>
    public class RepString : RepObj
    {
        internal readonly FontProp fontProp;
        internal readonly string sText;

        public RepString(FontProp fontProp, string sText)
        {
            // The font is copied, so later changes to the caller's FontProp don't reach this text.
            this.fontProp = fontProp.Copy();
            this.sText = sText ?? "";
        }

        internal override double rBoxWidthMM
        {
            get { return fontProp.rWidthMM(sText); }
        }

        internal override double rBoxHeightMM
        {
            get { return fontProp.rAscentMM; }
        }

        internal override void Draw(XGraphics gfx, double rLeftMM, double rTopMM)
        {
            if (sText.Length == 0 || fontProp.color.A == 0)
                return;
            XPoint baseline = Pt(rLeftMM, rTopMM + fontProp.rAscentMM);
            gfx.DrawString(sText, fontProp.XFont(), new XSolidBrush(XColorOf(fontProp.color)), baseline.X, baseline.Y);
        }
    }

    /// <summary>A rectangle outline; width and height in points.</summary>
    public class RepRect : RepObj
    {
        private readonly PenProp penProp;
        private readonly double rWidthPoint, rHeightPoint;

        public RepRect(PenProp penProp, double rWidth, double rHeight)
        {
            this.penProp = penProp;
            rWidthPoint = rWidth;
            rHeightPoint = rHeight;
        }

        internal override double rBoxWidthMM
        {
            get { return RT.rMMFromPoint(rWidthPoint); }
        }

        internal override double rBoxHeightMM
        {
            get { return RT.rMMFromPoint(rHeightPoint); }
        }

        internal override void Draw(XGraphics gfx, double rLeftMM, double rTopMM)
        {
            XPoint topLeft = Pt(rLeftMM, rTopMM);
            gfx.DrawRectangle(penProp.XPen(), topLeft.X, topLeft.Y, rWidthPoint, rHeightPoint);
        }
    }

    /// <summary>A horizontal line (cell borders of the layout managers).</summary>
    internal class RepLineH : RepObj
    {
        private readonly PenProp penProp;
        private readonly double rLengthMM;

        internal RepLineH(PenProp penProp, double rLengthMM)
        {
            this.penProp = penProp;
            this.rLengthMM = rLengthMM;
            rAlignV = rAlignTop;
        }

        internal override double rBoxWidthMM { get { return rLengthMM; } }
        internal override double rBoxHeightMM { get { return 0; } }

        internal override void Draw(XGraphics gfx, double rLeftMM, double rTopMM)
        {
            gfx.DrawLine(penProp.XPen(), Pt(rLeftMM, rTopMM), Pt(rLeftMM + rLengthMM, rTopMM));
        }
    }

    /// <summary>A filled rectangle without outline (cell backgrounds of the layout managers).</summary>
    internal class RepFill : RepObj
    {
        private readonly BrushProp brushProp;
        private readonly double rW, rH;

        internal RepFill(BrushProp brushProp, double rWidthMM, double rHeightMM)
        {
            this.brushProp = brushProp;
            rW = rWidthMM;
            rH = rHeightMM;
            rAlignV = rAlignTop;
        }

        internal override double rBoxWidthMM { get { return rW; } }
        internal override double rBoxHeightMM { get { return rH; } }

        internal override void Draw(XGraphics gfx, double rLeftMM, double rTopMM)
        {
            if (brushProp.color.A == 0)
                return;
            XPoint topLeft = Pt(rLeftMM, rTopMM);
            gfx.DrawRectangle(new XSolidBrush(XColorOf(brushProp.color)), topLeft.X, topLeft.Y, RT.rPointFromMM(rW), RT.rPointFromMM(rH));
        }
    }

    /// <summary>A pen; width in points.</summary>
    public class PenProp
    {
        internal readonly double rWidthPoint;
        internal readonly Color color;

        public PenProp(Report report, double rWidth, Color color)
        {
            rWidthPoint = rWidth;
            this.color = color;
        }

        internal XPen XPen()
        {
            return new XPen(RepObj.XColorOf(color), rWidthPoint);
        }
    }

    /// <summary>A pen; width in millimetres.</summary>
    public class PenPropMM : PenProp
    {
        public PenPropMM(Report report, double rWidthMM, Color color) : base(report, RT.rPointFromMM(rWidthMM), color)
        {
        }
    }

    public class BrushProp
    {
        internal readonly Color color;

        public BrushProp(Report report, Color color)
        {
            this.color = color;
        }
    }
}
