/*
 * Builds an item description once per instance and hands the same object to every later caller.
 * CreateItemDescription fills it under a lock by calling the subclass hooks in a fixed order:
 * name, URI, caption, groups, actions, then both inline lists. If any hook throws, the half-built
 * description is dropped so the next call starts over.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using LanvoTo.Bocif;
using LanvoTo.Items;
using Zalnebex.LanvoTo.Component;
using Zalnebex.LanvoTo.ComponentBase;

namespace LanvoTo.ItemDescriptor
{
    public abstract class RegisterDescriptionBase : ComponentBase, IItemDescription
    {
        protected abstract string ItemUri { get; }

        protected abstract void CreateGroupDescriptors(List<ValueGroupDescription> list);
        protected abstract void SetDescriptionCaption(ItemDescription itemDescription);
        protected abstract void SetDescriptionName();

        protected ItemDescription descr;

        private readonly object descrLock = new object();

        /// <summary>
        /// These fill hooks are empty by default, so a subclass overrides only the lists it needs;
        /// the lists arrive already created.
        /// </summary>
        protected virtual void FillActionList(List<ActionDescription> actionList) { }

        protected virtual void FillInlineList(List<ReferenceValueDescription> list) { }
        protected virtual void FillInLineListDetailed(List<ReferenceValueDescription> list) { }

        public RegisterDescriptionBase(string componentName)
            : this(componentName, false)
        {
        }
        public RegisterDescriptionBase(string componentName, bool doNotInit)
            : base(componentName, ComponentBase.Type.Server, 1000u, 1000u)
        {         
        }

        protected void CreateItemDescription()
        {
            lock (this.descrLock)
            {
            // Once a build has succeeded, later calls return here without running any hook again.
            if (this.descr != null)
                return;

            try
            {
            this.descr = new ItemDescription();
            SetDescriptionName();
            // SetDescriptionName runs first, so m_name is read only after that hook has run.
            this.descr.Uri = this.ItemUri;
            this.descr.UriDescription = this.m_name;

            SetDescriptionCaption(this.descr);
            // The group list is not created here, unlike the action and inline lists below.
            CreateGroupDescriptors(this.descr.GroupList);

            this.descr.ActionList = new List<ActionDescription>();
            FillActionList(this.descr.ActionList);

            this.descr.InlineList = new List<ReferenceValueDescription>();
            FillInlineList(this.descr.InlineList);
            this.descr.InlineListDetailed = new List<ReferenceValueDescription>();
            FillInLineListDetailed(this.descr.InlineListDetailed);
            }
            catch
            {
                // Clearing descr keeps a partly filled description from being returned; the
                // exception still reaches the caller.
                this.descr = null;
                throw;
            }
            }
        }

        
        public virtual ItemDescription GetItemDescription()
        {
            CreateItemDescription();

            return descr;
        }
    }

    public abstract class RegisterDescription : RegisterDescriptionBase, IComponentControl
    {
        #region Construction

        public RegisterDescription(string componentName)
            : base(componentName)
        {
        }

        public RegisterDescription(string componentName, bool doNotInit)
            : base(componentName, doNotInit)
        {
        }

        #endregion
    }
}
