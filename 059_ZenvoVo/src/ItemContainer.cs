/*
 * Wraps one item together with the collection it was loaded from, and exposes what a form needs
 * for that item: display values, inline and detail child collections, and save, delete, print and
 * custom actions. The parent chain runs through sourceCollection.Source, and Path, the parent-list
 * edits and the preloaded-action walks all climb it. The actions build a predicate from the item
 * and run the server call through UserSession.Current.Invoke against the collection description's
 * Uri. Equality compares the description Uri, then the identity value when the description defines
 * one, and then a shallow item comparison.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;
using PRITANEX.Shared.Items;

namespace ZenvoVo
{
    public abstract class ItemContainer
    {
        /// <summary>
        /// The collection this container came from; its Description drives value keys, inline lists
        /// and identity, and its Source is the parent container.
        /// </summary>
        protected ItemContainerCollection sourceCollection;
        /// <summary>
        /// The wrapped record; its ValueList is read and changed in place by the show/hide and
        /// parent-list actions.
        /// </summary>
        protected PRITANEX.Shared.Items.Item item;

        /// <summary>
        /// Internal, so containers are created by the collection types in this assembly, which pass
        /// themselves as the source.
        /// </summary>
        internal ItemContainer(ItemContainerCollection sourceCollection, PRITANEX.Shared.Items.Item item)
        {
            this.sourceCollection = sourceCollection;
            this.item = item;
        }

        public ItemContainerCollection ParentCollection
        {
            get
            {
                return this.sourceCollection;
            }
        }

        /// <summary>
        /// The base container has no tree children and returns the shared empty collection;
        /// overrides supply real ones.
        /// </summary>
        public virtual ItemContainerCollection TreeChildren
        {
            get
            {
                return ItemContainerCollection.Empty;
            }
        }



        /// <summary>
        /// Lazily yields one collection per entry in the description's InlineList, resolving each
        /// entry's Uri to its own item description. Each is tree-shaped if that description has a
        /// tree reference and flat otherwise.
        /// </summary>
        public virtual IEnumerable<ItemContainerCollection> InlineCollections
        {
            get
            {
                foreach (PRITANEX.Shared.Items.ReferenceValueDescription reference in this.sourceCollection.Description.InlineList)
                {
                    PRITANEX.Shared.Items.ItemDescription inlineDescription = ItemDescriptionHelper.GetItemDescription(reference.Uri);

                    PRITANEX.Shared.Items.TreeReferenceValueDescription treeReference = ItemDescriptionHelper.GetTreeReference(inlineDescription);

                    if (treeReference != null)
                    {
                        yield return new InlineTreeItemContainerCollection(this, inlineDescription, treeReference, reference);
                    }
                    else
                    {
                        yield return new InlineFlatItemContainerCollection(this, inlineDescription, reference);
                    }
                }
            }
        }

        /// <summary>
        /// Lazily yields one detail collection per InlineListDetailed entry: a multi collection for
        /// one-to-many references and a single collection for the rest.
        /// </summary>
        public virtual IEnumerable<ItemContainerCollection> InlineDetailCollections
        {
            get
            {
                foreach (PRITANEX.Shared.Items.ReferenceValueDescription reference in this.sourceCollection.Description.InlineListDetailed)
                {
                    PRITANEX.Shared.Items.ItemDescription inlineDescription = ItemDescriptionHelper.GetItemDescription(reference.Uri);

                    if (reference.One2Many)
                    {
                        yield return new MultiDetailItemContainerCollection(this, inlineDescription, reference);
                    }
                    else
                    {
                        yield return new SingleDetailItemContainerCollection(this, inlineDescription, reference);
                    }
                }
            }
        }

        /// <summary>
        /// Checks only InlineList, so a description with detail entries but no inline entries
        /// reports false.
        /// </summary>
        public virtual bool CanHaveInlineItems
        {
            get
            {
                return this.sourceCollection.Description.InlineList.Count > 0;
            }
        }

        /// <summary>
        /// Counts the inline child records; the tree and flat containers send the request, a plain
        /// container has none to count and never calls back.
        /// </summary>
        public virtual void BeginGetInlineItemCount(IInvocationScope scope, InvocationResultCallback callback, object state)
        {
        }

        public TSValue GetValue(string key)
        {
            return item.ValueList[key];
        }

        /// <summary>
        /// For a reference value with a KeyCache, the display text is the referenced record's Name
        /// taken from the cache, not the raw stored key. Other values, and references whose cache
        /// cannot be found, go through ItemHelper.GetValueString, with hidden values shown as an
        /// empty string.
        /// </summary>
        public string GetValueString(ValueDescription valueDescription)
        {
            if ((valueDescription is ReferenceValueDescription)
                && !String.IsNullOrEmpty((valueDescription as ReferenceValueDescription).KeyCache))
            {
                var refDesc = valueDescription as ReferenceValueDescription;

                // The referenced item's description is needed to know which key identifies rows in
                // the cache.
                PRITANEX.Shared.Items.ItemDescription origin = ItemDescriptionHelper.GetItemDescription(refDesc.Uri);

                var cache = ItemCacheCollection.Create().Get(refDesc.KeyCache);
                // No cache was found for this KeyCache, so the method falls back to the same
                // hidden check and formatting as a plain value.
                if (object.ReferenceEquals(cache, null))
                {
                    var theValue = item.ValueList[valueDescription.Key];
                    if (theValue.IsHidden)
                        return string.Empty;
                    else
                        return ItemHelper.GetValueString(this.item, valueDescription, theValue);
                }

                // The cache index is keyed by the referenced description's identity key. The value
                // stored under refDesc.Key in this item selects the row whose Name is returned.
                var index = cache.GetIndex(ItemDescriptionHelper.GetIdentity(origin).Key);

                return index[this.Item.ValueList[refDesc.Key]].Name.ToString();
            }
            else
            {
                var theValue = item.ValueList[valueDescription.Key];
                if (theValue.IsHidden)
                    return string.Empty;
                else
                    return ItemHelper.GetValueString(this.item, valueDescription, theValue);
            }

        }

        /// <summary>
        /// Builds a one-item new-record collection under this container and returns its single
        /// container, or null. With construction relations, the enumerator is advanced once and
        /// handed over positioned on the first relation. Without them, the action's own item
        /// description is used with no relations.
        /// </summary>
        public virtual ItemContainer ActionNew(ActionContainer action)
        {
            var constructionRelations = action.Action.ConstructionRelations;
            NewItemContainerCollection newCollection;

            if (constructionRelations != null && constructionRelations.Count > 0)
            {
                var firstConstructionRelation = (IEnumerator<ConstructionRelation>)constructionRelations.GetEnumerator();
                firstConstructionRelation.MoveNext();

                newCollection = new NewItemContainerCollection(this, firstConstructionRelation);
            }
            else
            {
                newCollection = new NewItemContainerCollection(this, action.ItemDescription, new PRITANEX.Shared.Items.Relation[0]);
            }

            return newCollection.SingleOrNull;
        }

        /// <summary>
        /// Same as ActionNew, except a predicate built from the named values of this item goes to
        /// the new collection so the new record can be seeded from it.
        /// </summary>
        public virtual ItemContainer ActionNewFrom(ActionContainer action, List<string> predicateNames)
        {
            PredicateItem predicate = ItemHelper.GetPredicate(predicateNames, item);
            NewItemContainerCollection newCollection;

            if (action.Action.ConstructionRelations != null && action.Action.ConstructionRelations.Count > 0)
            {
                IEnumerator<ConstructionRelation> constructionRelations = (IEnumerator<ConstructionRelation>)action.Action.ConstructionRelations.GetEnumerator();
                constructionRelations.MoveNext();

                newCollection = new NewItemContainerCollection(this, constructionRelations, predicate);
            }
            else
            {
                newCollection = new NewItemContainerCollection(this, action.ItemDescription, new PRITANEX.Shared.Items.Relation[0], predicate);
            }

            return newCollection.SingleOrNull;
        }

        /// <summary>
        /// Sends this item's predicate to the server's Update for this description's Uri. The
        /// delegate itself yields null.
        /// </summary>
        public virtual ItemContainer ActionSave()
        {
            PredicateItem predicate = ItemHelper.GetPredicate(item);

            return UserSession.Current.Invoke<ItemContainer, PRITANEX.Shared.Items.IItem>(LocalizedStrings.LabelSaving, sourceCollection.Description.Uri, null, delegate(PRITANEX.Shared.Items.IItem iitem)
            {
                iitem.Update(predicate);
                return null;
            });
        }

        /// <summary>
        /// Only TSActionException is caught and shown in a message box; any other exception from
        /// the invocation reaches the caller.
        /// </summary>
        public virtual void ActionDelete()
        {
            try
            {
                PredicateItem predicate = ItemHelper.GetPredicate(item);

                UserSession.Current.Invoke<object, PRITANEX.Shared.Items.IItem>(LocalizedStrings.LabelDeleting, sourceCollection.Description.Uri, null, delegate(PRITANEX.Shared.Items.IItem iitem)
                {
                    iitem.Delete(predicate);
                    return null;
                });
            }
            catch (TSActionException exception)
            {
                MessageBox.Show(exception.Message, LocalizedStrings.CaptionGenericError);
            }
        }

        /// <summary>
        /// Returns the bytes produced by the server's Print for the predicate built from the named
        /// values.
        /// </summary>
        public virtual byte[] ActionPrint(List<string> predicateNames)
        {
            PredicateItem predicate = ItemHelper.GetPredicate(predicateNames, item);

            return UserSession.Current.Invoke(LocalizedStrings.LabelPrinting, sourceCollection.Description.Uri, null, delegate(PRITANEX.Shared.Items.IItem iitem)
            {
                return iitem.Print(predicate);
            });
        }

        /// <summary>
        /// Flips the "IsHidden" value when the item has one and mirrors it into item.IsHidden. It
        /// then saves to the server whether or not the key exists, ignores the save's result, and
        /// returns true on every path that completes.
        /// </summary>
        public virtual bool ActionShowHide()
        {
            //Verificar integridade
            if (item.ValueList.ContainsKey("IsHidden"))
            {
                //Alterar o estado do valor do items
                if (item.ValueList["IsHidden"] == (TSValue)new TSBool(false))
                    item.ValueList["IsHidden"] = new TSBool(true);
                else
                    item.ValueList["IsHidden"] = new TSBool(false);


                // Keeps the item's IsHidden member in step with the value just written to its
                // ValueList.
                this.item.IsHidden = this.item.ValueList["IsHidden"];
                
            }

            ActionSave(); //Alterar o valor do campo no servidor
            return true;
        }

        /// <summary>
        /// CustomCmdKey serves both as the progress label and as the command name passed to
        /// DoStuff.
        /// </summary>
        public virtual string ActionCustom(string CustomCmdKey, List<string> predicateNames)
        {
            PredicateItem predicate = ItemHelper.GetPredicate(predicateNames, item);

            return UserSession.Current.Invoke(CustomCmdKey, sourceCollection.Description.Uri, null, delegate(PRITANEX.Shared.Items.IItem iitem)
            {
                return iitem.DoStuff(CustomCmdKey, predicate);
            });
        }

        /// <summary>
        /// Preloaded items have no server record of their own, so the command is sent from the
        /// nearest ancestor that is not preloaded.
        /// </summary>
        public virtual string ActionCustomPreLoaded(string CustomCmdKey, List<string> predicateNames)
        {
            ItemContainer parentContainer = this;

            while(ItemHelper.IsPreloadedItem(parentContainer))
            {
                 parentContainer = ItemHelper.Parent(parentContainer);
            }

            return parentContainer.ActionCustom(CustomCmdKey,predicateNames);
        }


        /// <summary>
        /// Climbs the parents until it reaches a container that is not preloaded and whose parent
        /// is not preloaded either, then saves there. When only the parent is preloaded, it jumps
        /// two levels up at once. Every way out of the loop is a return.
        /// </summary>
        public virtual ItemContainer ActionSavePreloaded()
        {
            ItemContainer parentContainer = this;

            bool continueBetter = false;
            while (!continueBetter)
            {
                if (ItemHelper.IsPreloadedItem(parentContainer))
                {
                    parentContainer = ItemHelper.Parent(parentContainer);
                    continue;
                }
                else if (parentContainer.Parent != null && ItemHelper.IsPreloadedItem(parentContainer.Parent))
                {
                    parentContainer = ItemHelper.Parent(ItemHelper.Parent(parentContainer));
                }
                else
                {
                    return parentContainer.ActionSave();
                }
            }

            return null;
        }

        /// <summary>
        /// Appends this item to the parent's item-list value that refers to this collection's
        /// description, so the new child is sent when the parent is saved. If the parent has no
        /// such list, the grandparent is tried. Example: a list of 2 items is copied, extended to
        /// 3, and set as the new current value.
        /// </summary>
        public bool TryTransferToParent()
        {
            string keyValueList = string.Empty;
            if (ItemHelper.TryGetKeyValueList(this.Parent.ParentCollection.Description, this.ParentCollection.Description.UriDescription, out keyValueList))
            {
                // Keyed by the name TryGetKeyValueList found; the list is copied before the add,
                // and a new ItemList is set rather than the old one being changed.
                TSItemList iteml = this.Parent.Item.ValueList[keyValueList] as TSItemList;

                List<PRITANEX.Shared.Items.Item> myList = new List<PRITANEX.Shared.Items.Item>(iteml.CurrentValueList);

                myList.Add(this.Item);

                iteml.SetCurrentValue(new ItemList(myList.ToArray()));

                return true;
            }
            else if ((this.Parent != null)
                    && (this.Parent.Parent != null)
                    && (this.Parent.Parent.ParentCollection != null)
                    && (this.Parent.Parent.ParentCollection.Description != null)
                    && ItemHelper.TryGetKeyValueList(this.Parent.Parent.ParentCollection.Description, this.ParentCollection.Description.UriDescription, out keyValueList))
            {
                    TSItemList iteml = this.Parent.Parent.Item.ValueList[keyValueList] as TSItemList;

                    List<PRITANEX.Shared.Items.Item> myList = new List<PRITANEX.Shared.Items.Item>(iteml.CurrentValueList);

                    myList.Add(this.Item);

                    iteml.SetCurrentValue(new ItemList(myList.ToArray()));

                    return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Removes every entry of the parent's item list that MatchItem considers equal to this
        /// item. It returns false without change if the parent description has no list for this
        /// collection, and unlike the transfer it does not fall back to the grandparent.
        /// </summary>
        public bool TryDeleteFromParent()
        {
            string keyValueList = string.Empty;
            if (ItemHelper.TryGetKeyValueList(this.Parent.ParentCollection.Description, this.ParentCollection.Description.UriDescription, out keyValueList))
            {
                TSItemList iteml = this.Parent.Item.ValueList[keyValueList] as TSItemList;

                List<PRITANEX.Shared.Items.Item> myList = new List<PRITANEX.Shared.Items.Item>(iteml.CurrentValueList);

                myList.RemoveAll(new MatchItem(this.Item).Match);

                iteml.SetCurrentValue(new ItemList(myList.ToArray()));

                return true;
            }
            else
            {
                return false;
            }
        }

        public virtual ItemContainer Parent
        {
            get
            {
                return this.sourceCollection.Source;
            }
        }

        /// <summary>
        /// Pushes this container first and then each ancestor up to the one with no parent, so
        /// popping yields the root first and this container last.
        /// </summary>
        public virtual Stack<ItemContainer> Path
        {
            get
            {
                Stack<ItemContainer> path = new Stack<ItemContainer>();

                for (ItemContainer current = this; current != null; current = current.Parent)
                {
                    path.Push(current);
                }

                return path;
            }
        }

        /// <summary>
        /// Reads the item's value under the key of the description's identity field.
        /// </summary>
        public PRITANEX.Shared.Items.TSValue Identity
        {
            get
            {
                PRITANEX.Shared.Items.ValueDescription identity = ItemDescriptionHelper.GetIdentity(this.sourceCollection.Description);
                return this.item.ValueList[identity.Key];
            }
        }

        public bool ExistIdentity
        {
            get
            {
                return ItemDescriptionHelper.ExistIdentity(this.sourceCollection.Description);
            }
        }

        internal PRITANEX.Shared.Items.Item Item
        {
            get
            {
                return this.item;
            }
        }

        /// <summary>
        /// Asynchronous counterpart of Name; the result arrives through the callback with the given
        /// state.
        /// </summary>
        public virtual void BeginGetName(IInvocationScope scope, InvocationResultCallback callback, object state)
        {
            ItemHelper.BeginGetItemName(scope, callback, state, this.sourceCollection.Description, this.item);
        }

        public virtual string Name
        {
            get
            {
                return ItemHelper.GetItemName(this.sourceCollection.Description, this.item);
            }
        }

        /// <summary>
        /// Existing records report false; containers for new records override this.
        /// </summary>
        public virtual bool IsNew
        {
            get
            {
                return false;
            }
        }

        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// Equal when both references are the same or both are null. Otherwise the description Uris
        /// must match. When the description has an identity the identities must match, and the
        /// items must always be shallow-equal as well.
        /// </summary>
        public static bool operator ==(ItemContainer a, ItemContainer b)
        {
            if (object.ReferenceEquals(a, b))
            {
                return true;
            }

            if (object.ReferenceEquals(a, null) && !object.ReferenceEquals(b, null))
            {
                return false;
            }

            if (!object.ReferenceEquals(a, null) && object.ReferenceEquals(b, null))
            {
                return false;
            }

            if (a.sourceCollection.Description.Uri != b.sourceCollection.Description.Uri)
            {
                return false;
            }

            if ((a.ExistIdentity && a.Identity != b.Identity) || !a.Item.ShallowEquals(b.Item))
            {
                return false;
            }

            return true;
        }

        public static bool operator !=(ItemContainer a, ItemContainer b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            // Any ItemContainer argument goes through the == operator, so Equals and == give the
            // same answer.
            return obj is ItemContainer && this == (ItemContainer)obj;
        }

        /// <summary>
        /// Combines the description Uri with the identity value, when the description defines one.
        /// </summary>
        public override int GetHashCode()
        {
            if (!this.ExistIdentity)
            {
                return this.sourceCollection.Description.Uri.GetHashCode();
            }

            return this.sourceCollection.Description.Uri.GetHashCode() ^ this.Identity.GetHashCode();
        }


        /// <summary>
        /// Predicate for List.RemoveAll that decides whether a list entry is the record being
        /// removed.
        /// </summary>
        private class MatchItem
        {
            private PRITANEX.Shared.Items.Item searchedItem;

            public MatchItem(PRITANEX.Shared.Items.Item searchedItem)
            {
                this.searchedItem = searchedItem;
            }

            /// <summary>
            /// Compares only the keys present in both items, so keys missing from the candidate are
            /// ignored. A mismatch is tolerated when the candidate holds an identity and the
            /// searched value is null or IsNull, or when both values are item lists that are empty.
            /// Example: searched Id null against candidate Id 5 still matches.
            /// </summary>
            public bool Match(PRITANEX.Shared.Items.Item item)
            {
                foreach (KeyValuePair<string,TSValue> pair in searchedItem.ValueList)
                {
                    if(item.ValueList.ContainsKey(pair.Key))
                    {
                        TSValue value = item.ValueList[pair.Key];

                        if (!value.Match(pair.Value))
                        {
                            if (!(value is TSIdent) || (pair.Value != null && !pair.Value.IsNull))
                            {
                                // False is returned unless the candidate value is an item list
                                // with the same length as the searched one and that length is
                                // zero.
                                if (!(value is TSItemList) ||
                                    (((TSItemList)value).CurrentVal.List.Length != ((TSItemList)pair.Value).CurrentVal.List.Length
                                    || ((TSItemList)value).CurrentVal.List.Length != 0))
                                {
                                 return false; }
                            }
                        }
                    }
                }

                return true;
            }
        }
    }
}
