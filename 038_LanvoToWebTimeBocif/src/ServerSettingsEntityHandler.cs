/*
 * Stores and reads the server-wide settings as one serialized ServerSettings value in the Settings
 * row whose Name equals SettingsKey. CreateEntity loads that row, or creates and saves one holding
 * the defaults, and reads its value. It copies in only the incoming fields whose Specified flag is
 * set, reserializes and saves, then sends an update notice. GetQuery binds a
 * ServerSettingsEntityQuery to the same row, and its GetResultsInternal yields the stored
 * settings, or GetDefault when the row is missing or unreadable. Both paths turn any
 * DefaultLanguage other than "sv-SE" or "en-GB" into "sv-SE".
 */
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.Logger;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;
using LanvoTo.Bocif;
using LanvoTo.Bocif.Server;
using LanvoTo.Contracts;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.WebTime.Bocif
{
    public class ServerSettingsEntityHandler : ManagedEntityHandler<LanvoTo.Entities.Settings, ServerSettings, ResourceFilter>
    {
        /// <summary>
        /// Name of the Settings row that holds the serialized server settings; CreateEntity,
        /// CreateDefault and GetQuery all match on it.
        /// </summary>
        public static readonly string SettingsKey = "ServerSettings";

        /// <summary>
        /// Merges the given settings into the stored ones rather than replacing them: a field whose
        /// Specified flag is false keeps its saved value. For example, sending only UseOnCall =
        /// true with UseOnCallSpecified set changes that flag and leaves the other stored flags as
        /// they were.
        /// </summary>
        protected override LanvoTo.Entities.Settings CreateEntity(ServerSettings settings)
        {
            Authorization.AssertGlobalRight(RightsAttribute.ChangeSettings);

            // When no row exists yet, CreateDefault creates and saves one first, so the merge
            // below always works on a saved row.
            LanvoTo.Entities.Settings domainSettings = QueryContext.Entities.Settings.LoadSingleOrNull(o => (Operand) o.Name == SettingsKey) ?? CreateDefault();

            ServerSettings savedSettings = null;
            try
            {
                // An unreadable stored value is ignored here, and the defaults are used in its
                // place below.
                savedSettings = new ResourceSerializer().Deserialize<ServerSettings>(domainSettings.SettingsValue);
            }
            catch { }

            // overide domain settings with the ones provided
            savedSettings = savedSettings ?? GetDefault();
            
            // Any language other than the two listed, including null or empty, becomes "sv-SE"
            // before the comparison below. So a request that leaves DefaultLanguage unset writes
            // "sv-SE" when the stored value is "en-GB".
            if (settings.DefaultLanguage != "sv-SE" && settings.DefaultLanguage != "en-GB")
                settings.DefaultLanguage = "sv-SE";
            if (!string.IsNullOrEmpty(settings.DefaultLanguage) && settings.DefaultLanguage != savedSettings.DefaultLanguage)
                savedSettings.DefaultLanguage = settings.DefaultLanguage;
            // Each flag is taken only when its Specified companion is true; the inequality test
            // just skips assigning an equal value.
            if (settings.UseEagerWorkpassCalculationSpecified && settings.UseEagerWorkpassCalculation != savedSettings.UseEagerWorkpassCalculation)
                savedSettings.UseEagerWorkpassCalculation = settings.UseEagerWorkpassCalculation;
            if (settings.UseAutomaticProjectCreationSpecified && settings.UseAutomaticProjectCreation != savedSettings.UseAutomaticProjectCreation)
                savedSettings.UseAutomaticProjectCreation = settings.UseAutomaticProjectCreation;
            // The depth is copied as given, with no range check here.
            if (settings.AutomaticProjectCreationDepthSpecified && settings.AutomaticProjectCreationDepth != savedSettings.AutomaticProjectCreationDepth)
                savedSettings.AutomaticProjectCreationDepth = settings.AutomaticProjectCreationDepth;
            if (settings.UseProjectUnitRegistrationSpecified && settings.UseProjectUnitRegistration != savedSettings.UseProjectUnitRegistration)
                savedSettings.UseProjectUnitRegistration = settings.UseProjectUnitRegistration;
            if (settings.UseProjectSecondUnitRegistrationSpecified && settings.UseProjectSecondUnitRegistration != savedSettings.UseProjectSecondUnitRegistration)
                savedSettings.UseProjectSecondUnitRegistration = settings.UseProjectSecondUnitRegistration;
            if (settings.UseOnCallSpecified && settings.UseOnCall != savedSettings.UseOnCall)
                savedSettings.UseOnCall = settings.UseOnCall;
            if (settings.AllowDeviationRegistrationForRestrictedUserSpecified && settings.AllowDeviationRegistrationForRestrictedUser != savedSettings.AllowDeviationRegistrationForRestrictedUser)
                savedSettings.AllowDeviationRegistrationForRestrictedUser = settings.AllowDeviationRegistrationForRestrictedUser;

            // The merged settings are serialized whole, and the row's value is assigned only when
            // the new text differs from the stored text.
            string serializedXml = new ResourceSerializer().Serialize<ServerSettings>(savedSettings);

            if (domainSettings.SettingsValue != serializedXml)
                domainSettings.SettingsValue = serializedXml;

            // The ChangeSettings right is checked a second time once the row is known to be
            // modified.
            if (domainSettings.IsDirty())
            {
                Authorization.AssertGlobalRight(RightsAttribute.ChangeSettings);
            }

            // The update notice, carrying the row's Id, is sent only when Save returns true.
            if (domainSettings.Save())
            {
                Notify.ResourceUpdated(Resource.Setting, domainSettings.Id.Value);
            }
            
            return domainSettings;
        }

        /// <summary>
        /// Creates a row named SettingsKey holding the serialized defaults and saves it at once,
        /// before the caller's merge runs.
        /// </summary>
        private LanvoTo.Entities.Settings CreateDefault()
        {
            LanvoTo.Entities.Settings settings = QueryContext.Entities.Settings.New();
            settings.Name = SettingsKey;
            settings.SettingsValue = new ResourceSerializer().Serialize(GetDefault());
            settings.Save();
            return settings;
        }

        /// <summary>
        /// Builds a new instance on each call, so callers may change it. The values are language
        /// "sv-SE", every flag false and depth 0, with every Specified flag set to true.
        /// </summary>
        private static ServerSettings GetDefault()
        {
            return new ServerSettings
                {
                    DefaultLanguage = "sv-SE",
                    UseEagerWorkpassCalculation = false, UseEagerWorkpassCalculationSpecified = true,
                    UseAutomaticProjectCreation = false, UseAutomaticProjectCreationSpecified = true,
                    AutomaticProjectCreationDepth = 0, AutomaticProjectCreationDepthSpecified = true,
                    UseProjectUnitRegistration = false, UseProjectUnitRegistrationSpecified = true,
                    UseProjectSecondUnitRegistration = false, UseProjectSecondUnitRegistrationSpecified = true,
                    UseOnCall = false, UseOnCallSpecified = true,
                    AllowDeviationRegistrationForRestrictedUser = false, AllowDeviationRegistrationForRestrictedUserSpecified = true,
                };
        }

        /// <summary>
        /// Wraps the Load for the row named SettingsKey in a ServerSettingsEntityQuery, whose
        /// GetResultsInternal turns it into a resource.
        /// </summary>
        public override EntityQuery GetQuery()
        {
            return new ServerSettingsEntityQuery()
            {
                SettingsQuery = QueryContext.Entities.Settings.Load(o => (Operand)o.Name == SettingsKey)
            };
        }


        public class ServerSettingsEntityQuery : EntityQuery
        {
            public IEnumerable<LanvoTo.Entities.Settings> SettingsQuery { get; set; }

            /// <summary>
            /// Yields exactly one pair. With no stored row, the entity is null and the resource is
            /// GetDefault(). If the stored value fails to deserialize, the exception is swallowed
            /// and the defaults are returned as well. A stored language other than "sv-SE" or
            /// "en-GB" is returned as "sv-SE".
            /// </summary>
            protected override IEnumerable<KeyValuePair<LanvoTo.Entities.Settings, ServerSettings>> GetResultsInternal()
            {
                LanvoTo.Entities.Settings result = SettingsQuery.FirstOrNull();

                ServerSettings settings = null;
                try
                {
                    settings = (result != null) ? new ResourceSerializer().Deserialize<ServerSettings>(result.SettingsValue) : null;

                    if (settings.DefaultLanguage != "sv-SE" && settings.DefaultLanguage != "en-GB")
                        settings.DefaultLanguage = "sv-SE";
                }
                catch {}

                yield return QueryResult(result, settings ?? GetDefault());
            }
        }

    }
}
