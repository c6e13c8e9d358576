/*
 * Converts administration duties between the service enum and the entity enum in both directions,
 * so a mapped value comes back unchanged after a round trip through ToEntity and ToResource. A
 * value outside the two mapped pairs raises an ArgumentException with a localized message instead
 * of falling back to a default.
 */
namespace LanvoTo.WebTime.Bocif
{
    using System;
    using LanvoTo.Entities;

    using LanvoToAdministrationDuty = LanvoTo.Entities.AdministrationDuty;

    public static class AdministrationDutyExtensions
    {
        public static LanvoToAdministrationDuty ToEntity(this AdministrationDuty duty)
        {
            switch (duty)
            {
                // Unspecified maps to AccessControl and Attestant to Attest; any other duty throws.
                case AdministrationDuty.Unspecified:
                    return LanvoToAdministrationDuty.AccessControl;
                case AdministrationDuty.Attestant:
                    return LanvoToAdministrationDuty.Attest;
            }

            // Reached only when no case returned; the message comes from the localized Texts
            // table.
            throw new ArgumentException(Localization.GetText(Texts.UnknownAdministrationDuty));
        }

        public static AdministrationDuty ToResource(this LanvoToAdministrationDuty duty)
        {
            switch (duty)
            {
                // The inverse of ToEntity; any other value throws.
                case LanvoToAdministrationDuty.AccessControl:
                    return AdministrationDuty.Unspecified;
                case LanvoToAdministrationDuty.Attest:
                    return AdministrationDuty.Attestant;
            }

            throw new ArgumentException(Localization.GetText(Texts.UnknownAdministrationDuty));
        }
    }
}
