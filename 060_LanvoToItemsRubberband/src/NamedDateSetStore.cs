/*
 * Exposes named periods from INamedPeriodService as DateSets through the INamedDateSet interface.
 * Every call uses OrganizationIdentifier.Default and ViewPeriod.Always. Period sets are turned
 * into DateSets by PeriodToDateSetConverter.
 */
using PRITANEX.Shared.DateSet;
using System;
using System.Collections.Generic;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Transformations;

namespace LanvoTo.Items.Rubberband
{
    public class NamedDateSetStore : INamedDateSet
    {
        private INamedPeriodService namedPeriodService;

        public NamedDateSetStore(INamedPeriodService namedPeriodService)
        {
            this.namedPeriodService = namedPeriodService;
        }

        #region INamedDateSet Members

        public DateSet GetNamedDateSet(string name)
        {
            return GetNamedDateSet(new DateSetNamed(name));
        }

        /// <summary>
        /// A non-empty name takes precedence. The Id is used only when the name is null or empty.
        /// </summary>
        public DateSet GetNamedDateSet(DateSetNamed namedDateSet)
        {
            if (!string.IsNullOrEmpty(namedDateSet.Name))
            {
                var period = namedPeriodService.GetNamedPeriodByName(OrganizationIdentifier.Default, namedDateSet.Name, ViewPeriod.Always);
                return PeriodToDateSetConverter.Convert(period.PeriodSet);
            }

            if (namedDateSet.Id.HasValue)
            {
                // The nullable internal Id is converted to the service's identifier form before
                // lookup.
                var period = namedPeriodService.GetNamedPeriod(OrganizationIdentifier.Default, namedDateSet.Id.ToIdentifier(), ViewPeriod.Always);
                return PeriodToDateSetConverter.Convert(period.PeriodSet);
            }

            throw new NotImplementedException();
        }

        public void SetNamedDateSet(string name, DateSet dateSet)
        {
            throw new NotImplementedException();
        }

        public void SetNamedDateSetId(string name, int id)
        {
            throw new NotImplementedException();
        }

        public int? GetNamedDateSetId(string name)
        {
            var period = namedPeriodService.GetNamedPeriodByName(OrganizationIdentifier.Default, name, ViewPeriod.Always);
            // The service's period identifier is converted back to the internal integer Id, the
            // reverse of ToIdentifier in GetNamedDateSetName.
            return period.Id.ToInternalId();
        }

        public string GetNamedDateSetName(int id)
        {
            var namedPeriod = namedPeriodService.GetNamedPeriod(OrganizationIdentifier.Default, id.ToIdentifier(), ViewPeriod.Always);
            return namedPeriod.Name;

        }

        public void Rename(string oldName, string newName)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<string> GetSetNames()
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
