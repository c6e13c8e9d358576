/*
 * Abstract base for enumerable sets of item containers, each tied to an item description and an
 * optional source container. FromDescription chooses the top-level kind, a tree collection when
 * the description has a tree reference and a flat one otherwise, both with no source. Derived
 * types supply enumeration, Count and the relations linking their items to the source. The base
 * uses those relations to build actions and to decide which values count as visible. Equality
 * depends on concrete type and description Uri only, so two collections of the same type over
 * different source items compare equal.
 */
using System;
using System.Collections.Generic;

namespace ZenvoVo
{
    public abstract class ItemContainerCollection : IEnumerable<ItemContainer>
    {
        /// <summary>
        /// Shared instance whose source and description are null.
        /// </summary>
        public static readonly ItemContainerCollection Empty = new EmptyItemContainerCollection();

        public static ItemContainerCollection FromDescription(PRITANEX.Shared.Items.ItemDescription description)
        {
            // Example: a description with a tree reference yields a TreeItemContainerCollection
            // starting at the top of the tree; without one, a FlatItemContainerCollection listing
            // all items.
            PRITANEX.Shared.Items.TreeReferenceValueDescription treeReference = ItemDescriptionHelper.GetTreeReference(description);

            if (treeReference != null)
            {
                return new TreeItemContainerCollection(null, description, treeReference);
            }
            else
            {
                return new FlatItemContainerCollection(null, description);
            }
        }

        /// <summary>
        /// Null for top-level collections created by FromDescription.
        /// </summary>
        protected ItemContainer source;
        protected PRITANEX.Shared.Items.ItemDescription description;

        protected ItemContainerCollection(ItemContainer source, PRITANEX.Shared.Items.ItemDescription description)
        {
            this.source = source;
            this.description = description;
        }

        #region Properties provided to derived types

        internal PRITANEX.Shared.Items.ItemDescription Description
        {
            get
            {
                return this.description;
            }
        }

        internal ItemContainer Source
        {
            get
            {
                return this.source;
            }
        }

        #endregion

        #region IEnumerable<ItemContainer> Members

        public abstract IEnumerator<ItemContainer> GetEnumerator();

        #endregion

        public abstract int Count
        {
            get;
        }

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion

        /// <summary>
        /// The default has no relations, and derived types return those that tie their items to
        /// source.
        /// </summary>
        public virtual IEnumerable<PRITANEX.Shared.Items.Relation> SourceRelations
        {
            get
            {
                yield break;
            }
        }

        /// <summary>
        /// Yields one ActionContainer for each action in the description whose Group matches,
        /// passing source, description and this collection's SourceRelations.
        /// </summary>
        public virtual IEnumerable<ActionContainer> GetActions(PRITANEX.Shared.Items.ActionDescription.ActionGroup group)
        {
            foreach (PRITANEX.Shared.Items.ActionDescription action in description.ActionList)
            {
                if (action.Group == group)
                {
                    yield return new ActionContainer(this.source, this.description, this.SourceRelations, action);
                }
            }
        }

        public string Caption
        {
            get
            {
                return description.Caption;
            }
        }

        public virtual ItemContainer SingleOrNull
        {
            get
            {
                // Copying into a list enumerates the whole collection, so the derived item lookup
                // runs on every call.
                List<ItemContainer> single = new List<ItemContainer>(this);

                // Zero items gives null, one gives that container, and two or more throw
                // ArgumentException.
                if (single.Count == 0)
                {
                    return null;
                }
                else if (single.Count == 1)
                {
                    return single[0];
                }
                else
                {
                    throw new ArgumentException("The collection contains more than one item.");
                }
            }
        }

        public virtual bool IsMany
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// True as soon as some value in any group is neither marked hidden nor the There end of a
        /// source relation. For example, value key X with relation Here=A, There=X counts as
        /// hidden, because it is filled from the source.
        /// </summary>
        public bool HasVisibleValues
        {
            get
            {
                foreach (PRITANEX.Shared.Items.ValueGroupDescription group in description.GroupList)
                {
                    foreach (PRITANEX.Shared.Items.ValueDescription value in group.DescrList)
                    {
                        bool hidden = value.Hidden;

                        // SourceRelations is enumerated again for each value checked.
                        foreach (PRITANEX.Shared.Items.Relation relation in this.SourceRelations)
                        {
                            if (relation.There == value.Key)
                            {
                                hidden = true;
                                break;
                            }
                        }

                        if (!hidden)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }


        #region Expression Key

        public static bool operator ==(ItemContainerCollection a, ItemContainerCollection b)
        {
            // Null equals only null.
            if (object.ReferenceEquals(a, null) && object.ReferenceEquals(b, null))
            {
                return true;
            }

            if (object.ReferenceEquals(a, null) || object.ReferenceEquals(b, null))
            {
                return false;
            }

            if (a.GetType() != b.GetType())
            {
                return false;
            }

            // A null description matches only another null description, and otherwise the two Uris
            // are compared.
            if (object.ReferenceEquals(a.description, null) || object.ReferenceEquals(b.description, null))
            {
                return object.ReferenceEquals(a.description, b.description);
            }

            return a.description.Uri == b.description.Uri;
        }

        public static bool operator !=(ItemContainerCollection a, ItemContainerCollection b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is ItemContainerCollection && this == (ItemContainerCollection)obj;
        }

        public override int GetHashCode()
        {
            // Mixes the Uri hash with the type hash, matching == which ignores source; a null
            // description contributes 0.
            return (object.ReferenceEquals(this.description, null) ? 0 : this.description.Uri.GetHashCode()) ^ this.GetType().GetHashCode();
        }

        #endregion
    }
}
