// Stand-in for Report.NET's fonts: FontDef, FontProp, FontPropMM; the faces are Debian's DejaVu TrueType files, handed to PDFsharp by a font resolver.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace Root.Reports
{
    /// <summary>A font family of the report. The standard PDF families are drawn with the DejaVu family of the same kind.</summary>
    public class FontDef
    {
        public enum StandardFont
        {
            Helvetica
        }

        /// <summary>Family names this stand-in knows, and the DejaVu family (file name stem) that draws each.</summary>
        private static readonly Dictionary<string, string> families = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "Helvetica", DejaVuFonts.Sans }, { "Arial", DejaVuFonts.Sans }, { "DejaVu Sans", DejaVuFonts.Sans },
            { "Times-Roman", DejaVuFonts.Serif }, { "Times", DejaVuFonts.Serif }, { "Times New Roman", DejaVuFonts.Serif }, { "DejaVu Serif", DejaVuFonts.Serif },
            { "Courier", DejaVuFonts.Mono }, { "Courier New", DejaVuFonts.Mono }, { "DejaVu Sans Mono", DejaVuFonts.Mono },
        };

        internal readonly string sFamily;

        public FontDef(Report report, StandardFont standardFont) : this(report, standardFont.ToString())
        {
        }

        /// <summary>Throws ReportException for a family it doesn't know or whose font file is not installed.</summary>
        public FontDef(Report report, string sFontName)
        {
            string family;
            if (sFontName == null || !families.TryGetValue(sFontName.Trim(), out family))
                throw new ReportException("Unknown font family '" + sFontName + "'");
            if (DejaVuFonts.FindFile(family + ".ttf") == null)
                throw new ReportException("Font file " + family + ".ttf not found (Debian package fonts-dejavu-core)");
            DejaVuFonts.Install();
            sFamily = family;
        }
    }

    /// <summary>A font in a size and style. Sizes are the em size in millimetres.</summary>
    public class FontProp
    {
        private static readonly object measureLock = new object();
        private static XGraphics measureContext;

        public FontDef fontDef;
        public double rSizeMM;
        public bool bBold;
        public bool bItalic;
        public bool bUnderline;
        public Color color = Color.Black;

        protected FontProp(FontDef fontDef, double rSizeMM)
        {
            this.fontDef = fontDef;
            this.rSizeMM = rSizeMM;
        }

        internal FontProp Copy()
        {
            FontProp copy = new FontPropMM(fontDef, rSizeMM);
            copy.bBold = bBold;
            copy.bItalic = bItalic;
            copy.bUnderline = bUnderline;
            copy.color = color;
            return copy;
        }

        private XFont xFont_Last;
        private string sKey_Last;

        /// <summary>The PDFsharp font for the current family, size and style (kept while they stay the same).</summary>
        internal XFont XFont()
        {
            XFontStyleEx style = XFontStyleEx.Regular;
            if (bBold) style |= XFontStyleEx.Bold;
            if (bItalic) style |= XFontStyleEx.Italic;
            if (bUnderline) style |= XFontStyleEx.Underline;
            double rSizePoint = RT.rPointFromMM(rSizeMM);
            string sKey = fontDef.sFamily + "|" + rSizePoint.ToString("R") + "|" + style;
            XFont font = xFont_Last;
            if (font == null || sKey != sKey_Last)
            {
                // WinAnsi keeps the page text readable byte by byte (as Report.NET's standard fonts are).
                font = new XFont(fontDef.sFamily, rSizePoint, style, new XPdfFontOptions(PdfFontEncoding.WinAnsi));
                xFont_Last = font;
                sKey_Last = sKey;
            }
            return font;
        }

        private double rFromDesignUnits(int units)
        {
            XFontMetrics metrics = XFont().Metrics;
            return rSizeMM * units / metrics.UnitsPerEm;
        }

        /// <summary>Distance from one baseline to the next, in millimetres.</summary>
        public double rLineFeedMM
        {
            get { return rFromDesignUnits(XFont().Metrics.LineSpacing); }
        }

        internal double rAscentMM
        {
            get { return rFromDesignUnits(XFont().Metrics.Ascent); }
        }

        internal double rWidthMM(string sText)
        {
            if (string.IsNullOrEmpty(sText))
                return 0;
            XFont font = XFont();
            lock (measureLock)
            {
                if (measureContext == null)
                    measureContext = XGraphics.CreateMeasureContext(new XSize(10000, 10000), XGraphicsUnit.Point, XPageDirection.Downwards, null);
                return RT.rMMFromPoint(measureContext.MeasureString(sText, font).Width);
            }
        }

        /// <summary>
        /// The next line of sText from iStart that fits in rWidthMax (points), breaking between any two
        /// characters and at line ends. iStart moves past the line and its line end; after the last line it
        /// is sText.Length + 1. A line always takes at least one character.
        /// </summary>
        public string sGetTextLine(string sText, double rWidthMax, ref int iStart, TextSplitMode textSplitMode)
        {
            if (iStart >= sText.Length)
            {
                iStart = sText.Length + 1;
                return "";
            }
            int iEnd = sText.IndexOf('\n', iStart);
            if (iEnd < 0)
                iEnd = sText.Length;
            double rWidthMaxMM = RT.rMMFromPoint(rWidthMax);
            int i = iStart;
            while (i < iEnd && rWidthMM(sText.Substring(iStart, i + 1 - iStart).TrimEnd('\r')) <= rWidthMaxMM)
                i++;
            if (i == iStart && i < iEnd)
                i++;
            string sLine = sText.Substring(iStart, i - iStart).TrimEnd('\r');
            iStart = i == iEnd ? iEnd + 1 : i;
            return sLine;
        }

        internal int iLineCount(string sText, double rWidthMM)
        {
            int iLines = 0;
            int n = 0;
            while (n <= sText.Length)
            {
                sGetTextLine(sText, RT.rPointFromMM(rWidthMM), ref n, TextSplitMode.SplitCharByChar);
                iLines++;
            }
            return iLines;
        }

        /// <summary>
        /// A copy of this font whose text, broken into lines of rWidthMM, takes at most rHeightMaxMM: the size is
        /// lowered step by step for as long as the text is higher, but never below rSizeMinMM and never raised.
        /// </summary>
        public FontProp fontProp_GetBestFitMM(string sText, double rWidthMM, double rHeightMaxMM, double rSizeMinMM)
        {
            FontProp fit = Copy();
            while (fit.rSizeMM > rSizeMinMM && fit.iLineCount(sText, rWidthMM) * fit.rLineFeedMM > rHeightMaxMM)
                fit.rSizeMM = Math.Max(rSizeMinMM, fit.rSizeMM * 0.9);
            return fit;
        }
    }

    public class FontPropMM : FontProp
    {
        public FontPropMM(FontDef fontDef, double rSizeMM) : base(fontDef, rSizeMM)
        {
        }
    }

    /// <summary>Finds the DejaVu font files in the system's font folders and serves them to PDFsharp.</summary>
    internal class DejaVuFonts : IFontResolver
    {
        internal const string Sans = "DejaVuSans", Serif = "DejaVuSerif", Mono = "DejaVuSansMono";

        private static readonly object installLock = new object();
        private static readonly Dictionary<string, string> files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        internal static void Install()
        {
            lock (installLock)
            {
                if (GlobalFontSettings.FontResolver == null)
                    GlobalFontSettings.FontResolver = new DejaVuFonts();
            }
        }

        /// <summary>Full path of a font file in the usual font folders, or null.</summary>
        internal static string FindFile(string sFileName)
        {
            lock (files)
            {
                string path;
                if (files.TryGetValue(sFileName, out path))
                    return path;
                string[] roots = { Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "/usr/share/fonts", "/usr/local/share/fonts" };
                foreach (string root in roots)
                {
                    if (string.IsNullOrEmpty(root) || !Directory.Exists(root))
                        continue;
                    string[] found = Directory.GetFiles(root, sFileName, SearchOption.AllDirectories);
                    if (found.Length > 0)
                    {
                        path = found[0];
                        break;
                    }
                }
                files[sFileName] = path;
                return path;
            }
        }

        /// <summary>Bold and italic faces come from their own files; where such a file is missing, PDFsharp simulates the style.</summary>
        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            if (familyName != Sans && familyName != Serif && familyName != Mono)
                return null;
            string italic = familyName == Serif ? "Italic" : "Oblique";
            string face = familyName + (isBold || isItalic ? "-" : "") + (isBold ? "Bold" : "") + (isItalic ? italic : "");
            if (FindFile(face + ".ttf") != null)
                return new FontResolverInfo(face);
            face = familyName + (isBold ? "-Bold" : "");
            if (FindFile(face + ".ttf") != null)
                return new FontResolverInfo(face, false, isItalic);
            return new FontResolverInfo(familyName, isBold, isItalic);
        }

        public byte[] GetFont(string faceName)
        {
            string path = FindFile(faceName + ".ttf");
            return path == null ? null : File.ReadAllBytes(path);
        }
    }
}
