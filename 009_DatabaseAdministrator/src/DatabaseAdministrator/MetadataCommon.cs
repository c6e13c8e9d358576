using System;
using System.Collections.Generic;
using System.Text;
using WorkList;
using System.Xml.Serialization;

namespace DatabaseAdministrator
{
    /// <summary>
    /// Base class of all entities (whereever possible).
    /// Derives from the interface IDataObject (WorkList)
    /// for enabling worklist functionality.
    /// Implements ICustomizableObject (for visual property editor console).
    /// </summary>
    [Serializable]
    public abstract class MetadataCommon : WorkList.IDataObject, ICustomizableObject
    {
        /// <summary>
        /// The wording of this prefix is fixed text. SetChangePermitted prepends it to the item
        /// text when a refusal arrives without a reason.
        /// </summary>
        public static string WarningExplanationMissing = "WARNING: Explanation missing: ";

        /// <summary>
        /// Every object might have a reference to its containing metadata object.
        /// </summary>
        [XmlIgnore]
        public Metadata metadata;
        virtual public string Identifier
        {
            get
            {
                return this.GetType().ToString();
            }
        }
        protected string m_origin;
        [XmlIgnore]
        virtual public string Origin
        {
            get
            {
                return this.m_origin;
            }
            set
            {
                this.m_origin = value;
            }
        }
        virtual public string TypeAndIdentifier
        {
            get
            {
                // Subclasses override this. The placeholder text is shared by every subclass that
                // does not, so all such objects compare equal to each other when types are not
                // required to match.
                return "MetadataCommon.TypeAndIdentifier";
            }
        }
        virtual public string PropertiesSummary
        {
            get
            {
                return "MetadataCommon.PropertiesSummary";
            }
        }
        /// <summary>
        /// Get the type and identifier as well as a summary of properties, concatenated.
        /// The metadataViewer uses this to show the tree view.
        /// WorkList uses this combination as the workListItem.text.
        /// </summary>
        virtual public string TypeIdentifierAndSummary
        {
            get
            {
                return this.TypeAndIdentifier + ": " + this.PropertiesSummary;
            }
        }
        public override string ToString()
        {
            return this.TypeIdentifierAndSummary;
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj, true);
        }
        
        /// <summary>
        /// Two objects are equal if their type is the same and their typename is the same as well.
        /// This test can be used to find DataObjects in d1, which have no corresponding
        /// d2-DataObject.
        /// Thus, it does not matter how long it takes, if the lists are large.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected bool Equals(object obj, bool requireTypeMatch)
        {
            // Equality rests on TypeAndIdentifier, not on references. A null argument is never
            // equal. With requireTypeMatch false, objects of different classes with the same
            // TypeAndIdentifier count as equal, so overrides must make that text unique within one
            // comparison.
            bool result = true;
            if (obj == null)
            {
                result = false;
            }
            else
            {
                if (requireTypeMatch && this.GetType() != obj.GetType())
                {
                    result = false;
                }
            }
            // Two objects' types are equal, while they are not null -> 
            // compare the typeAndIdentifer.
            if (result == true)
            {
                // Any non-null obj is cast to IDataObject, so comparing against an object that
                // does not implement it throws InvalidCastException instead of returning false.
                IDataObject otherDataObject = (IDataObject)obj;
                // Reference equality is used only when either side has a null TypeAndIdentifier.
                // Otherwise two different instances with the same text are equal.
                if (this.TypeAndIdentifier != null && otherDataObject.TypeAndIdentifier != null)
                {
                    // The string comparison is ordinal and case-sensitive, so identifiers that
                    // differ only in case are treated as different objects.
                    result = this.TypeAndIdentifier.Equals(otherDataObject.TypeAndIdentifier);
                }
                else
                {
                    // if there is no identifier, we compare the references
                    result = base.Equals(obj);
                }
            }
            return result;

        }
        /// <summary>
        /// Return an explanation string with the object at the end.
        /// </summary>
        /// <param name="explanation"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        private string GetExplanationFormatted(string explanation, IDataObject obj)
        {
            string result = explanation + " [by " + obj.ToString() + "]";
            return result;
        }
        public override int GetHashCode()
        {
            int result;
            // The hash must follow Equals. Both are keyed on TypeAndIdentifier, with a fallback to
            // identity when it is null. An override that changes how TypeAndIdentifier is built
            // changes both together.
            if (this.TypeAndIdentifier == null)
            {
                result = base.GetHashCode();
            }
            else
            {
                result = this.TypeAndIdentifier.GetHashCode();
            }
            return result;
        }

        /// <summary>
        /// Called by WorkList and by DependencyGraph.
        /// Iteration through children is in order of the list
        /// (except sublists (such as subclasses and dependencies) are added behind the rest of children).
        /// Override the workpasses in childclasses.
        /// </summary>
        /// <param name="pass"></param>
        /// <returns></returns>
        public System.Collections.Generic.IEnumerable<IDataObject> GetChildren(WorkPass pass)
        {
            // The pass selects which child list is walked. Passes other than First and Second
            // yield nothing.
            List<IDataObject> children;
            switch (pass)
            {
                case WorkPass.First:
                    children = GetChildrenFirstPass();
                    break;
                case WorkPass.Second:
                    children = GetChildrenSecondPass();
                    break;
                default:
                    children = null;
                    break;
            }
            // A null list from an override means no children, so the sequence is empty rather than
            // failing.
            if (children != null)
            {
                using (var childrenEnumerator = children.GetEnumerator())
                {
                    while (childrenEnumerator.MoveNext())
                    {
                        IDataObject child = childrenEnumerator.Current;
                        // Iteration is deferred, so the child list is built only when the caller
                        // starts to enumerate. Changing the list while the caller is still
                        // enumerating throws.
                        yield return child;
                    }
                }
            }
        }

        protected virtual List<IDataObject> GetChildrenFirstPass()
        {
            return null;
        }
        protected virtual List<IDataObject> GetChildrenSecondPass()
        {
            return null;
        }

        public virtual WorkListItemType CompareProperties(IDataObject otherDataObject)
        {
            WorkListItemType result;
            // Equals here is the type-checked overload. Any difference in class or identifier is
            // reported as IdDifferent, and property differences are left to overrides.
            if (this.Equals(otherDataObject))
            {
                result = WorkListItemType.Equal;
            }
            else
            {
                result = WorkListItemType.IdDifferent;
            }
            return result;
        }

        /// <summary>
        /// Do work - default: for WorkListItemType.Equal.
        /// Differences that don't require work (or aren't processed by WorkList) result in Equal.
        /// </summary>
        /// <param name="pass"></param>
        /// <param name="wlItem"></param>
        /// <param name="previewOnly"></param>
        /// <param name="context"></param>
        /// <param name="result"></param>
        /// <returns>success</returns>
        /// <exception cref="Exception">invalid worklistItemType</exception>
        public bool DoWorkPass(WorkPass pass, 
            WorkListItem wlItem, 
            bool previewOnly, 
            WorkListContext context, 
            ref object result)
        {
            // For passes other than First and Second neither branch runs, and false is returned
            // with no text added.
            bool success = false;
            StringBuilder resultWorkPass = new StringBuilder();
            switch (pass)
            {
                case WorkPass.First:
                    // The context must be a MyWorkListContext, or the cast throws
                    // InvalidCastException before any work is done.
                    success = DoWorkPassFirst(pass, wlItem, previewOnly, (MyWorkListContext)context, ref resultWorkPass);
                    break;
                case WorkPass.Second:
                    success = DoWorkPassSecond(pass, wlItem, previewOnly, (MyWorkListContext)context, ref resultWorkPass);
                    break;
            }
            // Empty pass output leaves result untouched, so it may stay null for the caller.
            if (resultWorkPass.ToString().Length > 0)
            {
                if (result == null)
                {
                    result = resultWorkPass;
                }
                else
                {
                    ((StringBuilder)result).Append(resultWorkPass);
                }
            }
            return success;
        }
        virtual protected bool DoWorkPassFirst(WorkPass pass,
            WorkListItem wlItem,
            bool previewOnly,
            MyWorkListContext context,
            ref StringBuilder sbResult)
        {
            return DoWorkPass(wlItem, context, ref sbResult);
        }
        virtual protected bool DoWorkPassSecond(WorkPass pass,
            WorkListItem wlItem,
            bool previewOnly,
            MyWorkListContext context,
            ref StringBuilder sbResult)
        {
            return DoWorkPass(wlItem, context, ref sbResult);
        }
        private bool DoWorkPass(WorkListItem wlItem,
            MyWorkListContext context,
            ref StringBuilder sbResult)
        {
            WorkListItemType wliType = wlItem.Type;
            // The default only writes an info comment for Equal items. Every other item type
            // requires an override of DoWorkPassFirst or DoWorkPassSecond, otherwise processing
            // stops with an exception.
            if (wliType == WorkListItemType.Equal)
            {
                DbProviderSpecifics provider = context.Provider;
                // The comment prefix comes from the provider, so the same info line is valid
                // comment syntax for each database dialect.
                sbResult.Append(provider.DDL.GetSQLCommentPrefix());
                sbResult.Append("Info: Processing worklist item of type Equal: ");
                sbResult.Append(wlItem.ToString());
                sbResult.Append(Environment.NewLine);
            }
            else
            {
                throw new System.ApplicationException("This method should be overridden: " + this.ToString());
            }
            return true;
        }

        /// <summary>
        /// By default an empty statement is produced.
        /// </summary>
        /// <param name="pass"></param>
        /// <param name="wlItem"></param>
        /// <param name="previewOnly"></param>
        /// <param name="context"></param>
        /// <param name="result"></param>
        public void DoWorkPassNotPermitted(WorkPass pass, WorkListItem wlItem, bool previewOnly, WorkListContext context, ref object result)
        {
            StringBuilder sbResult = new StringBuilder();
            this.DoWorkPassNotPermitted(pass, wlItem, previewOnly, (MyWorkListContext)context, ref sbResult);
            // As in DoWorkPass, output is merged into result only when there is text to add.
            if (sbResult.ToString().Length > 0)
            {
                if (result == null)
                {
                    result = sbResult;
                }
                else
                {
                    ((StringBuilder)result).Append(sbResult);
                }
            }
        }
        virtual public void DoWorkPassNotPermitted(WorkPass pass, WorkListItem wlItem, bool previewOnly, MyWorkListContext context, ref StringBuilder sbResult)
        {
            DbProviderSpecifics provider = context.Provider;
            // The refusal text is wrapped in a block comment, so the generated script records the
            // skipped change without running it.
            sbResult.Append(provider.DDL.GetSQLBlockComment(wlItem.GetTextNotPermitted()));
        }

        /// <summary>
        /// Add an info text to sbResult.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="pass"></param>
        /// <param name="metadataItem"></param>
        /// <param name="sbResult"></param>
        protected void ShowMetadataInfo(MyWorkListContext context, WorkPass pass, MetadataCommon metadataItem, ref StringBuilder sbResult)
        {
            StringBuilder sbInfo = this.GetMetadataInfo(metadataItem);
            if (sbInfo != null)
            {
                DbProviderSpecifics provider = context.Provider;
                // Callers may pass a null builder. One is created here, and because the parameter
                // is by reference, the caller receives it.
                if (sbResult == null)
                {
                    sbResult = new StringBuilder();
                }
                sbResult.Append(Environment.NewLine);
                sbResult.Append(provider.DDL.GetSQLCommentPrefix());
                // Example layout: a new line, the comment prefix, the delimited pass, then "*****
                // " and the info text.
                sbResult.Append(WorkList.WorkList.WorkPassDelimited(pass));
                sbResult.Append("***** ");
                sbResult.Append(sbInfo);
                sbResult.Append(Environment.NewLine);
            }
        }

        virtual protected StringBuilder GetMetadataInfo(MetadataCommon metadataItem)
        {
            // Returning null makes ShowMetadataInfo write nothing. Subclasses opt in, for example
            // through GetMetadataInfoDefault.
            return null;
        }
        protected StringBuilder GetMetadataInfoDefault(MetadataCommon metadataItem)
        {
            StringBuilder result = new StringBuilder();
            result.Append(this.TypeAndIdentifier);
            return result;
        }
        /// <summary>
        /// Every class having children knows a column as parent, if workListItem.ListElement is the workListItem of this class.
        /// </summary>
        /// <param name="wlItem"></param>
        /// <returns></returns>
        protected WorkListItem GetParentColumn(WorkListItem wlItem)
        {
            // Finding a column or table ancestor depends on the worklist tree holding
            // MetadataColumn or MetadataTable items above this one.
            return wlItem.GetParentWorklistItem(typeof(MetadataColumn));
        }
        /// <summary>
        /// Every class having children knows a table as parent, if workListItem.ListElement is the workListItem of this class.
        /// </summary>
        /// <param name="wlItem"></param>
        /// <returns></returns>
        protected WorkListItem GetParentTable(WorkListItem wlItem)
        {
            return wlItem.GetParentWorklistItem(typeof(MetadataTable));
        }




        /// <summary>
        /// Information of a difference as comment in the workpasses.
        /// 
        /// </summary>
        /// <param name="pass"></param>
        /// <param name="wlItem"></param>
        /// <param name="previewOnly"></param>
        /// <param name="context"></param>
        /// <param name="result"></param>
        public void DoWorkPassItemInformation(WorkPass pass, WorkListItem wlItem, bool previewOnly, WorkListContext context, ref object result)
        {
            // add a description of the item as comment: info above processing
            StringBuilder item = null;
            this.ShowMetadataInfo((MyWorkListContext)context, pass, this, ref item);
            // The builder stays null when GetMetadataInfo returns null, so no info comment is
            // added for such classes.
            if (item != null && item.ToString().Length > 0 )
            {
                if (result == null)
                {
                    result = item;
                }
                else
                {
                    ((StringBuilder)result).Append(item);
                }
            }
        }

        /// <summary>
        /// Returns false, if no before-pass exists.
        /// </summary>
        /// <param name="pass"></param>
        /// <param name="wlItem"></param>
        /// <param name="previewOnly"></param>
        /// <param name="context"></param>
        /// <param name="result"></param>
        /// <returns>success</returns>
        public virtual bool DoWorkPassInformationBefore(WorkPass pass, WorkListItem wlItem, bool previewOnly, WorkListContext context, ref object result)
        {
            bool success;
            // This relies on the WorkPass enum order. Any value after Second gets no header, and
            // false tells the caller that no before-pass exists.
            if (pass > WorkPass.Second)
            {
                success = false;
            }
            else
            {
                string state = "before";
                this.DoWorkPassInformation(pass, state, previewOnly, context, ref result);
                success = true;
            }
            return success;
        }

        public virtual void DoWorkPassInformationAfter(WorkPass pass, WorkListItem wlItem, bool previewOnly, WorkListContext context, ref object result)
        {
            // Unlike the before variant, this gives no result for passes with no header.
            string state = "after";
            this.DoWorkPassInformation(pass, state, previewOnly, context, ref result);
        }

        /// <summary>
        /// Writes a comment betwen the workpasses with designation of the workpass.
        /// </summary>
        /// <param name="pass"></param>
        /// <param name="state"></param>
        /// <param name="previewOnly"></param>
        /// <param name="context"></param>
        /// <param name="result"></param>
        protected void DoWorkPassInformation(WorkPass pass, string state, bool previewOnly, WorkListContext context, ref object result)
        {
            switch (pass)
            {
                case WorkPass.First:
                case WorkPass.Second:
                    // Example output for pass First with state "before": a new line, then "--
                    // ******** WORK PASS First <delimited pass> ******** (before)". Unlike the
                    // other comments, this one uses a literal "--" rather than the provider's
                    // prefix.
                    StringBuilder sb = new StringBuilder();
                    sb.Append(Environment.NewLine);
                    sb.Append("-- ******** WORK PASS ");
                    sb.Append(pass.ToString());
                    sb.Append(" ");
                    sb.Append(WorkList.WorkList.WorkPassDelimited(pass));
                    sb.Append(" ******** (");
                    sb.Append(state);
                    sb.Append(")");
                    sb.Append(Environment.NewLine);
                    if (result == null)
                    {
                        result = sb;
                    }
                    else
                    {
                        ((StringBuilder)result).Append(sb);
                    }
                    break;
            }
        }

        /// <summary>
        /// DummyMethode, da bei den replenish-Metadata DO_WORK_USING_PREVIEW nicht anwendbar!
        /// </summary>
        /// <param name="workPreview"></param>
        /// <param name="context"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool DoWorkUsingPreview(object workPreview, WorkListContext context, ref object result)
        {
            // Always false. Running work from a preview is not supported for these objects.
            return false;
        }

        virtual protected bool IsChangePermitted(IDataObject otherDataObject, WorkListItem wlItem, WorkListItemType type, ref string explanation)
        {
            // The default permits every change. Overrides that refuse a change should set an
            // explanation, or a generic warning is recorded instead.
            return true;
        }

        /// <summary>
        /// Check whether a change is permitted.
        /// Called after the complete worklist was created.
        /// 
        /// N.B.:
        /// When true is returned, then never the explanation!
        /// When true is returned for Equal, WorklistItemType.Equal is changed due to user's choice.
        /// 
        /// First: consistency checks and correction -> return default value for that WorkItemType.
        /// Second: if DATA needs to be deleted, do not allow to drop that object
        ///         if the next worklistItem (in parent) is not deleted DATA - return false.
        ///         Check only worklistItem.children (not parent).
        ///         If the top ObjectType is deleted DATA no checks are necessary.
        ///         If a foreing key does not work in the new db, then a deletion is not possible
        ///         and the changePermission must be set to false.
        /// For DataType and Column: if explanationText is not null, when false is returned,
        /// the explanation will be displayed as error message.
        /// Return true, if the change is permitted. Otherwise return false and specify the reason (explanation).
        /// </summary>
        /// <param name="otherDataObject"></param>
        /// <param name="wlItem"></param>
        /// <returns></returns>
        public bool SetChangePermitted(IDataObject otherDataObject, WorkListItem wlItem)
        {
            WorkListItemType type = wlItem.Type;
            string explanation = null;
            bool success = this.IsChangePermitted(otherDataObject, wlItem, type, ref explanation);
            // A refusal without a reason still gets an explanation, so that the item always shows
            // why it was blocked.
            if (success == false && explanation == null)
            {
                explanation = MetadataCommon.WarningExplanationMissing + wlItem.ToString();
            }
            // An explanation given together with true is still stored on the item.
            if (explanation != null)
            {
                wlItem.Explanation = explanation;
                wlItem.ExplanationFormatted = this.GetExplanationFormatted(explanation, this);
            }
            // The permission flag is set on every call, so calling again replaces an earlier
            // decision.
            wlItem.PermittedWLItem = success;
            return success;
        }
        /// <summary>
        /// Determines whether the worklist of this object (d1) has dataObjects with unpermitted changes.
        /// </summary>
        /// <returns></returns>
        virtual public bool HasWarning()
        {
            return false;
        }
        virtual public bool HasError()
        {
            return false;
        }

        virtual public void PrepareForXMLSerialization()
        {
        }

        virtual public bool TakeOverChildChanges(WorkListItem wliChild)
        {
            return false;
        }

        virtual public bool IsOptionalObject()
        {
            return false;
        }
    } // end of MetadataCommon
} // end of namespace DatabaseAdministrator
