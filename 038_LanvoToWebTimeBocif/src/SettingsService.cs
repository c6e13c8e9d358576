/*
 * Reads and writes organization settings through a query context. Both getters build a small
 * resource tree: the settings at the root, terminal settings below them, and time zone data below
 * those. The fuller getter also adds terminal app and OS software. Each getter reuses a query
 * context that is already current, or creates and disposes its own, and then returns the first
 * settings resource. Updates always open their own context and a database transaction.
 */
using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Orm;
using LanvoTo.Component;
using LanvoTo.Contracts;
using LanvoTo.Entities;
using PRITANEX.Collections;
using LanvoTo.Import;
using LanvoTo.Payroll;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
    public class SettingsService : LanvoTo.Bocif.BocifService, ISettingsService
    {
        /// <summary>
        /// Passed to the base service constructor as this service's identifier.
        /// </summary>
        public static readonly string ServiceUri = "LanvoTo.zalnebex.se/Bocif/ISettingsService";

        public SettingsService() : base(ServiceUri)
        {
        }

        /// <summary>
        /// Returns the same settings as GetSettings, plus the terminal app and OS software nodes
        /// under the terminal settings.
        /// </summary>
        public Bocif.Settings GetSettingsIncludeTerminalSoftware(OrganizationIdentifier oid, ViewPeriod viewPeriod)
        {
            Bocif.Settings ret;

            // A context that is already current, for example when called from inside another
            // service operation, is reused so that its owner stays in charge of disposing it.
            if (QueryContext.GetCurrentContext() != null)
            {
                // The tree is registered and read inside one database batch.
                using (QueryContext.Entities.Database.BeginBatch())
                {
                    // Each AddNext returns the node it created, so terminal settings hang under
                    // the settings node and the software and time zone entries hang under terminal
                    // settings.
                    var setting = QueryContext.ViewFilter.Root.AddNext<Entities.Settings, Bocif.Settings, IdentifierResourceFilter>(Resource.Setting);
                    var settingTerminal = setting.AddNext(Resource.TerminalSetting);
                    settingTerminal.AddNext(Resource.TerminalAppSoftware);
                    settingTerminal.AddNext(Resource.TerminalOsSoftware);
                    settingTerminal.AddNext(Resource.TerminalTimeZone);

                    // The root query is looked up with the same resource and type arguments used
                    // to register it.
                    ret = QueryContext.ViewFilter.TryGetQuery<Entities.Settings, Bocif.Settings, IdentifierResourceFilter>(Resource.Setting)
                        .GetResources().FirstOrNull();
                }
            }
            else
            {
                // Without a current context, one is created here and disposed after the read; the
                // label passed is the same one GetSettings uses.
                using (QueryContext.Create(this, oid, viewPeriod, "ISettingsService.GetSettings"))
                {
                    using (QueryContext.Entities.Database.BeginBatch())
                    {
                        var setting = QueryContext.ViewFilter.Root.AddNext<Entities.Settings, Bocif.Settings, IdentifierResourceFilter>(Resource.Setting);
                        var settingTerminal = setting.AddNext(Resource.TerminalSetting);
                        settingTerminal.AddNext(Resource.TerminalAppSoftware);
                        settingTerminal.AddNext(Resource.TerminalOsSoftware);
                        settingTerminal.AddNext(Resource.TerminalTimeZone);

                        ret = QueryContext.ViewFilter.TryGetQuery<Entities.Settings, Bocif.Settings, IdentifierResourceFilter>(Resource.Setting)
                            .GetResources().FirstOrNull();
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Builds the same tree as GetSettingsIncludeTerminalSoftware but without the software
        /// nodes, so only the terminal time zone is loaded below terminal settings.
        /// </summary>
        public Bocif.Settings GetSettings(OrganizationIdentifier oid, ViewPeriod viewPeriod)
        {
            Bocif.Settings ret;

            if (QueryContext.GetCurrentContext() != null)
            {
                using (QueryContext.Entities.Database.BeginBatch())
                {
                    var setting = QueryContext.ViewFilter.Root.AddNext<Entities.Settings, Bocif.Settings, IdentifierResourceFilter>(Resource.Setting);
                    var settingTerminal = setting.AddNext(Resource.TerminalSetting);
                    settingTerminal.AddNext(Resource.TerminalTimeZone);

                    ret = QueryContext.ViewFilter.TryGetQuery<Entities.Settings, Bocif.Settings, IdentifierResourceFilter>(Resource.Setting)
                        .GetResources().FirstOrNull();
                }
            }
            else
            {
                using (QueryContext.Create(this, oid, viewPeriod, "ISettingsService.GetSettings"))
                {
                    using (QueryContext.Entities.Database.BeginBatch())
                    {
                        var setting = QueryContext.ViewFilter.Root.AddNext<Entities.Settings, Bocif.Settings, IdentifierResourceFilter>(Resource.Setting);
                        var settingTerminal = setting.AddNext(Resource.TerminalSetting);
                        settingTerminal.AddNext(Resource.TerminalTimeZone);

                        ret = QueryContext.ViewFilter.TryGetQuery<Entities.Settings, Bocif.Settings, IdentifierResourceFilter>(Resource.Setting)
                            .GetResources().FirstOrNull();
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Unlike the getters, this always creates its own query context instead of reusing a
        /// current one.
        /// </summary>
        public void UpdateSettings(OrganizationIdentifier oid, Bocif.Settings settings, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "ISettingsService.UpdateSettings"))
            {
                using (QueryContext.Entities.Database.BeginTransaction())
                {
                    // The settings resource is created if it does not exist yet, otherwise
                    // updated.
                    Resource.Setting.CreateOrUpdate(settings);

                    // The query context commits before the database transaction does; if
                    // CreateOrUpdate throws, neither commit runs.
                    QueryContext.Commit();
                    QueryContext.Entities.Database.Commit();
                }
            }
        }
    }
}
