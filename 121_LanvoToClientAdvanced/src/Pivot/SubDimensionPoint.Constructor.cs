namespace LanvoTo.Client.Advanced.Pivot
{
    /// <summary>
    /// The rest of SubDimensionPoint: a point of the child dimension shown under a leaf point of
    /// its parent dimension, named and placed as the child point.
    /// </summary>
    public partial class SubDimensionPoint
    {
        public SubDimensionPoint(DimensionPoint parent, DimensionPoint subPoint)
            : base(subPoint.Dimension, subPoint.PointInfo)
        {
            this.parent = parent;
            this.subPoint = subPoint;
        }
    }
}
