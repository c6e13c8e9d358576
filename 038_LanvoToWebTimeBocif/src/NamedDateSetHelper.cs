/*
 * Looks up date sets by name or by id through the contract schedule provider given to the
 * constructor. The overload taking a DateSetNamed prefers its name and routes it through the
 * string overload, falling back to the id only when the name is null or empty.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Contracts;

using PRITANEX.Shared.DateSet;


namespace LanvoTo.WebTime.Bocif
{
    public class NamedDateSetHelper : INamedDateSet
    {
        /// <summary>
        /// Every lookup goes through this provider; this class keeps no date sets of its own.
        /// </summary>
        private IContractScheduleProvider contractScheduleProvider;

        public NamedDateSetHelper(IContractScheduleProvider contractScheduleProvider)
        {
            this.contractScheduleProvider = contractScheduleProvider;
        }

        public PRITANEX.Shared.DateSet.DateSet GetNamedDateSet(string name)
        {
            return contractScheduleProvider.GetDateSetByName(name);
        }

        public PRITANEX.Shared.DateSet.DateSet GetNamedDateSet(PRITANEX.Shared.DateSet.DateSetNamed namedDateSet)
        {
            // A name wins over an id: with Name "X" and Id 5, the set named "X" is returned and 5
            // is ignored. A null argument fails here with NullReferenceException.
            if (!string.IsNullOrEmpty(namedDateSet.Name))
                return GetNamedDateSet(namedDateSet.Name);
            else if (namedDateSet.Id != null)
                return contractScheduleProvider.GetDateSet(namedDateSet.Id.Value);
            else
                throw new ArgumentException();
        }

        public void SetNamedDateSet(string name, PRITANEX.Shared.DateSet.DateSet dateSet)
        {
            throw new NotImplementedException();
        }

        public void SetNamedDateSetId(string name, int id)
        {
            throw new NotImplementedException();
        }

        public int? GetNamedDateSetId(string name)
        {
            throw new NotImplementedException();
        }

        public string GetNamedDateSetName(int id)
        {
            throw new NotImplementedException();
        }

        public void Rename(string oldName, string newName)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<string> GetSetNames()
        {
            throw new NotImplementedException();
        }
    }
}
