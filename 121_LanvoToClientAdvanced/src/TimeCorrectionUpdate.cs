using System;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Client.Advanced
{
    /// <summary>
    /// Message for organization time correction to update itself.
    /// </summary>
    public class TimeCorrectionUpdate
    {
        /// <summary>
        /// Constructs a new time correction update message with the given
        /// resource membership ids
        /// </summary>
        /// <param name="updatedResourceMembership">Array of resourceMembershipId's to change - The updated resource memberships</param>
        public TimeCorrectionUpdate(Identifier[] updatedResourceMembership)
        {
            // The array is kept as passed, without a copy, and may be null.
            this.UpdatedResourceMembership = updatedResourceMembership;
        }

        public Identifier[] UpdatedResourceMembership
        {
            get;
            private set;
        }
    }

    public class HighlightedTime
    {
        public DateTime Time
        {
            get;
            set;
        }
    }
}
