/*
 * One node of the difference tree: it holds a source and target pair, the difference type, the
 * pass that created it, enabled and permitted flags, and separate child lists for the First,
 * Second and Third passes. The constructor used for non-root nodes registers the item in its
 * WorkList's counters and then runs DetectProblems, which can withdraw permission or raise the
 * type to ToFixError or ToFixWarning. The Type setter resets the enabled flag, and the enabled
 * setter reports each flip back to the WorkList so its counts stay in step. Parent links skip the
 * dummy root, so the topmost compared item has no parent. The remaining members read the tree:
 * equality and optionality checks, the ancestor search, the child lists and the text forms.
 */
using System;
using System.Collections.Generic;
using System.Text;

using DatabaseAdministrator;

namespace WorkList
{
    /// <summary>
    /// Class for information concerning difference between 
    /// </summary>
    public class WorkListItem
    {
        #region Constants

        /// <summary>
        /// Stored in the dummy root's Explanation; the constructor and ToStringParams compare
        /// against it to recognise the root.
        /// </summary>
        const string m_dummyRootItem = "DUMMY_ROOT_ITEM";

        #endregion

        #region Variables

        String m_explanation;
        String m_explanationFormatted;
        WorkList m_workList;

        bool m_enabled;
        bool m_permitted;
        /// <summary>
        /// The pass whose child comparison created this item; Undefined for the dummy root.
        /// </summary>
        WorkPass m_workPass;

        WorkListItemType m_workListItemType;

        IDataObject m_source;
        IDataObject m_target;

        readonly WorkListItem m_parent;
        /// <summary>
        /// The three per-pass child lists are null when that pass found no children on either side.
        /// </summary>
        List<WorkListItem> m_children;
        List<WorkListItem> m_secondPassChildren;
        List<WorkListItem> m_childrenThirdPass;
        bool m_allChildrenEqual;

        #endregion

        #region Properties

        public String Explanation
        {
            get { return m_explanation; }
            set
            {
                // Every assignment is also appended to the work list's Explanation, including the
                // dummy root's marker.
                m_explanation = value;
                if (MyWorkList != null)
                {
                    MyWorkList.Explanation += value + Environment.NewLine;
                }
            }
        }

        public String ExplanationFormatted
        {
            get { return m_explanationFormatted; }
            set { m_explanationFormatted = value; }
        }

        public WorkList MyWorkList
        {
            get { return m_workList; }
            set
            {
                m_workList = value;
            }
        }

        /// <summary>
        /// The old and new values go to the work list before the field changes. While the
        /// constructor first assigns Type, MyWorkList is still null, so that first change is
        /// counted by UpdateCounters instead.
        /// </summary>
        public bool EnabledWLItem
        {
            get { return m_enabled; }
            set
            {
                if (MyWorkList != null)
                {
                    MyWorkList.UpdatePropertyEnabled(Type, m_enabled, value);
                }
                m_enabled = value;
            }
        }

        public bool PermittedWLItem
        {
            get { return m_permitted; }
            set
            {
                m_permitted = value;
            }
        }

        public WorkPass MyWorkPass
        {
            get { return m_workPass; }
            private set { m_workPass = value; }
        }

        /// <summary>
        /// Any type change re-enables or disables the item, overwriting an earlier choice; the
        /// counter update sees the new type.
        /// </summary>
        public WorkListItemType Type
        {
            get { return m_workListItemType; }
            private set
            {
                m_workListItemType = value;
                // Equal items are disabled per default
                EnabledWLItem = (m_workListItemType != WorkListItemType.Equal);
            }
        }

        public IDataObject Source
        {
            get { return m_source; }
        }
        public IDataObject Target
        {
            get { return m_target; }
        }
        public WorkListItem Parent
        {
            get { return m_parent; }
        }
        protected List<WorkListItem> ChildrenFirstPass
        {
            get { return m_children; }
            set { m_children = value; }
        }
        protected List<WorkListItem> ChildrenSecondPass
        {
            get { return m_secondPassChildren; }
            set {m_secondPassChildren = value;}
        }
        protected List<WorkListItem> ChildrenThirdPass
        {
            get { return m_childrenThirdPass; }
            set { m_childrenThirdPass = value; }
        }

        // Used for createing better explanatory views
        public bool AllChildrenEqual
        {
            get { return m_allChildrenEqual; }
            set { m_allChildrenEqual = value; }
        }

        /// <summary>
        /// WorkList treats such items as unequal when it computes AllChildrenEqual.
        /// </summary>
        public bool NeedsAttention
        {
            get
            {
                return (Type == WorkListItemType.ToFixError
                     || Type == WorkListItemType.ToFixWarning
                     || PermittedWLItem == false);
            }
        }
        #endregion

        #region Constructors and Initialisers

        #region Constructor

        /// <summary>
        /// Order matters: Type is set while MyWorkList is still null, so no counter changes yet. A
        /// parent that is the dummy root is replaced by null.
        /// </summary>
        private WorkListItem(WorkList workList, WorkListItem wliParent,
            WorkListItemType type,
            WorkPass pass,
            IDataObject source, IDataObject target)
        {
            Type = type;
            m_source = source;
            m_target = target;
            MyWorkPass = pass;
            PermittedWLItem = true;
            AllChildrenEqual = true;
            if (wliParent != null
                && wliParent.Explanation != null
                && wliParent.Explanation.Equals(m_dummyRootItem))
            {
                m_parent = null;
            }
            else
            {
                m_parent = wliParent;
            }
            MyWorkList = workList;
        }
        /// <summary>
        /// Counting happens before DetectProblems, so UpdateCounters sees the type from the
        /// comparison; enabled changes made afterwards flow through the EnabledWLItem setter.
        /// </summary>
        internal WorkListItem(WorkListItem wliParent,
            WorkListItemType type,
            WorkPass pass,
            IDataObject source, IDataObject target)
            : this(wliParent.MyWorkList, wliParent, type, pass, source, target)
        {
            MyWorkList.UpdateCounters(this);
            DetectProblems();
        }
        /// <summary>
        /// The dummy root has no source, no target and type Unknown, and it is never counted.
        /// </summary>
        internal WorkListItem(WorkList workList)
            : this(workList, null, WorkListItemType.WorkListItemTypeUnknown,
                    WorkPass.Undefined, null, null)
        {
            Explanation = m_dummyRootItem;
        }
        #endregion

        #endregion

        #region IsEqualOrOptionalObject()
        /// <summary>
        /// Prefers the target and falls back to the source; it returns null only when both are
        /// null, as in the dummy root.
        /// </summary>
        public IDataObject GetEitherDataObjectReference()
        {
            IDataObject dataObject = Target;
            if (dataObject == null)
            {
                dataObject = Source;
            }
            return dataObject;
        }

        /// <summary>
        /// Checks if the work list item corresponds to a proper update.
        /// </summary>
        /// <returns>True if the item and its descendants may be ignored.
        /// </returns>
        public bool IsEqualOrOptionalObject()
        {
            // The object checked for optionality may be the source when there is no target.
            // Example: an Equal item whose one child is ToCreate but whose child object
            // IsOptionalObject yields true.
            IDataObject target = GetEitherDataObjectReference();

            if (Type == WorkListItemType.Equal &&
                AllChildrenEqual)
            {
                // Type equal and its children are equal => optional
                return true;
            }

            if (target.IsOptionalObject())
            {
                // Predefined optional - return true
                return true;
            }

            // Reached only when the item is not an equal subtree and not optional itself: every
            // child in every pass must qualify, and then the item must still be Equal.
            if (!IsChildListItemsEqualOrOptionalObjects(ChildrenFirstPass))
            {
                return false;
            }
            if (!IsChildListItemsEqualOrOptionalObjects(ChildrenSecondPass))
            {
                return false;
            }
            if (!IsChildListItemsEqualOrOptionalObjects(ChildrenThirdPass))
            {
                return false;
            }
            if (Type != WorkListItemType.Equal)
            {
                return false;
            }
            return true;
        }

        private bool IsChildListItemsEqualOrOptionalObjects(List<WorkListItem> list)
        {
            if (list == null)
            {
                return true;
            }
            foreach (WorkListItem child in list)
            {
                if (!child.IsEqualOrOptionalObject())
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Permission comes from SetChangePermitted, which receives the counterpart object (null
        /// for a lone target) and this item. A source with errors makes the item not permitted.
        /// Target errors and then warnings raise the type only while the item is permitted; the
        /// warning check runs last, so a target with both ends up ToFixWarning. A not-permitted
        /// item is finally disabled.
        /// </summary>
        void DetectProblems()
        {
            #region Check WorkListItem object
            if (Source != null)
            {
                Source.SetChangePermitted(Target, this);

                if (Source.HasError())
                {   // Source has errors, no work may be done
                    PermittedWLItem = false;
                }
            }

            if (Target != null) 
            {
                if (Source == null)
                {
                    Target.SetChangePermitted(Source, this);
                }

                if (Target.HasError()) 
                {
                    if (PermittedWLItem) 
                    {
                        Type = WorkListItemType.ToFixError;
                        EnabledWLItem = true;
                    }
                }
                if (Target.HasWarning())
                {
                    if (PermittedWLItem) 
                    {
                        Type = WorkListItemType.ToFixWarning;
                        EnabledWLItem = true;
                    }
                }
            }

            if (PermittedWLItem == false)
            {   // Make sure object isn't enabled
                EnabledWLItem = false;
            }
            #endregion
        }

        /// <summary>
        /// Walks up the Parent chain, skipping this item, and returns the nearest ancestor whose
        /// data object's runtime type is typeToFind or derives from it. It returns null when the
        /// top of the chain is reached without a match.
        /// </summary>
        public WorkListItem GetParentWorklistItem(Type typeToFind)
        {
            WorkListItem result = null;
            for (WorkListItem currentWorkListItem = Parent; currentWorkListItem != null; currentWorkListItem = currentWorkListItem.Parent)
            {
                IDataObject source = currentWorkListItem.GetEitherDataObjectReference();
                Type currentType = source.GetType();

                // Check if this item is of the sought class. In case this item is not null aftre the loop, 
                // the correct WorkListItem was found.
                if (currentType == typeToFind || currentType.IsSubclassOf(typeToFind))
                {
                    result = currentWorkListItem;
                    break;
                }
            }
            return result;
        }

        public StringBuilder GetTextNotPermitted()
        {
            StringBuilder buffer = new StringBuilder();
            buffer.Append(Environment.NewLine);
            buffer.Append("Work not permitted (");
            buffer.Append(Type);
            buffer.Append("):");
            buffer.Append(Environment.NewLine);

            if (Explanation != null)
            {
                buffer.Append("Explanation: ");
                buffer.Append(Explanation);
                buffer.Append(Environment.NewLine);
                buffer.Append(Environment.NewLine);
            }

            if (Source != null)
            {
                buffer.Append("Source:");
                buffer.Append(Source.TypeIdentifierAndSummary);
                buffer.Append(Environment.NewLine);
            }
            if (Target != null)
            {
                buffer.Append("Target:");
                buffer.Append(Target.TypeIdentifierAndSummary);
                buffer.Append(Environment.NewLine);
            }

            return buffer;
        }
        /// <summary>
        /// Builds a new list each time, in the order First, Second, Third; the result is empty
        /// rather than null when there are no children.
        /// </summary>
        public List<WorkListItem> GetWorkPassChildren()
        { // In third pass we don't know which children belongs to it, so return them all
            List<WorkListItem> children = new List<WorkListItem>();
            if (ChildrenFirstPass != null)
            {  
                children.AddRange(ChildrenFirstPass);
            }
            if (ChildrenSecondPass != null)
            {
                children.AddRange(ChildrenSecondPass);
            }
            if (ChildrenThirdPass != null)
            {
                children.AddRange(ChildrenThirdPass);
            }
            return children;
        }
        /// <summary>
        /// Returns the stored list itself, or null for a pass that has no children or for
        /// Undefined.
        /// </summary>
        public List<WorkListItem> GetWorkPassChildren(WorkPass pass)
        {
            List<WorkListItem> children;
            switch (pass)
            {
                case WorkPass.First:
                    children = ChildrenFirstPass;
                    break;
                case WorkPass.Second:
                    children = ChildrenSecondPass;
                    break;
                case WorkPass.Third:
                    children = ChildrenThirdPass;
                    break;
                default:
                    children = null;
                    break;
            }
            return children;
        }

        internal bool CheckChangeParentType()
        {
            return CheckChangeParentType(Parent);
        }
        /// <summary>
        /// Asks the parent's data object whether it takes over this child's change. If it does, and
        /// the parent is Equal and this child is permitted, the parent becomes ToChange (which
        /// enables it) and the child is disabled, so DoWork skips the child's own DoWorkPass but
        /// still visits its children.
        /// </summary>
        internal bool CheckChangeParentType(WorkListItem wliParent)
        {
            bool childHasModifiedParent;
            IDataObject parent = wliParent.GetEitherDataObjectReference();
            childHasModifiedParent = parent.TakeOverChildChanges(this);
            if (childHasModifiedParent == true && wliParent.Type == WorkListItemType.Equal)
            {   // Change type for parent to ToChange
                if (PermittedWLItem)
                {
                    wliParent.Type = WorkListItemType.ToChange;
                    EnabledWLItem = false;
                }
            }
            return childHasModifiedParent;
        }

        /// <summary>
        /// Undefined and any other value throw, because only the three real passes have child
        /// lists.
        /// </summary>
        internal void SetWorkPassChildren(WorkPass pass, List<WorkListItem> list)
        {
            switch (pass)
            {
                case WorkPass.First:
                    ChildrenFirstPass = list;
                    break;
                case WorkPass.Second:
                    ChildrenSecondPass = list;
                    break;
                case WorkPass.Third:
                    ChildrenThirdPass = list;
                    break;
                default:
                    throw new NotSupportedException("WorkPass not supported: " + pass);
            }
        }

        #region ToString() methods

        #region ToString overload
        /// <summary>
        /// Shows the disabled marker; the type appears only for items that are not Equal.
        /// </summary>
        public override string ToString()
        {
            return this.ToStringParams(false, true);
        }
        public string ToStringShort()
        {
            return this.ToStringParams(false, false);
        }
        public string ToStringWithType()
        {
            return this.ToStringParams(true, false);
        }
        #endregion

        /// <summary>
        /// The target's identifier wins when both objects exist because it is assigned last. An
        /// empty identifier falls back to the runtime type name. Example: an enabled Equal item
        /// with showType false gives just the identifier, while a disabled ToCreate item with
        /// showDisabled gives the identifier + " (ToCreate) &lt;Disabled&gt; ".
        /// </summary>
        public string ToStringParams(bool showType, bool showDisabled)
        {
            string text = null;
            string sourceTypeAndIdentifier = null;
            string targetTypeAndIdentifier = null;
            string typeAndIdentifier = null;
            string typeTxt = null;

            if (Explanation != null && Explanation.Equals(m_dummyRootItem))
            {
                text = this.Explanation;
            }
            else
            {
                if (showType || Type != WorkListItemType.Equal)
                {
                    typeTxt = " (" + this.Type.ToString() + ")";
                }

                if (Source != null)
                {
                    typeAndIdentifier = sourceTypeAndIdentifier = Source.TypeAndIdentifier;
                }

                if (Target != null)
                {
                    typeAndIdentifier = targetTypeAndIdentifier = Target.TypeAndIdentifier;
                }

                if (typeAndIdentifier == null || typeAndIdentifier.Length == 0)
                {
                    IDataObject target = GetEitherDataObjectReference();
                    typeAndIdentifier = target.GetType().ToString();
                }
                // text starts as null, which concatenation treats as empty.
                text += typeAndIdentifier + typeTxt;

                if (showDisabled && EnabledWLItem == false)
                {
                    // Note: The strings are used in postprocessing - they must have these exact values
                    text += " <Disabled> ";
                }
                if (PermittedWLItem == false)
                {
                    // Note: The strings are used in postprocessing - they must have these exact values
                    text += " <Not Permitted>";
                }
            }

            return text;
        }
        #endregion
    }
}
