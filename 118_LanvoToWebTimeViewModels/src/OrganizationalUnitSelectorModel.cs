using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using M3.Presentation.ViewModel;

namespace LanvoTo.WebTime.ViewModels
{
    /// <summary>
    /// The organization's units as a tree of selector items, loaded from the server; with the
    /// root, the organization itself (a unit with an empty id) heads the tree and holds the top
    /// units. Enumerates every item depth first.
    /// </summary>
    public class OrganizationalUnitSelectorModel : ViewModel, IEnumerable<OrganizationalUnitSelectorModelItem>
    {
        /// <summary>
        /// The organization as a unit: empty internal id, no parent.
        /// </summary>
        public static readonly OrganizationalUnit RootUnit = new OrganizationalUnit
        {
            Id = new[] { new Identifier { Value = string.Empty } },
            Name = "/",
            SubUnits = new OrganizationalUnit[0]
        };

        private readonly bool includeRoot;
        private Dictionary<Identifier, OrganizationalUnitSelectorModelItem> index = new Dictionary<Identifier, OrganizationalUnitSelectorModelItem>();
        private List<OrganizationalUnitSelectorModelItem> roots = new List<OrganizationalUnitSelectorModelItem>();

        public event EventHandler OrganizationalUnitsLoaded;

        public OrganizationalUnitSelectorModel(ViewModel parent, bool includeRoot)
            : base(parent)
        {
            this.includeRoot = includeRoot;
            Refresh();
        }

        public bool IsLoaded { get; private set; }

        public List<OrganizationalUnitSelectorModelItem> Roots
        {
            get { return roots; }
        }

        public void Refresh()
        {
            DoAsyncWork(() => Load(), OnLoaded);
        }

        /// <summary>
        /// Loads the units on this thread.
        /// </summary>
        public void RefreshNow()
        {
            OnLoaded(Load());
        }

        private OrganizationalUnit[] Load()
        {
            return BocifModel.Current.GetOrganizationalUnitService().GetOrganizationalUnitDescendantsWithInclude(OrganizationIdentifier.Default, null, ViewPeriod.Always, null);
        }

        private void OnLoaded(OrganizationalUnit[] units)
        {
            var newIndex = new Dictionary<Identifier, OrganizationalUnitSelectorModelItem>();
            units = units ?? new OrganizationalUnit[0];
            if (includeRoot)
            {
                var root = new OrganizationalUnit { Id = RootUnit.Id, Name = RootUnit.Name, SubUnits = units };
                roots = new List<OrganizationalUnitSelectorModelItem> { OrganizationalUnitSelectorModelItem.Create(this, root, newIndex, 0) };
            }
            else
                roots = units.Select(u => OrganizationalUnitSelectorModelItem.Create(this, u, newIndex, 0)).ToList();
            index = newIndex;
            IsLoaded = true;
            RaisePropertyChangedEvent("Roots", "IsLoaded");
            var handler = OrganizationalUnitsLoaded;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// The item of the unit with this internal id, or null.
        /// </summary>
        public OrganizationalUnitSelectorModelItem GetItem(Identifier id)
        {
            OrganizationalUnitSelectorModelItem item;
            return id != null && index.TryGetValue(id, out item) ? item : null;
        }

        /// <summary>
        /// Expands the ancestors of the item so that it shows.
        /// </summary>
        public void ExpandTo(OrganizationalUnitSelectorModelItem item)
        {
            var node = item == null ? null : GetItem(item.Id);
            for (var parent = node == null ? null : node.Parent; parent != null; parent = parent.Parent)
                parent.IsExpanded = true;
        }

        public IEnumerator<OrganizationalUnitSelectorModelItem> GetEnumerator()
        {
            return roots.SelectMany(r => r).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
