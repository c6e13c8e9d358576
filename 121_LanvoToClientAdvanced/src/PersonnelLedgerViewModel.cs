using M3.Presentation.ViewModel;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.Client.Advanced
{
    /// <summary>
    /// Managing of personnel ledger clustering for employment.
    /// </summary>
    public class PersonnelLedgerViewModel
    {
        private int personnelLedgerId;
        private PersonnelLedger personnelLedger;

        /// <summary>
        /// Constructs a new employment personnel ledger viewModel.
        /// </summary>
        /// <param name="parent">Parent of employment personnel ledger view model</param>
        /// <param name="_pl">Employment personnel ledger model to wrap</param>
        public PersonnelLedgerViewModel(ViewModel parent, PersonnelLedger _pl)
        {
            personnelLedger = _pl;

            // A ledger without an Id gets id 0. All such view models then compare equal and share
            // a hash code.
            personnelLedgerId = (_pl.Id != null) ? _pl.Id.ToInternalInt().Value : 0; 
        }

        /// <summary>
        /// Constructs a new employment personnel ledger viewModel.
        /// </summary>
        /// <param name="unit">Organizational unit of the personnel ledger</param>
        /// <param name="personnelLedgerId">Id of the personnel ledger</param>
        public PersonnelLedgerViewModel(OrganizationalUnit unit, int personnelLedgerId)
        {
            // This constructor sets only the id, so Name, SiteId and ToString throw a
            // NullReferenceException if they are read on an instance built this way.
            this.personnelLedgerId = personnelLedgerId;
        }

        /// <summary>
        /// Id of a personnel ledger
        /// </summary>
        public string SiteId
        {
            get
            {
                // Returns the ledger's Description, not an id value.
                return personnelLedger.Description; 
            }
        }

        /// <summary>
        /// Name of a personnel ledger
        /// </summary>
        public string Name
        {
            get
            {
                return personnelLedger.Name;
            }
        }

        /// <summary>
        /// Id of a personnel ledger
        /// </summary>
        public int PersonnelLedgerId
        {
            get
            {
                return personnelLedgerId;
            }
            set
            {
                // Changing the id alters equality and the hash code. Do not change it while the
                // instance sits in a hash-based collection.
                personnelLedgerId = value;
            }
        }

        /// <summary>
        /// The actual personnel ledger being wrapped.
        /// </summary>
        public PersonnelLedger GetPersonnelLedger
        {
            get
            {
                return personnelLedger;
            }
        }
        
     
        /// <summary>
        /// Returns true if the given object equals this model, that is if the type and
        /// id properties are identical.
        /// </summary>
        /// <param name="obj">The object to compare to</param>
        /// <returns>True if the given object equals this model</returns>
        public override bool Equals(object obj)
        {
            // Equality uses only the ledger id. The wrapped ledger and the name are ignored.
            return obj is PersonnelLedgerViewModel && ((PersonnelLedgerViewModel)obj).personnelLedgerId == this.personnelLedgerId;
        }

        /// <summary>
        /// Returns the hash code based on the employment personnel ledger id.
        /// </summary>
        /// <returns>Hash code for the employment personnel ledger type</returns>
        public override int GetHashCode()
        {
            return personnelLedgerId;
        }

        /// <summary>
        /// Returns the employment personnel ledger name.
        /// </summary>
        /// <returns>The employment personnel ledger's name</returns>
        public override string ToString()
        {
            return Name;
        }
    }
}
