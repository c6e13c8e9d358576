// The registrations of one charge (one registration reason) in a personnel ledger, and the helpers PersonnelLedgerRegistrationEntityHandler calls.
using System.Collections.Generic;
using System.Linq;
using LanvoTo.Transformations;
using PRITANEX.Collections;

namespace LanvoTo.WebTime.Bocif
{
    public class ServiceItemCharge
    {
        public int? ChargeId { get; set; }

        public List<Registration> Registrations { get; set; }

        /// <summary>A registration without a reason is its own charge "none".</summary>
        public static int? GetChargeId(Registration registration)
        {
            return registration.Reason == null || registration.Reason.Id == null ? null : registration.Reason.Id.ToInternalId();
        }
    }

    public static class ServiceItemChargeExtensions
    {
        /// <summary>Per charge, the registration with the latest time.</summary>
        public static IEnumerable<T> GetLatestRegistrationFromEachCharge<T, C>(this IEnumerable<T> registrations)
            where T : Registration
            where C : ServiceItemCharge
        {
            return registrations.GroupBy(r => ServiceItemCharge.GetChargeId(r)).Select(g => g.OrderBy(r => r.Time).Last());
        }

        /// <summary>Groups the registrations by charge, each group in time order.</summary>
        public static IEnumerable<ServiceItemCharge> ServiceItemCharges<T>(this IEnumerable<T> registrations)
            where T : Registration
        {
            return registrations.GroupBy(r => ServiceItemCharge.GetChargeId(r))
                .Select(g => new ServiceItemCharge { ChargeId = g.Key, Registrations = g.OrderBy(r => r.Time).Cast<Registration>().ToList() });
        }

        public static bool CountIsOneAndFirstIsDeleted(this List<ServiceItemCharge> charges)
        {
            return charges.Count == 1 && charges[0].Registrations.Count > 0 && charges[0].Registrations[0].IsDeleted;
        }

        /// <summary>Appends the charges' registrations to the ledger registration.</summary>
        public static void Add(this PersonnelLedgerRegistration registration, IEnumerable<ServiceItemCharge> charges)
        {
            registration.Registrations = (registration.Registrations ?? new Registration[0])
                .Concat(charges.SelectMany(c => c.Registrations)).ToArray();
        }

        /// <summary>Whether the caller may read registrations and the personnel ledger exists.</summary>
        public static bool HasAuthorization(this EntityHandler<Entities.Registration, Registration, ResourceFilter>.EntityQuery query, RegistrationEntityHandler resource, int personnelLedgerId)
        {
            return Authorization.TryAssertGlobalRight(RightsAttribute.Registration_Read)
                && QueryContext.Entities.PersonnelLedger.Load(o => o.Id == personnelLedgerId).FirstOrNull() != null;
        }
    }
}
