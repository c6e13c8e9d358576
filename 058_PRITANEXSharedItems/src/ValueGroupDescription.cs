/*
 * Describes a named group of value descriptions, with a tooltip and a collapsed flag. DescrList
 * has only a getter, so callers add to the list it returns instead of replacing it. The public
 * constructor passes serverSide false, so the list starts empty. The private serverSide path would
 * first add a hidden rowVersion Int32ValueDescription to it.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PRITANEX.Shared.Items
{
    
    [Serializable]
    public class ValueGroupDescription
    {
        public ValueGroupDescription()
            : this(false) { }

        private ValueGroupDescription(bool serverSide)
        {
            _descrList = new List<ValueDescription>();
            if (serverSide)
            {
                // Add rowVersion to every item (hidden value)
                ValueDescription descr = new Int32ValueDescription("rowVersion", "NotUsed", "NotUsed",
                                             false, true, 0, int.MaxValue, int.MinValue);

                // The hidden rowVersion entry is added first, so it comes before any description
                // added later.
                _descrList.Add(descr);
            }
        }

        private string toolTip;
        private string groupName;
        /// <summary>
        /// Created in the constructor and never reassigned by this class.
        /// </summary>
        private List<ValueDescription> _descrList;
        private bool collapsed;

        public string ToolTip
        {
            get { return toolTip; }
            set { toolTip = value; }
        }

        public string GroupName
        {
            get { return groupName; }
            set { groupName = value; }
        }

        public bool Collapsed
        {
            get { return collapsed; }
            set { collapsed = value; }
        }


        public List<ValueDescription> DescrList
        {
            get { return _descrList; }
        }
    }
}
