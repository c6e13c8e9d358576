/*
 * Draws a rounded-rectangle border with a triangular pointer, like a tooltip callout, around a
 * single child. Measuring reserves the border width on every side plus the pointer length on the
 * chosen side. Arranging places the child inside that margin and rebuilds a frozen outline
 * geometry, and rendering fills and strokes that cached geometry. The pen is cached too and is
 * cleared whenever the brush or width changes, so it is rebuilt on the next render.
 */
namespace Planner
{
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

/// <summary>
/// https://stackoverflow.com/questions/1012116/how-do-i-draw-a-tooltip-with-a-pointer-in-wpf
/// </summary>
public class PointyBorder : Decorator
{
    /// <summary>
    /// A brush change needs only a redraw, but its callback also clears the cached pen so the new
    /// brush is used.
    /// </summary>
    public static readonly DependencyProperty BorderBrushProperty =
        DependencyProperty.Register("BorderBrush", typeof(Brush), typeof(PointyBorder),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender,
                OnBorderAffected));

    private static void OnBorderAffected(DependencyObject d, DependencyPropertyChangedEventArgs a)
    {
        ((PointyBorder)d).borderPen = null;
    }

    public static readonly DependencyProperty BackgroundProperty =
        DependencyProperty.Register("Background", typeof(Brush), typeof(PointyBorder),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// The width affects measure because it changes the reserved margin; it also clears the cached
    /// pen.
    /// </summary>
    public static readonly DependencyProperty BorderWidthProperty =
        DependencyProperty.Register("BorderWidth", typeof(double), typeof(PointyBorder),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsMeasure,
                OnBorderAffected));

    public static readonly DependencyProperty CornerRadiusProperty =
        DependencyProperty.Register("CornerRadius", typeof(double), typeof(PointyBorder),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsArrange));

    /// <summary>
    /// The pointer length defaults to 20 and is added to the margin on the side named by PointSide,
    /// which defaults to Top.
    /// </summary>
    public static readonly DependencyProperty PointLengthProperty =
        DependencyProperty.Register("PointLength", typeof(double), typeof(PointyBorder),
            new FrameworkPropertyMetadata(20d, FrameworkPropertyMetadataOptions.AffectsMeasure));

    public static readonly DependencyProperty PointSideProperty =
        DependencyProperty.Register("PointSide", typeof(Dock), typeof(PointyBorder),
            new FrameworkPropertyMetadata(Dock.Top, FrameworkPropertyMetadataOptions.AffectsMeasure));

    public Brush BorderBrush
    {
        get { return (Brush)GetValue(BorderBrushProperty); }
        set { SetValue(BorderBrushProperty, value); }
    }

    public Brush Background
    {
        get { return (Brush)GetValue(BackgroundProperty); }
        set { SetValue(BackgroundProperty, value); }
    }

    public double BorderWidth
    {
        get { return (double)GetValue(BorderWidthProperty); }
        set { SetValue(BorderWidthProperty, value); }
    }

    public double CornerRadius
    {
        get { return (double)GetValue(CornerRadiusProperty); }
        set { SetValue(CornerRadiusProperty, value); }
    }

    public double PointLength
    {
        get { return (double)GetValue(PointLengthProperty); }
        set { SetValue(PointLengthProperty, value); }
    }

    public Dock PointSide
    {
        get { return (Dock)GetValue(PointSideProperty); }
        set { SetValue(PointSideProperty, value); }
    }

    /// <summary>
    /// The geometry is built in ArrangeOverride and only read in OnRender, so rendering relies on
    /// an arrange pass having run first.
    /// </summary>
    private Geometry cachedGeometry;
    private Pen borderPen;

    /// <summary>
    /// Traces the outline clockwise from the top-left corner. The top edge is broken by a pointer
    /// when PointSide is Top, and each corner gets a quarter-circle arc of CornerRadius when the
    /// radius is positive. The rectangle is inset by half the border width, plus the pointer length
    /// on the pointer side, so the stroke, which is centered on the outline, stays inside the
    /// element.
    /// </summary>
    private void GenerateGeometry(StreamGeometryContext ctx, Size size)
    {
        double borderWidth = BorderWidth;
        Thickness translate = GetBorderThickness(borderWidth / 2);
        Rect r = HelperDeflateRect(new Rect(size), translate);
        double x = r.Left, y = r.Top, w = r.Width, h = r.Height, rad = CornerRadius, offset = borderWidth / 2;

        Dock pointSide = PointSide;

        ctx.BeginFigure(new Point(x + rad, y), true, true);

        if (pointSide == Dock.Top)
        {
            ctx.LineTo(new Point(w / 2 - PointLength, r.Top), true, true);
            // The tip sits half a border width from the top. With a border width of 2 and a
            // pointer length of 20, the top edge is at y 21 and the tip at y 1.
            ctx.LineTo(new Point(w / 2, offset), true, true);
            ctx.LineTo(new Point(w / 2 + PointLength, r.Top), true, true);
        }

        ctx.LineTo(new Point(x + w - rad, y), true, true);
        if (rad > 0)
            ctx.ArcTo(new Point(x + w, y + rad), new Size(rad, rad), 90, false, SweepDirection.Clockwise, true, true);

        ctx.LineTo(new Point(x + w, y + h - rad), true, true);
        if (rad > 0)
            ctx.ArcTo(new Point(x + w - rad, y + h), new Size(rad, rad), 90, false, SweepDirection.Clockwise, true, true);

        ctx.LineTo(new Point(x + rad, y + h), true, true);
        if (rad > 0)
            ctx.ArcTo(new Point(x, y + h - rad), new Size(rad, rad), 90, false, SweepDirection.Clockwise, true, true);

        ctx.LineTo(new Point(x, y + rad), true, true);
        if (rad > 0)
            ctx.ArcTo(new Point(x + rad, y), new Size(rad, rad), 90, false, SweepDirection.Clockwise, true, true);

        ctx.Close();
    }

    /// <summary>
    /// Returns the given width on every side plus PointLength on the PointSide side; for example,
    /// width 2 with a Top pointer of 20 gives (2, 22, 2, 2).
    /// </summary>
    private Thickness GetBorderThickness(double borderWidth)
    {
        return new Thickness
            (
               borderWidth + (PointSide == Dock.Left ? PointLength : 0),
               borderWidth + (PointSide == Dock.Top ? PointLength : 0),
               borderWidth + (PointSide == Dock.Right ? PointLength : 0),
               borderWidth + (PointSide == Dock.Bottom ? PointLength : 0)
            );
    }

    /// <summary>
    /// Gives the child whatever is left of the constraint after the margin, never below zero, and
    /// asks for the child's desired size plus the margin. With no child, the margin alone is the
    /// desired size.
    /// </summary>
    protected override Size MeasureOverride(Size constraint)
    {
        UIElement child = Child;
        Thickness thickness = GetBorderThickness(BorderWidth);
        Size border = new Size(thickness.Left + thickness.Right,
                               thickness.Top + thickness.Bottom);
        if (child != null)
        {
            Size childSize = new Size(
                Math.Max(0, constraint.Width - border.Width),
                Math.Max(0, constraint.Height - border.Height));
            child.Measure(childSize);
            Size childDesiredSize = child.DesiredSize;
            return new Size(border.Width + childDesiredSize.Width,
                border.Height + childDesiredSize.Height);
        }
        return border;
    }

    protected override Size ArrangeOverride(Size arrangeSize)
    {
        Thickness thickness = GetBorderThickness(BorderWidth);
        Rect finalRect = new Rect(arrangeSize);
        Rect innerRect = HelperDeflateRect(finalRect, thickness);
        UIElement child = Child;
        if (child != null)
            child.Arrange(innerRect);

        StreamGeometry geometry = new StreamGeometry();
        using (StreamGeometryContext ctx = geometry.Open())
        {
            GenerateGeometry(ctx, arrangeSize);
        }
        geometry.Freeze();
        cachedGeometry = geometry;

        Size size = arrangeSize;
        return size;
    }

    protected override void OnRender(DrawingContext dc)
    {
        // The pen is created lazily and only when the width is positive and a brush is set;
        // otherwise the geometry is filled with no outline. The pen is frozen only when the brush
        // is already frozen.
        if (borderPen == null && BorderWidth > 0 && BorderBrush != null)
        {
            borderPen = new Pen
                {
                    Brush = BorderBrush,
                    Thickness = BorderWidth
                };
            if (BorderBrush.IsFrozen)
                borderPen.Freeze();
        }
        dc.DrawGeometry(Background, borderPen, cachedGeometry);
    }

    /// <summary>
    /// Clamps width and height at zero, so a thickness larger than the rectangle yields an empty
    /// size rather than a negative one.
    /// </summary>
    private static Rect HelperDeflateRect(Rect rt, Thickness thick)
    {
        return new Rect(rt.Left + thick.Left, rt.Top + thick.Top,
            Math.Max(0.0, rt.Width - thick.Left - thick.Right),
            Math.Max(0.0, rt.Height - thick.Top - thick.Bottom));
    }

    /// <summary>
    /// Marks left clicks as handled so they stop bubbling to parent elements.
    /// </summary>
    protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
    {
        e.Handled = true;
    }

}

}
