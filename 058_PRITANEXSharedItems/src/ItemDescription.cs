/*
 * Describes one item for display and editing. It holds its URI, a caption and tooltip, a
 * ValueDescription used as its name, ordered groups of value descriptions, its available actions,
 * and two lists of reference value descriptions. Only groupList is created by the constructor; the
 * action and inline lists start null until a caller assigns them.
 */
using System;
using System.Collections.Generic;

namespace PRITANEX.Shared.Items
{
    [Serializable]
    public class ItemDescription 
    {
        private string uri;
        private string uriDescription;
        private ValueDescription descrName;
        private string caption;
        private string toolTip;
        private List<ValueGroupDescription> groupList;

        /// <summary>
        /// actionList, inlineList and inlineListDetailed are not set by the constructor, so they
        /// stay null until assigned.
        /// </summary>
        private List<ActionDescription> actionList;
        private List<ReferenceValueDescription> inlineList;
        private List<ReferenceValueDescription> inlineListDetailed;

        /// <summary>
        /// The constructor creates an empty group list so callers can add groups at once. The other
        /// reference fields keep their defaults.
        /// </summary>
        public ItemDescription()
        {
            groupList = new List<ValueGroupDescription>();
        }

        public string Uri
        {
            get { return uri; }
            set { uri = value; }
        }

        public string UriDescription
        {
            get { return uriDescription; }
            set { uriDescription = value; }
        }

        public ValueDescription DescriptionName
        {
            get { return descrName; }
            set { descrName = value; }
        }

        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }

        public string ToolTip
        {
            get { return toolTip; }
            set { toolTip = value; }
        }


        /// <summary>
        /// The setter replaces the whole list. Anyone holding the old list will not see groups
        /// added after the swap.
        /// </summary>
        public List<ValueGroupDescription> GroupList
        {
            get { return groupList; }
            set { groupList = value; }
        }


        public List<ActionDescription> ActionList
        {
            get { return actionList; }
            set { actionList = value; }
        }

        
        public List<ReferenceValueDescription> InlineList
        {
            get { return inlineList; }
            set { inlineList = value; }
        }
        public List<ReferenceValueDescription> InlineListDetailed
        {
            get { return inlineListDetailed; }
            set { inlineListDetailed = value; }
        }
    }
}
