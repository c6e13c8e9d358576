/*
 * Represents one node of a dimension's point tree and decides what that node contributes to the
 * pivot grid. Its children are its own hierarchy points. A point without them instead gets lazily
 * made copies of the child dimension's top-level points, cached until UpdateChildPoints clears
 * them. Expansion chooses the visible set: a hidden point shows nothing, an expanded one shows its
 * children's visible points, and any other point shows itself. Each change notifies the dimension
 * and invalidates counts up the parent chain.
 */
using System.Collections.Generic;
using System.Linq;
using M3.Presentation.ViewModel;

namespace LanvoTo.Client.Advanced.Pivot
{
    public class DimensionPoint : ViewModel
    {
        private DimensionPointInfo info;
        private Dimension dimension;
        private IEnumerable<DimensionPoint> points;
        /// <summary>
        /// Cache for ChildPoints: null means not yet computed, and empty means there are no
        /// sub-dimension copies.
        /// </summary>
        private IEnumerable<DimensionPoint> subdimensionPoints;
        private DimensionPoint parent;
        private bool isExpanded;

        public DimensionPoint(Dimension dimension, DimensionPointInfo info)
            : this(dimension, info, Enumerable.Empty<DimensionPoint>())
        {
        }

        public DimensionPoint(Dimension dimension, DimensionPointInfo info, IEnumerable<DimensionPoint> points)
        {
            this.dimension = dimension;
            this.info = info;
            this.points = points;
            foreach (DimensionPoint point in points)
            {
                point.parent = this;
            }
        }

        public string Name
        {
            get { return info.Name; }
        }

        public string NameWithPath
        {
            // Joins names up the parent chain with backslashes, so "North" under "Sales" gives
            // "Sales\North"; copies under a point include that point's path.
            get { return (parent != null ? parent.NameWithPath + @"\" : string.Empty) + info.Name; }
        }

        public DimensionPointInfo PointInfo
        {
            get { return info; }
        }

        public Dimension Dimension
        {
            get { return dimension; }
        }

        public virtual IEnumerable<DimensionPoint> Points
        {
            get { return points; }
        }

        public virtual DimensionPoint PointKey
        {
            get { return this; }
        }

        internal void UpdateChildPoints()
        {
            // Dropping the cache lets the next read rebuild copies from the current child
            // dimension; a point left without children is collapsed.
            subdimensionPoints = null;
            RaisePropertyChangedEvent("HeaderPoints");
            foreach (DimensionPoint point in ChildPoints)
            {
                point.UpdateChildPoints();
            }
            if (!ChildPoints.Any())
            {
                IsExpanded = false;
            }
        }

        private IEnumerable<DimensionPoint> ChildPoints
        {
            get
            {
                if (subdimensionPoints == null)
                {
                    // Only points without their own children get copies. When no child is set,
                    // ChildDimension yields NullDimension, whose empty point list leaves the cache
                    // empty.
                    if (!points.Any() && dimension.ChildDimension != null)
                    {
                        subdimensionPoints = Dimension.ChildDimension.Points.ToList().Select(hp => new SubDimensionPoint(this, hp)).ToList();
                        foreach (DimensionPoint subdimensionPoint in subdimensionPoints)
                        {
                            subdimensionPoint.parent = this;
                        }
                    }
                    else
                    {
                        subdimensionPoints = Enumerable.Empty<DimensionPoint>();
                    }
                }
                // An empty cache falls back to the point's own children.
                return subdimensionPoints.Any() ? subdimensionPoints : points;
            }
        }

        public virtual IEnumerable<DimensionPoint> HeaderPoints
        {
            get { return ChildPoints.Where(p => !p.IsHidden); }
        }

        public virtual bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                if (isExpanded != value)
                {
                    // A point with no children stays collapsed even when set to true, though the
                    // notifications below still run.
                    isExpanded = value && ChildPoints.Any();
                    dimension.ExpandStateChanged();
                    RaisePropertyChangedEvent("IsExpanded");
                    InvalidateVisiblePoints();
                }
            }
        }

        public virtual IEnumerable<DimensionPoint> GetIncludedPoints()
        {
            // Returns the leaves of the point's own hierarchy, ignoring sub-dimension copies. For
            // example, G with children N1 and N2, where N2 holds N3, gives N1 and N3, and a leaf
            // gives itself.
            return points.Any() ? points.SelectMany(h => h.GetIncludedPoints()) : new[] { this };
        }

        public virtual IEnumerable<DimensionPoint> GetFilterPoints()
        {
            return null;
        }

        public virtual bool IsHidden
        {
            // Hidden only when the pivot hides empty points and its data holds no facts for this
            // point.
            get { return Dimension.Pivot.HideEmptyPoints && !Dimension.Pivot.Data.HasFacts(this); }
        }

        private void InvalidateVisiblePoints()
        {
            RaisePropertyChangedEvent("VisiblePoints", "VisiblePointCount");
            if (parent != null)
            {
                parent.InvalidateVisiblePoints();
            }
        }

        public IEnumerable<DimensionPoint> VisiblePoints
        {
            get
            {
                return IsHidden
                           ? Enumerable.Empty<DimensionPoint>()
                           : (isExpanded ? ChildPoints.SelectMany(p => p.VisiblePoints) : new[] {this});
            }
        }

        public int VisiblePointCount
        {
            get { return VisiblePoints.Count(); }
        }

        public IEnumerable<string> GetExpandedIds()
        {
            // Descends only through expanded points, so an expanded point under a collapsed parent
            // is not reported.
            return isExpanded ? new[] { info.Id }.Concat(points.SelectMany(p => p.GetExpandedIds())) : Enumerable.Empty<string>();
        }

        public void SetExpandedIds(IEnumerable<string> expanded)
        {
            IsExpanded = expanded.Contains(info.Id);
            foreach (DimensionPoint point in points)
            {
                point.SetExpandedIds(expanded);
            }
        }
    }
}
