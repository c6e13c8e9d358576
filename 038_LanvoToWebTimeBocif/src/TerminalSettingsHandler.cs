/*
 * Saves and reads terminal settings, which span several stores: a Settings row named SettingsKey
 * holding serialized base parameters, the terminal type list, and the time zone, operating system
 * and application collections. CreateEntity checks the AdministerTerminals right, writes the base
 * parameters, creates each listed terminal type, and then hands the three collections to their own
 * handlers' UpdateCollection. GetQuery gathers the matching queries, and TerminalSettingsQuery
 * assembles one TimeRTerminalSettings from them. TerminalEntityHandler serializes and deserializes
 * the base parameters in both directions.
 */
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.Logger;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;
using LanvoTo.Bocif;
using LanvoTo.Bocif.Server;
using LanvoTo.Contracts;


namespace LanvoTo.WebTime.Bocif
{
    
    public class TerminalSettingsHandler : ManagedEntityHandler<LanvoTo.Entities.Settings, TimeRTerminalSettings, IdentifierResourceFilter>
    {
        private static readonly string SettingsKey = "TimeRTerminal";

        /// <summary>
        /// Returns the base parameters row, or null when no base parameters were given. The
        /// terminal types and the three collections are still processed in that case.
        /// </summary>
        protected override LanvoTo.Entities.Settings CreateEntity(TimeRTerminalSettings timeRSettings)
        {
            Authorization.AssertGlobalRight(RightsAttribute.AdministerTerminals);

            LanvoTo.Entities.Settings settings = CreateBaseParameters(timeRSettings.TimeRBaseParameters);

            CreateTerminalTypes(timeRSettings.TerminalTypes);

            Resource.TerminalTimeZone.UpdateCollection(timeRSettings.TimeRTimeZones);

            Resource.TerminalOsSoftware.UpdateCollection(timeRSettings.TimeROperatingSystems);

            Resource.TerminalAppSoftware.UpdateCollection(timeRSettings.TimeRApplications);

            return settings;
        }

        /// <summary>
        /// A null array is skipped. Each listed type goes to
        /// TerminalEntityHandler.CreateTerminalType one at a time, and this method removes no
        /// existing types.
        /// </summary>
        private void CreateTerminalTypes(string[] types)
        {
            if (types == null)
                return;

            foreach (string type in types)
            {
                TerminalEntityHandler.CreateTerminalType(type);
            }
        }

        private LanvoTo.Entities.Settings CreateBaseParameters(TimeRBaseParameters baseParameters)
        {
            if (baseParameters == null)
                return null;

            // Loads the row for update, or creates a new one named SettingsKey. Unlike the server
            // settings, the stored value is overwritten in full rather than merged field by field.
            LanvoTo.Entities.Settings settings = QueryContext.Entities.Settings.LoadSingleOrNullForUpdate(o => (Operand)o.Name == SettingsKey);

            if (settings == null)
            {
                settings = QueryContext.Entities.Settings.New();
                settings.Name = SettingsKey;
            }

            settings.SettingsValue = TerminalEntityHandler.SerializeBaseParameters(baseParameters);

            settings.Save();

            // The notice is sent after every Save here, against this handler's resource, whether
            // or not the value changed.
            Notify.ResourceUpdated(this, settings.Id.Value);

            return settings;
        }

        public override EntityQuery GetQuery()
        {
            return new TerminalSettingsQuery()
            {
                Query = QueryContext.Entities.Settings.Load(o => (Operand)o.Name == SettingsKey),
                TerminalTypesQuery = QueryContext.Entities.TerminalType.Load(),
                TimeZoneQuery = QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.TimeZone, TimeRTimeZone, NameResourceFilter>(Resource.TerminalTimeZone),
                OsQuery = QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.TerminalOSVer, TimeRSoftware, NameResourceFilter>(Resource.TerminalOsSoftware),
                AppQuery = QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.TerminalAppVer, TimeRSoftware, NameResourceFilter>(Resource.TerminalAppSoftware),
            };
        }

        public class TerminalSettingsQuery : EntityQuery
        {
            public IEnumerable<LanvoTo.Entities.Settings> Query { get; set; }
            public IEnumerable<LanvoTo.Entities.TerminalType> TerminalTypesQuery { get; set; }
            public EntityHandler<LanvoTo.Entities.TimeZone, TimeRTimeZone, NameResourceFilter>.EntityQuery TimeZoneQuery { get; set; }
            public EntityHandler<LanvoTo.Entities.TerminalOSVer, TimeRSoftware, NameResourceFilter>.EntityQuery OsQuery { get; set; }
            public EntityHandler<LanvoTo.Entities.TerminalAppVer, TimeRSoftware, NameResourceFilter>.EntityQuery AppQuery { get; set; }

            protected override IEnumerable<KeyValuePair<LanvoTo.Entities.Settings, TimeRTerminalSettings>> GetResultsInternal()
            {
                LanvoTo.Entities.Settings settings = Query.FirstOrNull();

                TimeRTerminalSettings timeRSettings = new TimeRTerminalSettings();
                // A missing row gives null base parameters rather than defaults.
                timeRSettings.TimeRBaseParameters = settings == null ? null : TerminalEntityHandler.DeserializeBaseParameters(settings.SettingsValue);
                // Each terminal type contributes its TerminalTypeValue. The null checks on this
                // and the next queries leave a part null when its query was not supplied.
                timeRSettings.TerminalTypes = TerminalTypesQuery == null ? null : TerminalTypesQuery.Select(t => t.TerminalTypeValue).ToList().ToArray();

                timeRSettings.TimeRTimeZones = TimeZoneQuery == null ? null : TimeZoneQuery.GetResourceArray();

                timeRSettings.TimeROperatingSystems = OsQuery == null ? null : OsQuery.GetResourceArray();
                timeRSettings.TimeRApplications = AppQuery == null ? null : AppQuery.GetResourceArray();

                // Exactly one pair is yielded; its entity is null when no row named SettingsKey
                // exists.
                yield return new KeyValuePair<LanvoTo.Entities.Settings, TimeRTerminalSettings>(settings, timeRSettings);
            }
        }

    }
}
