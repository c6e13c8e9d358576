/*
 * Models one category of a pivot axis as a tree of points built from caller-supplied lists or
 * hierarchies, with every created point indexed by its key. A dimension can be chained to a child
 * dimension, so each leaf point shows the child dimension's points beneath it. Changing the chain
 * detaches the links below it, then asks the owning PivotTable and every point to refresh.
 * Expansion changes on points bubble up through parent dimensions to the PivotTable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using M3.Presentation.ViewModel;

namespace LanvoTo.Client.Advanced.Pivot
{
    public class Dimension : ViewModel
    {
        private PivotTable pivot;
        private List<DimensionPoint> points;
        private Dictionary<Object, DimensionPoint> headerLookup;
        private string name;
        private string id;
        private string accentColor;
        private Dimension childDimension;
        private Dimension parentDimension;
        
        /// <summary>
        /// Shared sentinel with no pivot, so its expand and contract commands can never execute;
        /// ChildDimension returns it when no child is set.
        /// </summary>
        public static readonly Dimension NullDimension = new Dimension(null, null, "null") {accentColor = "0x00000000"};

        public ICommand ExpandCommand { get; private set; }
        public ICommand ContractCommand { get; private set; }

        internal Dimension(PivotTable pivot, string name, string id)
        {
            this.pivot = pivot;
            this.name = name;
            this.id = id;
            this.points = new List<DimensionPoint>();
            this.headerLookup = new Dictionary<object, DimensionPoint>();
            this.ExpandCommand = new DelegateCommand(OnExpand, () => pivot != null);
            this.ContractCommand = new DelegateCommand(OnContract, () => pivot != null);
        }

        /// <summary>
        /// Walks the lookup rather than the top-level list, so points at every depth are expanded;
        /// leaves stay collapsed because IsExpanded refuses points without children.
        /// </summary>
        private void OnExpand()
        {
            foreach (DimensionPoint point in headerLookup.Values)
            {
                point.IsExpanded = true;
            }
        }

        private void OnContract()
        {
            foreach (DimensionPoint point in headerLookup.Values)
            {
                point.IsExpanded = false;
            }
        }

        internal PivotTable Pivot
        {
            get { return pivot; }
        }

        public IEnumerable<Dimension> UsedDimensions
        {
            get
            {
                // Yields the dimension followed by its child chain; for example, A with child B
                // with child C yields A, B, C.
                return childDimension == null ? new[] { this } : new[] { this }.Concat(childDimension.UsedDimensions);
            }
        }

        public Dimension ChildDimension
        {
            get { return childDimension ?? NullDimension; }
            set
            {
                // Any change first detaches the whole current chain below, so assigning this
                // dimension itself or NullDimension just removes the child.
                if (childDimension != value)
                {
                    ClearSubDimensions();
                    if (value != this && value != NullDimension)
                    {
                        childDimension = value;
                        childDimension.parentDimension = this;
                        NotifyDimensionChange();
                    }
                }
            }
        }

        public void ClearSubDimensions()
        {
            if (childDimension != null)
            {
                childDimension.ClearSubDimensions();
                childDimension.parentDimension = null;
                childDimension = null;
                NotifyDimensionChange();
            }
        }

        private void NotifyDimensionChange()
        {
            // The pivot refreshes its facts and selection lists, then each point drops its cached
            // child points so that leaves pick up the new child dimension's points.
            pivot.OnViewSelectionChanged();
            RaisePropertyChangedEvent("ChildDimension", "HeaderPoints", "VisiblePoints");
            foreach (DimensionPoint point in points)
            {
                point.UpdateChildPoints();
            }
        }

        public Dimension ParentDimension
        {
            get { return parentDimension; }
        }

        public void AddPointList<T>(IEnumerable<T> items, Func<T, DimensionPointInfo> getInfo)
        {
            points.AddRange(items.Select(i => CreatePoint(i, getInfo(i))));
        }

        public void AddGroupNodeHierarchy<G, N>(IEnumerable<G> groups, Func<G, IEnumerable<N>> getNodes, Func<N, IEnumerable<N>> getSubnodes, Func<G, DimensionPointInfo> groupInfo, Func<N, DimensionPointInfo> nodeInfo)
        {
            Func<IEnumerable<N>,IEnumerable<DimensionPoint>> converter = null;
            // The converter refers to itself, so it is declared first. CreatePoint calls ToList on
            // the children, which forces the lazy recursion and builds the whole tree as the top
            // level is added. Null node or subnode lists count as empty.
            converter = ns => ns.Select(n => CreatePoint(n, nodeInfo(n), converter(getSubnodes(n) ?? Enumerable.Empty<N>()))); 
            points.AddRange(groups.Select(g => CreatePoint(g, groupInfo(g), converter(getNodes(g) ?? Enumerable.Empty<N>()))));
        }

        public void AddNodeLeafHierarchy<N, L>(IEnumerable<N> nodes, Func<N, IEnumerable<N>> getSubnodes, Func<N, IEnumerable<L>> getLeaves, Func<N, DimensionPointInfo> nodeInfo, Func<L, DimensionPointInfo> leafInfo) 
        {
            Func<IEnumerable<N>, IEnumerable<DimensionPoint>> converter = null;
            // Each node's children are its leaves first and then its subnodes, built recursively
            // in the same way.
            converter = os => os.Select(o => CreatePoint(o, nodeInfo(o), (getLeaves(o) ?? Enumerable.Empty<L>()).Select(l => CreatePoint(l, leafInfo(l))).Concat(converter(getSubnodes(o) ?? Enumerable.Empty<N>()))));
            points.AddRange(converter(nodes));
        }

        private DimensionPoint CreatePoint(object key, DimensionPointInfo info)
        {
            // Writes the key into the caller's info object. A key used twice leaves both points in
            // the tree, but the lookup keeps only the later one.
            info.Key = key;
            DimensionPoint point = new DimensionPoint(this, info);
            headerLookup[key] = point;
            return point;
        }

        private DimensionPoint CreatePoint(object key, DimensionPointInfo info, IEnumerable<DimensionPoint> childpoints)
        {
            info.Key = key;
            DimensionPoint point = new DimensionPoint(this, info, childpoints.ToList());
            headerLookup[key] = point;
            return point;
        }

        public DimensionPoint LookupPoint(object key)
        {
            DimensionPoint point;
            headerLookup.TryGetValue(key, out point);
            return point;
        }

        public List<DimensionPoint> Points
        {
            get { return points; }
        }

        public IEnumerable<DimensionPoint> HeaderPoints
        {
            get { return points.Where(p => !p.IsHidden); }
        }

        public int VisiblePointCount
        {
            get { return VisiblePoints.Count(); }
        }

        public IEnumerable<DimensionPoint> VisiblePoints
        {
            get { return points.SelectMany(p => p.VisiblePoints); }
        }

        /// <summary>
        /// Reading collects the ids of expanded points; writing expands exactly the points whose id
        /// is in the set and collapses the rest.
        /// </summary>
        public IEnumerable<string> ExpandedPointIds
        {
            get { return points.SelectMany(p => p.GetExpandedIds()); }
            set { points.ForEach(p => p.SetExpandedIds(value)); }
        }

        internal void ExpandStateChanged()
        {
            // Counts may change at this level and at every parent level, and the pivot's facts
            // depend on them.
            RaisePropertyChangedEvent("VisiblePointCount");
            if (parentDimension != null)
            {
                parentDimension.ExpandStateChanged();
            }
            pivot.ExpandStateChanged();
        }

        public string Name
        {
            get { return name; }
        }

        public string AccentColor
        {
            get { return accentColor; }
            set { accentColor = value; }
        }

        public override String ToString()
        {
            return name;
        }

        public string Id
        {
            get { return id; }
        }
    }

    public partial class SubDimensionPoint : DimensionPoint
    {
        private DimensionPoint parent;
        private DimensionPoint subPoint;

        /// <summary>
        /// Copies of a child dimension's point report the key of the point they were made from.
        /// </summary>
        public override DimensionPoint PointKey
        {
            get { return subPoint.PointKey; }
        }

        public override IEnumerable<DimensionPoint> GetFilterPoints()
        {
            // Filter points are the parent chain's filter points followed by the parent; for
            // example, a copy under copy S, which sits under top point P, yields P then S.
            var subpoints = parent.GetFilterPoints();
            var result = new[] { parent };
            return subpoints != null ? subpoints.Concat(result) : result;
        }
    }
}
