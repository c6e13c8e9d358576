/*
 * Wraps one service PersonnelLedger record as a list row, exposing its fields read-only and
 * converting ids to internal ints. Every property reads the wrapped record at call time.
 */
namespace LanvoTo.Client.Advanced
{
    using System;
    using M3.Presentation.ViewModel;
    using LanvoTo.WebTime.DataModels;
    using LanvoTo.WebTime.Bocif;
    using ModelExtensions = LanvoTo.WebTime.DataModels.ModelExtensions;

    public class PersonnelLedgerListViewModel : ViewModel
     {
        private LanvoTo.WebTime.Bocif.PersonnelLedger personnelLedger;

        public PersonnelLedgerListViewModel(ViewModel parent, PersonnelLedger personnelLedger)
            : base(parent, true)
        {
            this.personnelLedger = personnelLedger;
        }

        /// <summary>
        /// Internal id the organization model uses to match list rows against the stored and
        /// broadcast selection.
        /// </summary>
        internal int? Id
        {
            get { return personnelLedger.Id.ToInternalInt(); }
        }

        public string Name
        {
            get { return personnelLedger.Name; }
        }

        public string Description
        {
            get { return personnelLedger.Description; }
        }

        internal int? CompanyId
        {
            get { return personnelLedger.Company.Id.ToInternalInt(); }
        }

        public DateTime? CreatedAt
        {
            get
            {
                return personnelLedger.CreatedAtSpecified ?
                    personnelLedger.CreatedAt :
                    default(DateTime?);
            }
        }

        public DateTime? From
        {
            get
            {
                // An unspecified start becomes DateTime.MinValue and an unspecified end becomes
                // DateTime.MaxValue, giving an open-ended range; only CreatedAt returns null when
                // unspecified.
                return personnelLedger.StartSpecified ?
                    personnelLedger.Start :
                    DateTime.MinValue;
            }
        }

        public DateTime? To
        {
            get
            {
                return personnelLedger.EndSpecified ?
                    personnelLedger.End :
                    DateTime.MaxValue;
            }
        }
    }
}
