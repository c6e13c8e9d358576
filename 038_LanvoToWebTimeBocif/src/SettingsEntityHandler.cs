/*
 * Presents server settings and terminal settings as one combined Settings resource by delegating
 * to the ServerSetting and TerminalSetting handlers. CreateEntity checks the ChangeSettings right
 * and passes each non-null part to its handler's CreateOrUpdate. GetQuery asks the view filter for
 * both handlers' queries, and SettingsQuery merges their first results into a single resource.
 */
using System.Collections.Generic;
using System.Web;
using System.Xml.Serialization;
using PRITANEX.Collections;
using PRITANEX.Localization;
using LanvoTo.Entities;
using LanvoTo.Bocif;
using LanvoTo.Bocif.Server;
using LanvoTo.Contracts;
using LanvoTo.Transformations;
using PRITANEX.Shared.Orm;
using PRITANEX.Shared.DateSet;

namespace LanvoTo.WebTime.Bocif
{
    public class SettingsEntityHandler : ManagedEntityHandler<LanvoTo.Entities.Settings, Bocif.Settings, IdentifierResourceFilter>
    {

        /// <summary>
        /// Writes no Settings row of its own and returns null; the rows are written by the two
        /// delegated handlers. A part left null is not touched.
        /// </summary>
        protected override LanvoTo.Entities.Settings CreateEntity(Bocif.Settings resource)
        {
            Authorization.AssertGlobalRight(RightsAttribute.ChangeSettings);

            if (resource.ServerSettings != null)
            {
                Resource.ServerSetting.CreateOrUpdate(resource.ServerSettings);
            }
            
            if (resource.TimeRTerminalSettings != null)
            {
                Resource.TerminalSetting.CreateOrUpdate(resource.TimeRTerminalSettings);
            }

            return null;
        }

        public override EntityQuery GetQuery()
        {
            return new SettingsQuery()
            {
                ServerSettingsQuery = QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.Settings, ServerSettings, ResourceFilter>(Resource.ServerSetting),
                TerminalSettingsQuery = QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.Settings, TimeRTerminalSettings, IdentifierResourceFilter>(Resource.TerminalSetting),
            };
        }

        public class SettingsQuery : EntityQuery
        {
            public EntityHandler<LanvoTo.Entities.Settings, ServerSettings, ResourceFilter>.EntityQuery ServerSettingsQuery { get; set; }
            public EntityHandler<LanvoTo.Entities.Settings, TimeRTerminalSettings, IdentifierResourceFilter>.EntityQuery TerminalSettingsQuery { get; set; }

            /// <summary>
            /// Yields one pair with a null entity, because the combined resource maps to no single
            /// row. Each part is the first resource from its query, or null.
            /// </summary>
            protected override IEnumerable<KeyValuePair<LanvoTo.Entities.Settings, Bocif.Settings>> GetResultsInternal()
            {
                var result = new Bocif.Settings();

                result.ServerSettings = ServerSettingsQuery.GetFirstResourceOrNull();
                result.TimeRTerminalSettings = TerminalSettingsQuery.GetFirstResourceOrNull();

                yield return new KeyValuePair<LanvoTo.Entities.Settings, Bocif.Settings>(null, result);
            }
        }

    }
}
