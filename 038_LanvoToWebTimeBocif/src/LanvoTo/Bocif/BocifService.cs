/*
 * Base class for services run by the component framework. It hands out a LanvoToDataContext: the
 * single static context created by StartAsWebService once web-service mode is on, or otherwise the
 * per-component context built in setup. The first setup in a process also checks the database
 * through Verify and records the running assembly file version in SystemParameters. Then each
 * setup stores the service user and calls the base setup. start and secondStart run the OnStart
 * and OnSecondStart hooks before the base versions.
 */
using System;

using PRITANEX.Logger;
using PRITANEX.Shared.Orm;
using Zalnebex.LanvoTo.ComponentBase;
using Zalnebex.LanvoTo.Component;
using LanvoTo.Entities;

namespace LanvoTo.Bocif
{
    /// <summary>
    /// Abstract component baseclass
    /// </summary>
	public abstract class BocifService : Zalnebex.LanvoTo.ComponentBase.ComponentBase, Zalnebex.LanvoTo.Component.IComponentControl
	{
		private static Log log = LogHandler.CreateLogger("bocif.service");

        /// <summary>
        /// Gets the single static (singleton) datacontext if the service is part of a self hosted webservice, 
        /// for all other cases use the property DataContext 
        /// </summary>
        public static void StartAsWebService(string providerName, string connectionString)
        {
            // The flag is process-wide, so from here on DataContext returns the static context for
            // every service instance, including ones already set up.
            isWebService = true;

            // The provider type is found by name and created with its parameterless constructor;
            // if the name does not resolve, Type.GetType returns null and the call throws.
            webServiceDataContext = new LanvoToDataContext((Database)Activator.CreateInstance(System.Type.GetType(providerName)), connectionString);
        }
        /// <summary>
        /// Static, so verification is tried only once per process, whatever its outcome.
        /// </summary>
        private static bool isDatabaseVersionVerified = false;
       
        /// <summary>
        ///  Am I a hosted behind a webserver?
        /// </summary>
        private static bool isWebService = false;

        /// <summary>
        /// Single instance if we are hosted by a webservice.
        /// </summary>
        private static LanvoToDataContext webServiceDataContext;

        /// <summary>
        /// Key of the SystemParameters row that holds the assembly file version of the last run.
        /// </summary>
        private readonly string KeyWebTimeServerVersionLastRun = "WebTimeServer.Version.LastRun";

        /// <summary>
        /// Name is the name of service instance .
        /// </summary>
        protected BocifService(string name) : base(name, 0, 1000, 1000) { }

        protected bool IsWebService { get { return isWebService; } }


        private LanvoToDataContext componentDataContext;

        /// <summary>
        /// In web-service mode the component context built in setup is still created but is never
        /// returned here.
        /// </summary>
        public LanvoToDataContext DataContext
        {
            get
            {
                if (isWebService)
                {
                    return webServiceDataContext;
                }
                else
                {
                    return componentDataContext;
                }
            }
        }

        private string GetConnectionString()
        {
            if (m_master != null)
            {
                return m_master.getDbConnectionString();
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Gets name name of the service user.
        /// </summary>
        public string ServiceUserName
        {
            get { return serviceUser; }
        }
        ///<inheritdoc />
        public override void setup(IMaster master, Zalnebex.LanvoTo.Component.IComponentManager cm, Zalnebex.LanvoTo.Component.LogObject.Level logLevel, UInt64 logMask)
        {
            // Always uses MsSqlDatabase with the master's connection string, unlike
            // StartAsWebService, which takes the provider by name.
            componentDataContext = new LanvoToDataContext(new MsSqlDatabase(), master.getDbConnectionString());

            if (!isDatabaseVersionVerified)
            {
                try
                {
                    componentDataContext.Database.Verify(false);
                    // Runs only when Verify did not throw; it writes through DataContext, which is
                    // the static context in web-service mode.
                    UpdateLastRunVersion();
                }
                catch (Exception e)
                {
                    // When the master's validation option is off, a failure is only logged and
                    // setup goes on; when it is on, the exception escapes before the service user
                    // is stored and before base.setup runs.
                    if (!master.getDbValidationOption())
                    {
                        log.Warn("Database validation error.", e);

                    }
                    else
                    {
                        throw;  
                    }
                }
                finally
                {
                    // Set even when verification failed or rethrew, so later components in the
                    // process skip the check.
                    isDatabaseVersionVerified = true;
                }
            }

            serviceUser = master.getServiceUser();
            base.setup(master, cm, logLevel, logMask);
        }

        public override void start()
        {
            // Subclass start work runs before the base component starts.
            OnStart();
            base.start();
        }

        protected virtual void OnStart()
        {
        }

        public override void secondStart()
        {
            OnSecondStart();
            base.secondStart();
        }

        protected virtual void OnSecondStart()
        {
        }

        private string serviceUser;

        public T GetComponent<T>(string uri)
        {
            return getLocalComponent<T>(uri);
        }

        /// <summary>
        /// Inserts the version row when it is missing; otherwise it writes only when the stored
        /// value differs, so an unchanged version causes no update.
        /// </summary>
        private void UpdateLastRunVersion()
        {
            string fileVersion = VersionHelper.GetAssemblyFileVersion(typeof (BocifService));
            SystemParameters systemParameter =
                this.DataContext.SystemParameters.LoadSingleOrNull(o => o.Key == this.KeyWebTimeServerVersionLastRun);
            if (ReferenceEquals(systemParameter, null))
            {
                SystemParameters newSystemParameters = this.DataContext.SystemParameters.New();
                newSystemParameters.Key = this.KeyWebTimeServerVersionLastRun;
                newSystemParameters.Value = fileVersion;
                newSystemParameters.Save();
            }
            else
            {
                if (!systemParameter.Value.Equals(fileVersion))
                {
                    systemParameter.Value = fileVersion;
                    systemParameter.Update();
                }
            }
        }
    }
}
