using System;
using System.Collections.Generic;

namespace LanvoTo.Items.Rubberband
{
    /// <summary>
    /// Field Group 
    /// which is necessary for entering values on the client side in the SimpleClientEditor
    /// </summary>
    [Serializable]
    public class SimpleClientEditorFieldGroup
    {
        /// <summary>
        /// Name of the group.
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// Text id of the group label. 
        /// Use of TextID why Group names can also be translated. 
        /// </summary>
        public string GroupNameTextId { get; set; }

        /// <summary>
        /// Tooltip which shows why the field should be filled 
        /// </summary>
        public string ToolTip { get; set; }

        /// <summary>
        /// Tooltip as textID; Needed by translating 
        /// </summary>
        public string ToolTipTextId { get; set; }

        /// <summary>
        /// Flag sets the groupe at start collapsed
        /// </summary>
        public bool Collapsed { get; set; }

        /// <summary>
        /// List of all fields in the group
        /// </summary>
        private List<SimpleClientEditorFieldDescription> fieldList;

        public SimpleClientEditorFieldGroup()
            : this(new List<SimpleClientEditorFieldDescription>())
        {
        }

        public SimpleClientEditorFieldGroup(List<SimpleClientEditorFieldDescription> fieldList)
            : this("", "", false, fieldList)
        {
        }      

        public SimpleClientEditorFieldGroup(string groupName, string toolTip, bool collapsed, List<SimpleClientEditorFieldDescription> fieldList)
        {
            GroupName = groupName;
            ToolTip   = toolTip;
            Collapsed = collapsed;
            // The list is stored by reference and not copied; passing null makes Add and List
            // throw.
            this.fieldList = fieldList;
        }

        
        public void Add(SimpleClientEditorFieldDescription fieldDescription)
        {
            fieldList.Add(fieldDescription);
        }

        public List<SimpleClientEditorFieldDescription> FieldList
        {
            get { return fieldList; }
            // The group keeps a reference to the given list, so later changes by the caller show
            // up in the group.
            set { fieldList = value; }
        }
    
        /// <summary>
        /// Getter without null fields. 
        /// Null fields can ve added by any deserialization. 
        /// 
        /// </summary>
        public IEnumerable<SimpleClientEditorFieldDescription> List
        {
            get
            {                
                // Iterates the list as it is when enumeration starts; a null fieldList throws
                // here, not when the property is read.
                foreach(var descr in fieldList)
                {
                    // Deserialization can leave null entries in the list, so they are skipped here
                    // but kept in FieldList.
                    if(!object.ReferenceEquals(descr, null))
                        yield return descr;                   
                }
            }
        }
    }
}
