using System;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Import
{
    /// <summary>
    /// Serializable is declared, but OnExecute holds a delegate, so serializing an instance also
    /// requires its target to be serializable. Key identifies the action internally, and Label or
    /// LabelTextId supply display text.
    /// </summary>
    [Serializable]
    public class ImportSystemCustomAction
    {
        /// <summary>
        /// Label used for display text
        /// </summary>
        public string Label { get; set; }
        /// <summary>
        /// Label text for localization.
        /// </summary>
        /// <value>
        /// The label text unique identifier.
        /// </value>
        public string LabelTextId { get; set; }
        /// <summary>
        /// Key Label used internally for identification of the custom action.
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// Provide an action to execute when the custom action has been activated.
        /// The returned text can be displayed to the user.
        /// </summary>
        public Func<ImportSystem, string> OnExecute { get; set; }
    }
}
