/****************************************************************
 * RegistrationReasonSelectorModelItem.cs
 * Created 26-11-2012
 ***************************************************************/
using System;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.WebTime.ViewModels
{
    /// <summary>
    /// One selectable registration reason. A null reason marks the "no reason" entry, which shows
    /// localized text, reports no id and hides both date fields.
    /// </summary>
    public class RegistrationReasonSelectorModelItem : ViewModel
    {
        #region Fields

        private RegistrationReasonGroup group;

        private RegistrationReason reason;

        #endregion

        #region Life and death

        public RegistrationReasonSelectorModelItem(ViewModel parent, RegistrationReasonGroup group, RegistrationReason reason)
            : base(parent)
        {
            this.group = group;
            this.reason = reason;
        }

        #endregion

        #region Interface

        /// <summary>
        /// Returns null for the "no reason" entry. Otherwise it builds a new object with the id
        /// converted by ToInternalIdentifier and copies only Code, Description, Text and Group.
        /// </summary>
        public RegistrationReason GetRegistrationReason()
        {
            if (reason == null) return null;

            return new RegistrationReason
            {
                Id = new Identifier[] { reason.Id.ToInternalIdentifier() },
                Code = reason.Code,
                Description = reason.Description,
                Text = reason.Text,
                Group = reason.Group,
            };
        }

        public Int32? Id
        {
            get
            {
                return reason == null ? null : reason.Id.ToInternalInt();
            }
        }

        /// <summary>
        /// The From-date field is shown for From and Range prompts; the To-date field is shown for
        /// Range only.
        /// </summary>
        public Boolean ShowFromDate
        {
            get
            {
                return reason == null ? false :
                    reason.DatePrompt == RegistrationDatePrompt.From ||
                    reason.DatePrompt == RegistrationDatePrompt.Range;
            }
        }

        public Boolean ShowToDate
        {
            get
            {
                return reason == null ? false :
                    reason.DatePrompt == RegistrationDatePrompt.Range;
            }
        }

        public String Group
        {
            get
            {
                // Reads the reason's own Group text, not the group field set in the constructor.
                return reason == null ? String.Empty : reason.Group;
            }
        }

        #endregion

        #region Overrides

        public override string ToString()
        {
            return reason == null ? Localization.GetString("Text-NoRegistrationReason") :
                reason.Group + " - " + reason.Text;
        }

        /// <summary>
        /// Two items are equal when both are the "no reason" entry or their reasons share the same
        /// internal int id. Each id must convert to a value, because .Value throws
        /// InvalidOperationException on an empty Int32?.
        /// </summary>
        public override bool Equals(object obj)
        {
            RegistrationReasonSelectorModelItem other = obj as RegistrationReasonSelectorModelItem;

            if (other == null) return false;

            if (reason == null && other.reason == null) return true;

            if (reason == null) return false;

            if (other.reason == null) return false;

            return reason.Id.ToInternalInt().Value == other.reason.Id.ToInternalInt().Value;
        }

        public override int GetHashCode()
        {
            // Consistent with Equals: the same id gives the same hash, and the "no reason" entry
            // always hashes to 0.
            return reason == null ? 0 : reason.Id.ToInternalInt().Value.GetHashCode();
        }

        #endregion
    }
}
