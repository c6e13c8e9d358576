/*
 * Abstract server component whose item operations all throw NotImplementedException by default, so
 * a subclass overrides only the calls it supports. It registers under the given URI through the
 * base setup, and Ids turns a TSIdent into an identifier array.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using LanvoTo.WebTime.Bocif;
using Zalnebex.LanvoTo.ComponentBase;
using static Zalnebex.LanvoTo.Component.LogObject;
using Zalnebex.LanvoTo.Component;

namespace LanvoTo.Component.Organization.Items.Services
{
    public abstract class RegisterItemBase : ComponentBase, IComponentControl, IItem
    {      
        public RegisterItemBase(string uri) : base(uri, ComponentBase.Type.Server, 1000, 1000) { }

        public override void setup(IMaster master, IComponentManager cm, Level logLevel, ulong logMask)
        {
            base.setup(master, cm, logLevel, logMask);
        }

        /// <summary>
        /// Any operation a subclass leaves alone fails at run time rather than at compile time.
        /// </summary>
        public virtual List<Item> GetItems() { throw new NotImplementedException(); }

        public virtual int GetItemsCount() { throw new NotImplementedException(); }

        public virtual List<Item> GetItems(PredicateItem predicate) { throw new NotImplementedException(); }

        public virtual List<List<Item>> GetItems(List<PredicateItem> predicateList) { throw new NotImplementedException(); }

        public virtual int GetItemsCount(PredicateItem predicate) { throw new NotImplementedException(); }

        public virtual List<int> GetItemsCount(List<PredicateItem> predicateList) { throw new NotImplementedException(); }

        public virtual String DoStuff(String actionCmdKey, PredicateItem predicateItem) { throw new NotImplementedException(); }

        public virtual TSIdent Add(Item item) { throw new NotImplementedException(); }

        public virtual Item New() { throw new NotImplementedException(); }
        /// <summary>
        /// NewCopy and Print are not virtual, so subclasses cannot override them.
        /// </summary>
        public Item NewCopy(PredicateItem predicateItem) { throw new NotImplementedException(); }

        public byte[] Print(PredicateItem predicateItem) { throw new NotImplementedException(); }

        public virtual void Update(Item item) { throw new NotImplementedException(); }

        public virtual void Delete(Item item) { throw new NotImplementedException(); }

        protected static Identifier[] Ids(TSIdent ident)
        {
            // ReferenceEquals checks for null without any == operator TSIdent may define; a null
            // or IsNull ident yields null, not an empty array.
            if (object.ReferenceEquals(ident, null) || ident.IsNull)
            {
                return null;
            }
            // Only CurrentVal[0] is used, as a string, for one Identifier with a null first
            // argument.
            return new Identifier[] { new Identifier(null, ident.CurrentVal[0].ToString()) };
        }
    }
}
