/*
 * Resolves date sets by passing lookups by name or by numeric id to the IContractScheduleProvider
 * given to the constructor.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.DateSet;
using LanvoTo.Contracts;

namespace LanvoTo.Contract.Base
{
	public class NamedDateSetHelper : INamedDateSet
	{
        private IContractScheduleProvider contractScheduleProvider = null;

        public NamedDateSetHelper(IContractScheduleProvider contractScheduleProvider)
		{
			this.contractScheduleProvider = contractScheduleProvider;
		}

		public DateSet GetNamedDateSet(string name)
		{
            return contractScheduleProvider.GetDateSetByName(name);
		}

        /// <summary>
        /// The name wins: Id is used only when Name is null or empty. Example: Name "" with Id 7
        /// looks up id 7, and Name "X" with Id 7 looks up "X". If neither is present, an
        /// ArgumentException is thrown.
        /// </summary>
        public DateSet GetNamedDateSet(DateSetNamed namedDateSet)
        {
			if (string.IsNullOrEmpty(namedDateSet.Name) == false)
			{
				return GetNamedDateSet(namedDateSet.Name);
			}
            if (namedDateSet.Id.HasValue)
            {
                return contractScheduleProvider.GetDateSet(namedDateSet.Id.Value);
            }
            throw new ArgumentException();

		}
        
        public void SetNamedDateSet(string name, DateSet dateSet)
        {
            throw new NotImplementedException();
        }

        public void SetNamedDateSetId(string name, int id)
        {
            throw new NotImplementedException();
        }

        public Nullable<Int32> GetNamedDateSetId(string name)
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
