using System.Linq;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;
using LanvoTo.WebTime.DataModels;
using PRITANEX.Shared.Remoting;

namespace LanvoTo.WebTime.ViewModels
{
    /// <summary>
    /// Licence flags are read from the first organization of the current BocifModel on every
    /// property access. Nothing is cached.
    /// </summary>
    public class LicenseViewModel : M3.Presentation.ViewModel.ViewModel
    {
        /// <summary>
        /// Returns a new instance on each access. The object holds no state, so it does not matter
        /// which instance is used.
        /// </summary>
        public static LicenseViewModel Current
        {
            get
            {
                return new LicenseViewModel();
            }
        }

        /// <summary>
        /// Three cases: with no organizations the result is false; a server that leaves the flag
        /// unspecified allows the feature; otherwise the licence flag decides.
        /// </summary>
        public bool HasProjectReporting
        {
            get
            {
                return
                    //If none was found, the license would explitly block features since we're using a whitelist approach (only licensed orgs get a record)
                    BocifModel.Current.Organizations.Any() &&
                        (
                            //If none was found, we're dealing with a pre-5.2 server, allow everything ...
                            BocifModel.Current.Organizations != null &&
                            (!BocifModel.Current.Organizations.First().Licensing.ProjectReportingSpecified ||
                                BocifModel.Current.Organizations.First().Licensing.ProjectReporting)
                        );
            }
        }

        /// <summary>
        /// Same rule as HasProjectReporting, applied to the cost centre licence flag.
        /// </summary>
        public bool HasCostCentreReporting
        {
            get
            {
                return
                    //If none was found, the license would explitly block features since we're using a whitelist approach (only licensed orgs get a record)
                    BocifModel.Current.Organizations.Any() &&
                    (
                        //If none was found, we're dealing with a pre-5.2 server, allow everything ...
                        BocifModel.Current.Organizations != null &&
                        (!BocifModel.Current.Organizations.First().Licensing.CostCentreReportingSpecified ||
                            BocifModel.Current.Organizations.First().Licensing.CostCentreReporting)
                    );
            }
        }

        /// <summary>
        /// Same rule as HasProjectReporting, applied to the schedule plan licence flag.
        /// </summary>
        public bool HasSchedulePlan
        {
            get
            {
                return
                    //If none was found, the license would explitly block features since we're using a whitelist approach (only licensed orgs get a record)
                    BocifModel.Current.Organizations.Any() &&
                    (
                        //If none was found, we're dealing with a pre-5.2 server, allow everything ...
                        BocifModel.Current.Organizations != null &&
                        (!BocifModel.Current.Organizations.First().Licensing.SchedulePlanSpecified ||
                            BocifModel.Current.Organizations.First().Licensing.SchedulePlan)
                    );
            }
        }

        /// <summary>
        /// Not a licence check: this reads the server setting UseOnCall from the first
        /// organization. It has no Any() guard, so First() throws when the list is empty.
        /// </summary>
        public bool HasOnCall
        {
            get
            {
                return
                BocifModel.Current.Organizations != null && BocifModel.Current.Organizations.First().Settings.ServerSettings.UseOnCall;
            }
        }

        /// <summary>
        /// Same rule as HasProjectReporting, applied to the personnel ledger licence flag.
        /// </summary>
        public bool HasPersonnelLedger
        {
            get
            {
                return
                    //If none was found, the license would explitly block features since we're using a whitelist approach (only licensed orgs get a record)
                    BocifModel.Current.Organizations.Any() &&
                    (
                        //If none was found, we're dealing with a pre-5.2 server, allow everything ...
                        BocifModel.Current.Organizations != null &&
                        (!BocifModel.Current.Organizations.First().Licensing.PersonnelLedgerSpecified ||
                            BocifModel.Current.Organizations.First().Licensing.PersonnelLedger)
                    );
            }
        }
    }
}
