/*
 * Builds a tree of WorkListItem nodes that records how a source IDataObject hierarchy differs from
 * a target hierarchy, and then walks that tree pass by pass to perform or preview the work. The
 * public CompareDataObjects recurses through both hierarchies: each node is built by
 * CreateWorkListItem, which, for every WorkPass except Undefined, fetches both objects' children
 * and lines them up in order in CompareDataObjectLists, producing compared, ToCreate or ToDelete
 * items. Each non-root WorkListItem registers itself in the counters while it is constructed, and
 * enabled-flag changes keep those counters in step afterwards. A boolean passed by ref through the
 * recursion collects whether a whole subtree is equal. PerformWork starts from RootItem, so
 * CompareDataObjects must run first; a preview run caches its result, which a later real run
 * offers to the root's data object before walking the tree again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace WorkList
{
    /// <summary>
    /// Class for a working list when comparing two objects.
    /// Preferably, two databases that are equal (meaning they have the 
    /// same number of objects with equal identifiers and equal properties).
    /// 
    /// The (dummy)rootWLItem is a WorkListItem with source and target equal null.
    /// It has a list with its equal children.
    /// If only a part of the objects equal, they are placed in separate
    /// nodes when they become children.
    /// </summary>
    public class WorkList
    {
        #region Variabler
        /// <summary>
        /// Accumulates text: every assignment to a WorkListItem's Explanation appends that value
        /// plus a newline here.
        /// </summary>
        String m_explanation;           // Förklaring
        /// <summary>
        /// Set by the public CompareDataObjects; while it is null, PerformWork returns null.
        /// </summary>
        WorkListItem m_rootItem;        // Root WorkListItem
        /// <summary>
        /// Handed unchanged to every DoWork call on the data objects; it stays null when the
        /// parameterless constructor is used.
        /// </summary>
        WorkListContext m_context;

        /// <summary>
        /// Incremented by UpdateCounters, which the WorkListItem constructor calls for every item
        /// except the dummy root.
        /// </summary>
        int m_numWorkListItemsTotal;    // Totalt antal arbetsobjekt (skall ej arbetas med)
        /// <summary>
        /// Counts items whose type was not Equal at the moment UpdateCounters ran.
        /// </summary>
        int m_numWorkListItems;         // Arbetsobjekt med skillnader (typ != equal)
        /// <summary>
        /// Starts from UpdateCounters and is then raised or lowered by UpdatePropertyEnabled
        /// whenever an item's enabled flag flips.
        /// </summary>
        int m_numWorkListItemsEnabled;  // Arbetsobjekt med skillnader som skall arbetas med

        /// <summary>
        /// Result of the last preview run; null until PerformWorkPreview has run, and overwritten
        /// by each later preview.
        /// </summary>
        Object m_workPreview;
        #endregion

        #region Properties
        public String Explanation
        {
            get { return m_explanation; }
            set { m_explanation = value; }
        }
        public WorkListItem RootItem
        {
            get { return m_rootItem; }
            private set { m_rootItem = value; }
        }
        public WorkListContext Context
        {
            get { return m_context; }
        }
        public int NumWorkListItemsTotal
        {
            get { return m_numWorkListItemsTotal; }
            set
            {
                if (m_numWorkListItemsTotal != value)
                {
                    m_numWorkListItemsTotal = value;
                }
            }
        }
        public int NumWorkListItems
        {
            get { return m_numWorkListItems; }
            set
            {
                if (m_numWorkListItems != value)
                {
                    m_numWorkListItems = value;
                }
            }
        }
        public int NumWorkListItemsEnabled
        {
            get { return m_numWorkListItemsEnabled; }
            set
            {
                if (m_numWorkListItemsEnabled != value)
                {
                    m_numWorkListItemsEnabled = value;
                }
            }
        }
        /// <summary>
        /// Delegates to the root item, so CompareDataObjects must have set RootItem before this is
        /// read.
        /// </summary>
        public bool IsEqualOrOptionalDifferences
        {
            get 
            {
                return RootItem.IsEqualOrOptionalObject();
            }
        }
        /// <summary>
        /// True only when there is at least one difference and every difference is enabled: 3
        /// differences with 3 enabled gives true, 3 with 2 enabled gives false, and 0 differences
        /// gives false.
        /// </summary>
        public bool ToBeRun
        {
            get
            {
                return (NumWorkListItemsEnabled > 0 && NumWorkListItemsEnabled == NumWorkListItems);
            }
        }
        #endregion

        #region Constructor
        public WorkList()
        {
            m_workPreview = null;
        }
        public WorkList(WorkListContext context)
            : this()
        {
            m_context = context;
        }
        #endregion

        #region Update Counters and Summary
        /// <summary>
        /// Uses the item's type and enabled flag as they are at construction time, before
        /// WorkListItem.DetectProblems can change them.
        /// </summary>
        public void UpdateCounters(WorkListItem item)
        {
            NumWorkListItemsTotal += 1;
            if (item.Type != WorkListItemType.Equal)
            {
                NumWorkListItems += 1;
                if (item.EnabledWLItem)
                {
                    NumWorkListItemsEnabled += 1;
                }
            }
        }
        /// <summary>
        /// Changes the count only when the flag really flips: true to false subtracts one, false to
        /// true adds one, and equal old and new values leave it alone. Equal items are skipped,
        /// matching UpdateCounters.
        /// </summary>
        public void UpdatePropertyEnabled(WorkListItemType type, bool currentEnabled, bool newEnabled)
        {
            if (type != WorkListItemType.Equal)
            {   // Samma som ovan i UpdateCounters
                if (!currentEnabled)
                {
                    if (newEnabled) NumWorkListItemsEnabled += 1;
                }
                if (currentEnabled)
                {
                    if (!newEnabled) NumWorkListItemsEnabled -= 1;
                }
            }
        }
        /// <summary>
        /// Produces for example "Aktiva: 2, Skillnader: 3, (Totalt: 10)"; starting from null works
        /// because string concatenation treats null as empty.
        /// </summary>
        public String Summary()
        {
            String txt = null;
            txt = txt + "Aktiva: " + NumWorkListItemsEnabled;
            txt = txt + ", ";
            txt = txt + "Skillnader: " + NumWorkListItems;
            txt = txt + ", ";
            txt = txt + "(Totalt: " + NumWorkListItemsTotal + ")";

            return txt;
        }
        public override string ToString()
        {
            return Summary();
        }
        #endregion

        #region Compare two IDataObjects
        /// <summary>
        /// Convenience entry point that throws away the subtree-equality result.
        /// </summary>
        public WorkListItem CompareDataObjects(IDataObject source, IDataObject target)
        {
            bool areChildrenEqual = true;
            return CompareDataObjects(source, target, ref areChildrenEqual);
        }
        /// <summary>
        /// The dummy root is only a parent marker: the item made for source and target gets a null
        /// Parent (see the WorkListItem constructor) and itself becomes RootItem. When both objects
        /// are null, RootItem becomes null.
        /// </summary>
        public WorkListItem CompareDataObjects(IDataObject source, IDataObject target, 
            ref bool allChildrenEqual)
        {
            WorkListItem workListItem;
            WorkPass pass = WorkPass.First;

            // Build root WorkList
            workListItem = new WorkListItem(this);

            // Compare objects
            workListItem = CompareDataObjects(workListItem, pass, source, target, 
                                        ref allChildrenEqual);
            RootItem = workListItem;
            return workListItem;
        }
        /// <summary>
        /// Chooses the item type: CompareProperties decides when both objects exist, a lone target
        /// becomes ToDelete and a lone source becomes ToCreate. When both are null, null is
        /// returned and the flag is left untouched.
        /// </summary>
        WorkListItem CompareDataObjects(WorkListItem wliParent, WorkPass pass,  
            IDataObject source, IDataObject target, ref bool allChildrenEqual)
        {
            WorkListItem workListItem = null;
            WorkListItemType wliType = WorkListItemType.WorkListItemTypeUnknown;

            if (source != null && target != null)
            {
                // Compare identifiers and properties
                wliType = (WorkListItemType)source.CompareProperties(target);
                workListItem = CreateWorkListItem(wliParent, wliType, pass, 
                    source, target, ref allChildrenEqual);
            }
            else if (source != null || target != null)
            {
                if (source == null)
                {
                    wliType = WorkListItemType.ToDelete;
                    workListItem = CreateWorkListItem(wliParent, wliType, pass, 
                        source, target, ref allChildrenEqual);
                }
                if (target == null)
                {
                    wliType = WorkListItemType.ToCreate;
                    workListItem = CreateWorkListItem(wliParent, wliType, pass, 
                        source, target, ref allChildrenEqual);
                }
            }

            // Check if any item changed
            if (workListItem != null)
            {
                // By this point CreateWorkListItem has already recursed into the children, which
                // may have cleared allChildrenEqual. This item's own state is now folded in: an
                // Equal item with one ToCreate child ends up false, and an item that
                // NeedsAttention (error, warning or not permitted) counts as unequal even when it
                // is Equal.
                bool equalParent = (workListItem.Type == WorkListItemType.Equal);
                if (workListItem.NeedsAttention)
                {
                    equalParent = false;
                }
                allChildrenEqual = (equalParent && allChildrenEqual);
                workListItem.AllChildrenEqual = allChildrenEqual;
            }

            return workListItem;
        }
        /// <summary>
        /// Constructing the item counts it and runs its problem detection. Its children are then
        /// compared for First, Second and Third in enum order, so the whole subtree is built
        /// depth-first before the item is returned.
        /// </summary>
        WorkListItem CreateWorkListItem(WorkListItem wliParent, WorkListItemType type, 
            WorkPass pass, IDataObject source, IDataObject target, ref bool allChildrenEqual)
        {
            WorkListItem wlItem = new WorkListItem(wliParent, type, pass, source, target);

            foreach (WorkPass wp in Enum.GetValues(typeof(WorkPass)))
            {
                if (wp != WorkPass.Undefined)
                {
                    CompareChildren(wlItem, source, target, wp, ref allChildrenEqual);
                }
            }
            return wlItem;
        }

        #region Compare children
        /// <summary>
        /// For one pass, fetches both sides' children, matches them, stores the resulting list on
        /// the item for that pass, and lets each child try to turn its Equal parent into ToChange.
        /// The list must be stored before the parent-type check because that check reaches the
        /// parent through the child's Parent link.
        /// </summary>
        private void CompareChildren(WorkListItem wlItem, IDataObject source, IDataObject target, 
            WorkPass pass, ref bool allChildrenEqual)
        {
            List<WorkListItem> wliChildNodes = null;

            List<IDataObject> sourceChildObjects = null;
            List<IDataObject> targetChildObjects = null;

            if (source != null)
            {
                sourceChildObjects = GetDataObjectChildren(source, (WorkPass)pass);
            }
            if (target != null)
            {
                targetChildObjects = GetDataObjectChildren(target, (WorkPass)pass);
            }

            // When neither side has children in this pass, no list is stored, so that pass's child
            // list stays null.
            if ((sourceChildObjects != null && sourceChildObjects.Count > 0) ||
                (targetChildObjects != null && targetChildObjects.Count > 0))
            {
                wliChildNodes = new List<WorkListItem>();
                CompareDataObjectLists(wlItem, pass, sourceChildObjects, targetChildObjects,
                    ref wliChildNodes, ref allChildrenEqual);
            }

            if (wliChildNodes != null)
            {
                wlItem.SetWorkPassChildren(pass, wliChildNodes);

                foreach (WorkListItem child in wliChildNodes)
                {
                    child.CheckChangeParentType();
                }
            }

            //1. Get list children
            //2. Compare two lists
        }
        /// <summary>
        /// Returns null when GetChildren does; otherwise copies the children into a List so that
        /// IndexOf and indexing can be used on them.
        /// </summary>
        static List<IDataObject> GetDataObjectChildren(IDataObject obj, WorkPass pass)
        {
            List<IDataObject> list = null;

            IEnumerable<IDataObject> children
                = obj.GetChildren((WorkPass)pass);

            if (children != null)
            {
                list = new List<IDataObject>(children);
            }
            return list;
        }
        /// <summary>
        /// Matches two ordered lists. i is where the next search in the target starts and p is the
        /// index of the last matched target. Example: source [A, C] and target [A, B, C]: A is
        /// found at 0, so nothing is deleted and p=0, i=1; C is found at 2, so B is deleted and
        /// p=2, i=3. The list becomes A compared, B ToDelete, C compared. Matching only moves
        /// forward, so for source [B, A] and target [A, B], A becomes ToDelete, B is compared, and
        /// A is then not found from index 2 and becomes ToCreate.
        /// </summary>
        private void CompareDataObjectLists(WorkListItem wliParent, WorkPass pass, 
            List<IDataObject> sourceList, List<IDataObject> targetList, 
            ref List<WorkListItem> workListItemList, ref bool allChildrenEqual)
        {
            int i = 0;
            int p = -1;

            // Check if anything exists in the lists
            if (sourceList == null && targetList == null)
            {   // Kommer antagligen aldrig till den här kollen, eftersom
                // proceduren inte kommer anropas i sådant fall.
                // Men kan begäras oförskräckt i ev sammanhang.
                return;
            }

            // Nullcheck - eviterar NullPointerException
            // Check if first list is empty
            if (sourceList == null)
            {   // Delete all items in second (target) list
                // An empty but non-null source list goes to the final branch instead, where the
                // trailing loop deletes every target.
                foreach (IDataObject dataObj in targetList)
                {
                    AddItemToDelete(wliParent, dataObj, pass, ref workListItemList, ref allChildrenEqual);
                }
            }
            else if (targetList == null)
            {   // Create all items in first (source) list
                foreach (IDataObject dataObj in sourceList)
                {
                    AddItemToCreate(wliParent, dataObj, pass, ref workListItemList, ref allChildrenEqual);
                }
            }
            // Both lists contain items
            else
            {
                foreach (IDataObject objSource in sourceList)
                {
                    // Find index põ target object in target list
                    int r_index = targetList.IndexOf(objSource, i);
                    if (r_index == -1)
                    {   // Target object not found - create source object
                        AddItemToCreate(wliParent, objSource, pass, ref workListItemList, ref allChildrenEqual);
                    }
                    else
                    {   // Target object found - compare objects
                        int numberObjectsNotFound = r_index - (p + 1);


                        // Objects between previous found object and r_index not found - delete

                        // Tänk exempel:
                        // Objects:
                        // Source:      Target:
                        // .A.          A
                        // .B           B
                        // .C           C
                        // 
                        // Jämförelse sker ex på A i Source: string match positonen i Target fås som 0.
                        // Uträkning av number objects inför delete: 0 - (-1 + 1) = 0
                        // Korrekt, Ingen delete
                        // Fall 2:
                        // Source:      Target:
                        // .X.          .A.
                        // ..B          .B
                        // ..C          .C
                        // 
                        // X existerar ej i Target, skall läggas till
                        // Jämförelse med A (-1): match positionen 1
                        // numberObjectsNotFound = 1 - (-1 + 1) = 1
                        // p = -1, för at vi skall gå igenom list från 0 och framåt
                        // Viktigt att notera när numberObjectsNotFound == 0
                        // Om p != -1 , AddItemToDelete
                        // Fall 3
                        // X skall tas bort, si-då
                        // Source:      Target:
                        // ..A          .X.
                        // ..B          .A.
                        // ..C          .B
                        //              .C

                        if (numberObjectsNotFound > 0)
                        {
                            // Targets skipped over between the previous match and this one have no
                            // source counterpart and become ToDelete.
                            for (int n = p+1; n < r_index; n++)
                            {
                                IDataObject obj = targetList[n];
                                AddItemToDelete(wliParent, obj, pass, ref workListItemList, ref allChildrenEqual);
                            }
                        }

                        // Sedan jämförelse och add
                        IDataObject objTarget = targetList[r_index];
                        // Each matched pair gets a fresh flag so that its own subtree result is
                        // read and then folded into the caller's flag.
                        bool areChildrenEqual = true;            
                        WorkListItem wli = CompareDataObjects(wliParent, pass, objSource, objTarget, 
                                            ref areChildrenEqual);
                        if (wli != null)
                        {
                            // Set parent children equal
                            if (!areChildrenEqual)
                            {
                                allChildrenEqual = false;
                            }

                            if (workListItemList == null)
                            {
                                workListItemList = new List<WorkListItem>();
                            }
                            workListItemList.Add(wli);
                            wli = null;
                        }

                        // The next search starts just after this match, so a target object can be
                        // matched at most once.
                        p = r_index;
                        i = p + 1;

                    }
                }
                // Delete remaining objects in target list
                for (int n = i; n < targetList.Count; n++)
                {
                    // Targets after the last match have no source counterpart and become ToDelete;
                    // if nothing matched, i is still 0 and every target is deleted.
                    IDataObject obj = targetList[n];
                    AddItemToDelete(wliParent, obj, pass, ref workListItemList, ref allChildrenEqual);
                }
            }
        }
        /// <summary>
        /// The flag is cleared first because a creation is a difference. With the target null, the
        /// recursion turns all of the source's descendants into ToCreate items as well.
        /// </summary>
        private void AddItemToCreate(WorkListItem wliParent, IDataObject objectToCreate, 
            WorkPass pass, ref List<WorkListItem> list, ref bool allChildrenEqual)
        {
            allChildrenEqual = false;
            WorkListItem item = CreateWorkListItem(wliParent, WorkListItemType.ToCreate, pass, 
                            objectToCreate, null, ref allChildrenEqual);
            if (list == null)
            {
                list = new List<WorkListItem>();
            }
            list.Add(item);
        }
        /// <summary>
        /// Mirror of AddItemToCreate: with the source null, all of the target's descendants become
        /// ToDelete items.
        /// </summary>
        private void AddItemToDelete(WorkListItem wliParent, IDataObject objectToDelete, 
            WorkPass pass, ref List<WorkListItem> list, ref bool allChildrenEqual)
        {
            allChildrenEqual = false;
            WorkListItem item = CreateWorkListItem(wliParent, WorkListItemType.ToDelete, pass,
                            null, objectToDelete, ref allChildrenEqual);
            if (list == null) 
            {
                list = new List<WorkListItem>();
            }
            list.Add(item);
        }
        #endregion

        #endregion

        #region Perform Work
        /// <summary>
        /// Runs every pass with previewOnly set and keeps the result for a later real run.
        /// </summary>
        public Object PerformWorkPreview()
        {   // Perform work and store result in m_workPreview
            return PerformWork(true);
        }
        public Object PerformWorkActually()
        {   // Perform work but do not use preview
            // Because mustUsePreview is false, the tree is walked fully whenever no preview is
            // cached or DoWorkUsingPreview declines it.
            return PerformWork(false, false);
        }
        internal Object PerformWorkActuallyUsingPreview()
        {   // Perform work using preview if set but use PerformWork if not set
            return PerformWork(false, false);
        }
        object PerformWork(bool previewOnly)
        {
            return PerformWork(previewOnly, false);
        }
        /// <summary>
        /// Without previewOnly, a cached preview is offered to the root item's data object (the
        /// target if present, otherwise the source). The tree is walked only if that call returns
        /// false and mustUsePreview is false. Otherwise the result is whatever DoWorkUsingPreview
        /// left in it.
        /// </summary>
        Object PerformWork(bool previewOnly, bool mustUsePreview)
        {
            Object result = null;
            WorkListItem wlItem = RootItem;
            if (wlItem != null)
            {
                WorkListContext context = m_context;
                
                bool usePreview = false;
                // Only the root call asks for pass information; DoWork clears this before it
                // recurses, so the preamble and postamble run once per pass, on the root's data
                // object.
                bool showWorkPassInformation = true;

                if (previewOnly)
                {
                    DoWorkRoot(wlItem, previewOnly, context, ref result, showWorkPassInformation);
                    m_workPreview = result;
                }
                else
                {
                    if (m_workPreview != null)
                    {
                        IDataObject dataObject = wlItem.GetEitherDataObjectReference();
                        usePreview = dataObject.DoWorkUsingPreview(m_workPreview, context, ref result);
                    }
                    if (!usePreview && !mustUsePreview)
                    {
                        DoWorkRoot(wlItem, previewOnly, context, ref result, showWorkPassInformation);
                    }
                }                
            }
            return result;
        }

        /// <summary>
        /// Passes run in enum order, First, Second, Third. DoWork returns false only when the
        /// root's DoWorkPassInformationBefore fails, and that stops the remaining passes.
        /// </summary>
        void DoWorkRoot(WorkListItem wlItem, bool previewOnly, WorkListContext context, 
            ref object result, bool showWorkPassInfo)
        {
            // Skip pass Undefined, this item is reffered to as uninitialised / unknown usually.
            foreach (WorkPass wp in Enum.GetValues(typeof(WorkPass)))
            {
                if (wp != WorkPass.Undefined)
                {
                    bool doWorkSuccessful = DoWork((WorkPass)wp, wlItem, previewOnly, context, 
                        ref result, showWorkPassInfo);
                    if (!doWorkSuccessful)
                    {   // No result from previous work pass
                        // stop iteration
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// For one item in one pass: optional preamble, item information, the pass work if the item
        /// is permitted and enabled, then the children, then the optional postamble. A permitted
        /// but disabled item keeps doWorkSuccessful true, so its children are still visited. A
        /// not-permitted item, or a DoWorkPass that returns false, skips the children.
        /// </summary>
        bool DoWork(WorkPass pass, WorkListItem wlItem, bool previewOnly, WorkListContext context, 
            ref object result, bool showWorkPassInfoBefore)
        {
            IDataObject dataObj = wlItem.GetEitherDataObjectReference();

            bool doWorkSuccessful = true;
            bool showWorkPassInformationAfter = false;

            if(showWorkPassInfoBefore)
            {   // Pre/PostAmble for one pass
                bool doWorkPreambleSuccessful = dataObj.DoWorkPassInformationBefore(
                    pass, wlItem, previewOnly, context, ref result); 

                if (!doWorkPreambleSuccessful)
                {   // This break is required in congruence with PerformWork 
                    // if preview is null,
                    // for instance when a primary key cannot be dropped from a column 
                    // because it has referencing foreign keys from other tables.
                    return false;
                }
                // Cleared so the children passed on below do not repeat the preamble.
                showWorkPassInfoBefore = false;

                // Pre/PostAmble for one pass
                showWorkPassInformationAfter = true;
            }
            dataObj.DoWorkPassItemInformation(pass, wlItem, previewOnly, context, ref result);

            if (wlItem.PermittedWLItem)
            {
                if (wlItem.EnabledWLItem)
                {
                    doWorkSuccessful = dataObj.DoWorkPass(pass, wlItem, previewOnly, context, ref result);
                }
            }
            else
            {
                doWorkSuccessful = false;
                // The item is visited in every pass but reported only in the pass that created it,
                // so the message appears once.
                if (wlItem.MyWorkPass == pass)
                {
                    Console.WriteLine(WorkPassDelimited(pass) + " Item not permitted: " + wlItem.ToStringWithType());
                    dataObj.DoWorkPassNotPermitted(pass, wlItem, previewOnly, context, ref result);
                }
            }
            if (doWorkSuccessful)
            {
                DoWorkChildren(pass, wlItem, previewOnly, context, ref result, showWorkPassInfoBefore);
            }

            // The postamble runs even when this item's own work failed, provided the preamble
            // succeeded.
            if (showWorkPassInformationAfter)
            {
                dataObj.DoWorkPassInformationAfter(pass, wlItem, previewOnly, context, ref result);
            }
            return true;
        }

        #region Do work for children
        void DoWorkChildren(WorkPass pass, WorkListItem wlItem, bool previewOnly, 
            WorkListContext context, ref Object result, bool showWorkPassInfo)
        {        
            // The parameterless overload merges the children of all three passes, so every child
            // is visited in every pass and receives the current pass value.
            List<WorkListItem> children = wlItem.GetWorkPassChildren();
            if (children != null)
            {
                foreach (WorkListItem child in children)
                {
                    DoWork(pass, child, previewOnly, context, ref result, showWorkPassInfo);
                }
            }
        }

        #endregion
        #endregion

        #region Process all objects
        public delegate void ProcessDataObject(IDataObject obj);

        /// <summary>
        /// Applies the delegate to every descendant reachable through GetChildren, but not to
        /// dataObject itself. Each pass is walked separately, so an object returned in several
        /// passes is processed once per pass. Null children are skipped.
        /// </summary>
        public static void ProcessAllObjects(IDataObject dataObject, ProcessDataObject actionDelegate)
        {
            foreach (WorkPass wp in Enum.GetValues(typeof(WorkPass)))
            {
                if (wp != WorkPass.Undefined)
                {
                    ProcessAllObjects(dataObject, actionDelegate, false, wp);
                }
            }
        }
        static void ProcessAllObjects(IDataObject dataObject, ProcessDataObject actionDelegate, 
            bool processCurrentObject, WorkPass workPass)
        {
            if (processCurrentObject)
            {
                actionDelegate(dataObject);
            }
            List<IDataObject> children = GetDataObjectChildren(dataObject, workPass);
            if (children != null)
            {
                foreach (IDataObject child in children)
                {
                    if (child != null)
                    {
                        ProcessAllObjects(child, actionDelegate, true, workPass);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Formats the pass number, for example WorkPass.Second gives "[2]".
        /// </summary>
        static public string WorkPassDelimited(WorkPass pass)
        {
            return "[" + (int)pass + "]";
        }
    }
}
