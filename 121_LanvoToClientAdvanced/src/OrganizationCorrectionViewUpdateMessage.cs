using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Client.Advanced
{
    /// <summary>
    /// Message for organization time correction to update itself.
    /// </summary>
    public class OrganizationCorrectionViewUpdateMessage
    {
        /// <summary>
        /// Constructs a new organization correction view update message with the given
        /// employment and viewPeriod
        /// </summary>
        /// <param name="updatedEmployment">The employment to change to</param>
        /// <param name="viewPeriod">ViewPeriod to switch to</param>
        public OrganizationCorrectionViewUpdateMessage(Employment updatedEmployment,
                                                       ViewPeriod viewPeriod)
        {
            // Both values are stored as given, without a null check.
            this.UpdatedEmployment = updatedEmployment;
            this.ViewPeriod = viewPeriod;
        }

        /// <summary>
        /// The updated Employment
        /// </summary>
        public Employment UpdatedEmployment
        {
            get;
            set;
        }

        /// <summary>
        /// The ViewPeriod
        /// </summary>
        public ViewPeriod ViewPeriod
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Message for organization time correction to update itself.
    /// </summary>
    public class RefreshOrganizationCorrectionViewMessage
    {
        /// <summary>
        /// Constructs a new messages to refresh organizitionCorrectionview if it´s in correctionview.
        /// </summary>
        /// <param name="refresh">Whether the view should refresh</param>
        public RefreshOrganizationCorrectionViewMessage( bool  refresh)
        {
            // The flag is only stored here; acting on it is left to whoever receives the message.
            this.Refresh = refresh;
        }

        /// <summary>
        /// Whether the view should refresh
        /// </summary>
        public bool Refresh
        {
            get;
            set;
        }

    }
}
