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
                // Only Unspecified maps, to AccessControl; any other duty throws.
                case AdministrationDuty.Unspecified:
                    return LanvoToAdministrationDuty.AccessControl;
            }

            throw new ArgumentException(Localization.GetText(Texts.UnknownAdministrationDuty));
        }

        public static AdministrationDuty ToResource(this LanvoToAdministrationDuty duty)
        {
            switch (duty)
            {
                // The inverse of ToEntity: only AccessControl maps back, and any other value
                // throws.
                case LanvoToAdministrationDuty.AccessControl:
                    return AdministrationDuty.Unspecified;
            }

            throw new ArgumentException(Localization.GetText(Texts.UnknownAdministrationDuty));
        }
    }
}
