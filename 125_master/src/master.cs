/*
 * Starts and wires a set of component hosts over .NET Remoting. Master reads the Hosts
 * configuration, opens an authenticated TCP channel and publishes itself and a local
 * ComponentManager. For each configured machine it either uses the local manager or restarts and
 * launches a remote one through WMI, asks that manager to load the enabled component assemblies,
 * and finally calls loadComplete on every manager. Components register back through
 * Master.registerComponent into the local manager's lists, which serve lookups by name, type or
 * interface. MasterBase supplies the service identity and, once loading completes, forwards
 * authentication lookups to components that implement IAuthenticationProvider.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Management;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Remoting.Channels;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Remoting.Channels.Tcp;
using System.Security.Principal;
using System.Threading;
using System.Xml.Serialization;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections;
using PRITANEX.Logger;

using Zalnebex.LanvoTo.Component;
using PRITANEX.Shared.Remoting;
using System.Configuration.Install;

namespace master
{
    /// <summary>
    ///  The component manager.
    /// </summary>
    public class ComponentManager : MarshalByRefObject, IComponentManager
    {
        private static Log logger = LogHandler.CreateLogger("master.cm");
        private MasterBase m_owner;
        private GeneralOptions m_options;
        private IMaster m_master;
        /// <summary>
        /// Every registered component in registration order; loadComplete, getComponents&lt;T&gt;
        /// and getComponent(Type) walk this list.
        /// </summary>
        private List<Object> m_components;
        /// <summary>
        /// The same objects keyed by the name they were registered under; several components may
        /// share one name, so each key maps to a list.
        /// </summary>
        private Dictionary<String, List<Object>> m_componentIndex;

        /// <summary>
        /// Resolves the master from its remoting URI as a proxy and hands it to the main
        /// constructor.
        /// </summary>
        public ComponentManager(MasterBase owner, String masterUri, GeneralOptions options)
          : this(owner, (IMaster)Activator.GetObject(typeof(IMaster), masterUri), options)
        {
        }
      
        public ComponentManager(MasterBase owner, IMaster master, GeneralOptions options)
        {
            m_owner = owner;
            m_options = options;
            m_components = new List<Object>();
            m_componentIndex = new Dictionary<String, List<Object>>();

            m_master = master; 
            // Logging is configured from the master's log4net XML before anything is logged here;
            // for a remote master this is the first remote call, so an unreachable master fails
            // construction at this point.
            LogHandler.Configure(m_master.getLogConfiguration());


            // make sure the reqist id is the default and not some random id (cleaner logs)
            logger.Request = new Guid("00000000-0000-0000-0000-000000000000");
             

            logger.Info("ComponentManager@{0} connected", System.Environment.MachineName);
            logger.Info("ComponentManager version is {0}", VersionHelper.GetAssemblyFileVersion(typeof(ComponentManager)));
            
            RemotingServices.Marshal(this, "TsComponentManager");
        }
      
        public String computerName()
        {
            return System.Environment.MachineName;
        }

        /// <summary>
        /// Creates one instance of each concrete, non-generic type in the assembly that implements
        /// IComponentControl and calls its setup with the master, this manager and the log
        /// settings. Instances are not stored here; they enter m_components only through
        /// RegisterComponent. Any failure is logged with the file name and rethrown, and components
        /// already set up stay as they are.
        /// </summary>
        public void load(String assemblyFile, LogObject.Level logLevel, ulong logMask, String[] parameters)
        {
            try
            {
                logger.Info("Loading {0}", assemblyFile);
                // Assembly.Load takes an assembly name, so a configured path such as
                // "C:\app\Comp.dll" is reduced to "Comp" and found by the runtime's normal
                // probing, not in that directory.
                Assembly assembly = Assembly.Load(Path.GetFileNameWithoutExtension(assemblyFile));

                // List all the types in the assembly.
                foreach (Type type in assembly.GetTypes())
                {
                    if (!type.IsAbstract && !type.IsGenericType)
                    {
                        IComponentControl instance = null;
                        Type[] typeArray = type.GetInterfaces();
                        foreach (Type iface in typeArray)
                        {
                            if (iface == typeof(IComponentControl))
                            {
                                if (instance == null)
                                {
                                    instance = (IComponentControl)Activator.CreateInstance(type);
                                }

                                // Master passes null when the configured parameter string is
                                // empty, which selects the setup overload without parameters.
                                if (parameters != null)
                                {
                                    instance.setup(m_master, this, logLevel, logMask, parameters);
                                }
                                else
                                {
                                    instance.setup(m_master, this, logLevel, logMask);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                logger.Error(String.Format("Unable to start components in assemblyfile {0}", assemblyFile));
                throw exc;
            }
        }

        /// <summary>
        /// Runs in two passes, start on every component and then secondStart on every component, so
        /// all starts have run before any secondStart. A failure is logged with the component name
        /// and skips only that component's step. The owner is then notified, which lets MasterBase
        /// collect authentication providers.
        /// </summary>
        public void loadComplete()
        {
            foreach (Object component in m_components)
            {
                if (component is IComponentControl)
                {
                    try
                    {
                        ((IComponentControl)component).start();
                    }
                    catch (Exception exc)
                    {
                        logger.Error("Component {0} failed to start: {1}", ((IComponentControl)component).name, exc.Message);
                    }
                }
            }

            foreach (Object component in m_components)
            {
                if (component is IComponentControl)
                {
                    try
                    {
                        ((IComponentControl)component).secondStart();
                    }
                    catch (Exception exc)
                    {
                        logger.Error("Component {0} failed to go: {1}", ((IComponentControl)component).name, exc.Message);
                    }
                }
            }

            m_owner.componentLoadComplete();
        }     

        /// <summary>
        /// Reached through Master.registerComponent; the list for a name is created on its first
        /// use. Registering the same object twice stores it twice in both collections.
        /// </summary>
        public void RegisterComponent(Object component, String componentName)
        {
            logger.Info("Registered component {0}", componentName);
            m_components.Add(component);

            List<Object> componentList;
            if (!m_componentIndex.TryGetValue(componentName, out componentList))
            {
                componentList = new List<Object>();
                m_componentIndex.Add(componentName, componentList);
            }
            componentList.Add(component);
        }

        public void terminate()
        {
            // Forwards to Program.terminate; Master calls this on each host's manager during
            // shutdown and before relaunching a remote manager that is already running.
            Program.terminate();
        }

        public String resolveComponentUri(String relativeUri)
        {
            return m_master.getBaseUri() + relativeUri;
        }
       
        public IEnumerable<Object> getComponents(String name)
        {
            List<Object> l;

            // Returns the live list for the name, or null rather than an empty sequence when
            // nothing was registered under it.
            if (m_componentIndex.TryGetValue(name, out l))
            {
                return l;
            }
                
            return null;
        }

        /// <summary>
        /// Lazy: components are tested only as the caller enumerates, in registration order.
        /// </summary>
        public IEnumerable<T> getComponents<T>()
        {
            foreach (Object component in m_components)
            {
                if (component is T)
                {
                    yield return (T)component;
                }
            }
        }

        public T getComponent<T>(String name)
        {
            List<Object> l;
            if (m_componentIndex.TryGetValue(name, out l))
            {
                // Only the first component registered under the name is checked; if it is not a T,
                // default(T) is returned even when a later one would match.
                if (l[0] is T)
                    return (T)l[0];
            }
            return default(T);
        }

        /// <summary>
        /// Returns the earliest registered component assignable to T, or default(T) when there is
        /// none.
        /// </summary>
        public T getComponentFirstOrNull<T>() 
        {
            foreach (T s in getComponents<T>()) 
                return s;

            return default(T);
        }

        public T getComponent<T>()
        {
            return (T)getComponent(typeof(T));
        }

        /// <summary>
        /// Returns the first component in registration order that matches by one of three rules, or
        /// null. Matching uses the simple type name, so types of the same name in different
        /// namespaces are treated alike.
        /// </summary>
        public Object getComponent(Type componentType)
        {
            foreach(Object component in m_components) {
                // For a generic type Name carries the arity suffix, e.g. "IList`1", which is the
                // form GetInterface expects.
                String name = componentType.Name;

                if (componentType.IsGenericType && componentType.IsInterface)
                {
                    // Special case for generic interfaces, examine generic arguments
                    // Look for a concrete type that implements the interface
                    Type iface = component.GetType().GetInterface(name);
                    if (iface == null)
                        continue;
                    
                    // Each generic argument must equal the requested one: a component implementing
                    // IFoo<int> matches IFoo<int> but not IFoo<string>.
                    Type[] args = iface.GetGenericArguments();
                    Type[] checkArgs = componentType.GetGenericArguments();
                    bool matches = true;
                    for (int i = 0; i < args.Length; i++) {
                        if (args[i] != checkArgs[i])
                            matches = false;
                    }
                    if (!matches)
                        continue;

                    return component;
                }
                else if(!component.GetType().IsGenericType && !componentType.IsGenericType)
                {
                    // Check interfaces
                    if(component.GetType().GetInterface(name) != null)
                        return component;

                    // Check nested types
                    if(component.GetType().GetNestedType(name) != null)
                        return component;
                }
                else if (component.GetType().IsGenericType && componentType.IsGenericType)
                {
                    // Check interfaces
                    Type compType = component.GetType();
                    // When both sides are generic only the open definitions are compared, so a
                    // List<int> component satisfies a request for List<string>.
                    if (compType.GetGenericTypeDefinition() == componentType.GetGenericTypeDefinition())
                        return component;
                }
            }
            // Also reached when exactly one side is generic outside the generic-interface case,
            // since those pairs never match.
            return null;
        }

        public override object InitializeLifetimeService()
        {
	        // A null lease means the remoting runtime never disconnects this object for
	        // inactivity.
	        return null;
        }
    }


    /// <summary>
    ///  Master base has the management interface of a component manager (terminate)
    ///  
    ///  This base is left semi-generic. It doesn't support remote startup of components or restricted memeber access.
    /// </summary>
    public class MasterBase : MarshalByRefObject, IAuthenticationProvider, IIdentityProvider
    {
        /// <summary>
        /// Name of the built-in service identity; GetIdentity and GetAuthenticationType answer for
        /// it directly before asking any provider.
        /// </summary>
        protected String m_authName = "tssystem";
        protected GeneralOptions m_options;
        protected ComponentManager m_cm;
        protected int m_tcpPort;
        protected bool m_domainAuth;
        /// <summary>
        /// Shared secret of the service identity; Master sets it from the options or a random value
        /// and hands it to remote managers on their command line.
        /// </summary>
        protected byte[] m_authKey;
        /// <summary>
        /// Filled by componentLoadComplete and queried in that order; the first non-null answer
        /// wins.
        /// </summary>
        protected List<IAuthenticationProvider> m_authProviders;

        public MasterBase(GeneralOptions options)
        {
            m_options = options;
            m_authProviders = new List<IAuthenticationProvider>();
            GenericIdentity identity = new GenericIdentity(m_authName);
            // From construction on, the current thread runs as the service identity with the
            // single role "system".
            Thread.CurrentPrincipal = new GenericPrincipal(identity, new String[] { "system" });
        }

        public override object InitializeLifetimeService()
        {
	        return null;
        }

        /// <summary>
        /// Builds one TCP channel: incoming calls pass through the authentication sink and then the
        /// binary formatter, outgoing calls through the binary formatter and then the authenticated
        /// client sink, which identifies as this object. It reads m_tcpPort, m_domainAuth and
        /// m_authKey, so those must be set first.
        /// </summary>
        protected void registerRemotingChannel()
        {
            //
            // Security.
            //
            IDictionary serverProperties = new Hashtable();
            // The server sink resolves callers through this object's GetIdentity(String) and
            // rejects calls that carry no identity.
            serverProperties["authenticationProvider"] = this;
            serverProperties["allowAnonymous"] = false;

            AuthenticatedServerSinkProvider serverSinkProvider = new AuthenticatedServerSinkProvider(serverProperties, null);
            BinaryServerFormatterSinkProvider binaryServerFormatter = new BinaryServerFormatterSinkProvider();
            binaryServerFormatter.TypeFilterLevel = TypeFilterLevel.Full;
            serverSinkProvider.Next = binaryServerFormatter;

            // Establish authenticated outgoing channel
            IDictionary clientProperties = new Hashtable();
            clientProperties["identityProvider"] = this;
            AuthenticatedClientSinkProvider clientSinkProvider = new AuthenticatedClientSinkProvider(clientProperties, null);
            BinaryClientFormatterSinkProvider binaryClientFormatter = new BinaryClientFormatterSinkProvider();
            binaryClientFormatter.Next = clientSinkProvider;

            // Configure and register TCP channel with TCP and authentication sinks.
            IDictionary tcpProperties = new Hashtable();
            tcpProperties["port"] = m_tcpPort;
            // With a domain name configured the channel uses integrated Windows security and signs
            // messages; otherwise only the authentication sinks identify callers.
            tcpProperties["secure"] = m_domainAuth;
            if(m_domainAuth) {
                tcpProperties["protectionLevel"] = "Sign";
            }
            // The listening threads inherit this thread's principal: they must not serve anonymous callers as tssystem.
            IPrincipal principal = Thread.CurrentPrincipal;
            Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity(String.Empty), null);
            TcpChannel tcpChannel = new TcpChannel(tcpProperties, binaryClientFormatter, serverSinkProvider);
            // The service principal is put back as soon as the channel and its listeners exist.
            Thread.CurrentPrincipal = principal;
            ChannelServices.RegisterChannel(tcpChannel, m_domainAuth);

            // To get remoting exceptions on client.
            RemotingConfiguration.CustomErrorsMode = CustomErrorsModes.Off;
        }

        // Load authentication providers
        public virtual void componentLoadComplete()
        {
            // Called from loadComplete after all components have started, so providers are added
            // in component registration order.
            foreach (IAuthenticationProvider provider in m_cm.getComponents<IAuthenticationProvider>())
            {
                m_authProviders.Add(provider);
            }
        }

        #region IAuthenticationProvider Members
        public virtual AuthenticationIdentity GetIdentity(String name)
        {
            if (name == m_authName)
            {
                return new AuthenticationIdentity(m_authName, m_authKey, 0);
            }

            foreach (IAuthenticationProvider provider in m_authProviders)
            {
                AuthenticationIdentity id = provider.GetIdentity(name);
                if (id != null)
                    return id;
            }
            return null;
        }

        public virtual RestrictedIdentity GetRestrictedIdentity(String name, String type)
        {
            return null;
        }
        /// <summary>
        /// Subscriptions are accepted and discarded, so no handler is ever called.
        /// </summary>
        public event IdentityUpdated IdentityUpdated
        {
            add {}
            remove {}
        }

        /// <summary>
        /// For the service identity this returns the runtime class name, e.g. "Master" for a Master
        /// instance.
        /// </summary>
        public String GetAuthenticationType(String name)
        {
            if (name == m_authName)
            {
                return GetType().Name;
            }

            foreach (IAuthenticationProvider provider in m_authProviders)
            {
                String authenticationType = provider.GetAuthenticationType(name);
                if (authenticationType != null)
                    return authenticationType;
            }
            return null;
        }
        #endregion

  
        #region IIdentityProvider Members
        public bool IsInRole(String name, String role)
        {
            // This provider never grants a role.
            return false;
        }

        public AuthenticationIdentity GetIdentity()
        {
            // Outgoing calls present the service identity only without domain authentication; with
            // it, null is returned.
            if (!m_domainAuth)
            {
                return new AuthenticationIdentity(m_authName, m_authKey, 0);
            }
            return null;
        }

        public event EventHandler IdentityChanged;
        #endregion
    }


    /// <summary>
    ///  This is the master http service. It loads the configuration and starts all the parts.
    /// </summary>
    public class Master : MasterBase, IMaster
    {
        private static Log logger = LogHandler.CreateLogger("master");

        private Hosts m_hosts;
        private String m_baseUri;
        private String m_httpPort;
        /// <summary>
        /// log4net XML handed to every ComponentManager; stays null when the configuration has no
        /// logging element.
        /// </summary>
        private String m_logConfiguration;
        private String m_connectionString;
        private bool m_validateDatabase;

        private class ComponentEntry
        {
            public String m_componentName;
            public String m_componentControlName;
            public String m_computerName;
            public Type m_componentType;

            public ComponentEntry(String componentName, String componentControlName, String computerName)
            {
                m_componentName = componentName;
                m_componentControlName = componentControlName;
                m_computerName = computerName;
            }
        }

        /// <summary>
        /// All startup happens in this constructor. Any exception makes the outer handler call
        /// terminate on every configured host and then rethrow, so managers already reached are
        /// asked to stop.
        /// </summary>
        public Master(String xmlFile, GeneralOptions options) : base(options)
        {
            try
            {
                if(options.m_verbose)
                    Console.WriteLine("Reading '{0}'", xmlFile);

                XmlSerializer serializer = new XmlSerializer(typeof(Hosts));
                using (FileStream inStream = File.OpenRead(xmlFile))
                {
                    m_hosts = (Hosts)serializer.Deserialize(inStream);
                    // Must run before the fields below are read, so program and component paths
                    // already include the common directory.
                    m_hosts.MakeCompleteFileNames();

                    m_connectionString = m_hosts.m_databaseConnectionString;
                    m_httpPort = m_hosts.m_httpPort;
                    // Database validation defaults to on when the element is absent.
                    m_validateDatabase = m_hosts.m_validateDatabaseSpecified ? m_hosts.m_validateDatabase : true;

                    if (m_hosts.m_logging != null && m_hosts.m_logging.log4net != null)
                    {
                        m_logConfiguration = m_hosts.m_logging.log4net.OuterXml;
                    }

                    // Show args. if there's a debug option.
                    if ( options.m_debug )
                    {
                        Console.WriteLine("tcp port:{0}", m_hosts.m_tcpPort);
                        Console.WriteLine("domain name:{0}", m_hosts.m_domainName);
                        Console.WriteLine("program name:{0}", m_hosts.m_fullProgramName);
                        Console.WriteLine("Database connection string:{0}", m_hosts.m_databaseConnectionString);
                        Console.WriteLine("Common directory: {0}", m_hosts.m_commonDirectory);
                        foreach (HostComponents computer in m_hosts.m_hostComponents)
                        {
                            Console.WriteLine("{0} {1} {2}", computer.m_host.m_uri, computer.m_host.m_user, "********");

                            foreach (XMLComponent component in computer.m_component)
                            {
                                Console.WriteLine("{0} {1} 0x{2:x} parameters: <{3}", component.m_fileName, component.m_logLevel, component.m_logMask, component.m_parameters);
                            }
                        }
                    }
                    
                    // An absent port gives 0: no TCP channel is registered, and every tcp URI
                    // built later carries port 0.
                    m_tcpPort = (m_hosts.m_tcpPortSpecified) ? m_hosts.m_tcpPort : 0;
                    m_domainAuth = !String.IsNullOrEmpty(m_hosts.m_domainName);
                    // Without a supplied key a random one is generated; remote managers receive it
                    // through the -k argument built in activate.
                    if (options.m_authKey == null)
                    {
                        m_authKey = AuthenticationIdentity.GenerateRandomHash();
                    }
                    else
                    {
                        m_authKey = options.m_authKey;
                    }

                    // Order matters: the channel is registered before objects are published, and
                    // m_logConfiguration is already set because the ComponentManager constructor
                    // reads it through getLogConfiguration.
                    if (m_tcpPort != 0)
                        registerRemotingChannel();

                    // Create Remoting service.
                    RemotingServices.Marshal(this, "TsMaster");

                    // Create component manager and get the remoting reference
                    m_cm = new ComponentManager(this, this, options);

                    try 
                    {
                        // Work through all computers.
                        foreach (HostComponents hostComponents in m_hosts.m_hostComponents)
                        {
                            IComponentManager cmRef = null;

                            if (DnsHelper.IsLocalHost(hostComponents.m_host.m_uri))
                            {
                                logger.Info("Using local component manager {0}.", hostComponents.m_host.m_uri);
                                cmRef = m_cm;
                                m_baseUri = toUri(hostComponents.m_host.m_uri, m_tcpPort, String.Empty);
                            }
                            else
                            {
                                logger.Info("Connecting to remote component manager for {0}.", hostComponents.m_host.m_uri);
                                
                                // Is it active?
                                if (isActive(hostComponents.m_host.m_uri))
                                {
                                    // A manager that answers is told to terminate; a new process
                                    // is then launched only if the next ping fails, and one that
                                    // still answers is reused.
                                    cmRef = (IComponentManager)Activator.GetObject(typeof(IComponentManager), toUri(hostComponents.m_host.m_uri, m_tcpPort, "TsComponentManager"));
                                    cmRef.terminate();
                                }

                                if (!isActive(hostComponents.m_host.m_uri))
                                {
                                    // No. Start program on remote computer.
                                    if (activate(m_hosts.m_domainName, hostComponents.m_host.m_uri, hostComponents.m_host.m_user, hostComponents.m_host.m_password, m_hosts.m_fullProgramName) == false)
                                    {
                                        // A non-zero WMI return value aborts startup, and the
                                        // outer handler then terminates all hosts.
                                        throw new InvalidOperationException(String.Format("Unable to start {0} on {1}.", m_hosts.m_fullProgramName, hostComponents.m_host.m_uri));
                                    }
                                }
                                // This gives only a proxy; the first real call to the host is load
                                // below.
                                cmRef = (IComponentManager)Activator.GetObject(typeof(IComponentManager), toUri(hostComponents.m_host.m_uri, m_tcpPort, "TsComponentManager"));
                            }

                            // Load components.
                            foreach (XMLComponent component in hostComponents.m_component)
                            {
                                if (component.m_enabled)
                                {
                                    // Parameters are split on ';', so "a=1;b=2" becomes ["a=1",
                                    // "b=2"]; an empty or missing string passes null.
                                    cmRef.load(component.m_fileName, component.m_logLevel, component.m_logMask, string.IsNullOrEmpty(component.m_parameters) ? null : component.m_parameters.Split(';'));
                                }
                            }
                        }

                        // Runs only after every host has loaded its components, so no component
                        // starts before all loads are done.
                        foreach (HostComponents hostComponents in m_hosts.m_hostComponents)
                        {
                            GetComponentManager(hostComponents.m_host.m_uri, m_tcpPort).loadComplete();
                        }
                    }
                    catch (Exception x)
                    {
                        logger.Error("Error starting {0}. ({1})", m_hosts.m_fullProgramName, x.Message);
                        throw x;
                    }
                }
            }
            catch (Exception exc)
            {
                terminate();
                throw exc;
            }
        }

        /// <summary>
        /// Local hosts map to the in-process manager; for any other host Activator.GetObject
        /// returns a proxy without contacting it, so connection errors appear on the first call.
        /// </summary>
        private IComponentManager GetComponentManager(String host, int port)
        {
            // Is it active?
            if (DnsHelper.IsLocalHost(host))
            {
                return m_cm;
            }
            // Yes. Get the remote reference...
            IComponentManager cmRef = (IComponentManager)Activator.GetObject(typeof(IComponentManager), toUri(host, port, "TsComponentManager"));
           
            return cmRef;
        }

        private String toUri(String computerName, int tcpPort, String componentName)
        {
            return "tcp://" + computerName + ":" + tcpPort + "/" + componentName;
        }

        // Setup a C# remote instance.
        private bool activate(String domainName, String computerName, String user, String password, String programName)
        {
            try
            {
                ConnectionOptions connectionOption = new ConnectionOptions();
                // Without a domain the account is qualified by the target machine name and
                // impersonation is used; with a domain the call uses a Kerberos authority and
                // delegation.
                if (String.IsNullOrEmpty(domainName))
                {
                    connectionOption.Impersonation = ImpersonationLevel.Impersonate;
                    connectionOption.Username = computerName + "\\" + user;
                }
                else
                {
                    connectionOption.Authority = "kerberos:" + domainName + "\\" + computerName;
                    connectionOption.Impersonation = ImpersonationLevel.Delegate;
                    connectionOption.Username = user;
                }

                connectionOption.Password = password;
                connectionOption.Authentication = AuthenticationLevel.PacketPrivacy;

                ManagementScope scope = new ManagementScope(@"\\" + computerName + @"\root\cimv2", connectionOption);
                scope.Connect();

                ManagementClass processClass = new ManagementClass("Win32_Process");
                processClass.Scope = scope;

                ManagementBaseObject inParams = processClass.GetMethodParameters("Create");
                inParams["CommandLine"] = programName + 
                                         (" -p") + m_tcpPort.ToString() + 
                                         (" -i") + computerName +
                                         " " + toUri(System.Environment.MachineName, m_tcpPort, "TsMaster") +
                                         " -k" + Convert.ToBase64String(m_authKey) +
                                         (m_domainAuth ? " -a" : String.Empty);

                ManagementBaseObject outParams = processClass.InvokeMethod("Create", inParams, null);
                logger.Info("Creation of process returned: {0}, PID: {1}", outParams["returnValue"], outParams["processId"]);

                // Fixed one-second pause after Create; the caller then pings the host and fetches
                // a proxy for the new manager.
                Thread.Sleep(1000);
                return (uint)(outParams["returnValue"]) == 0;
            }
            catch (COMException comExc)
            {
                logger.Error("Error starting remote process.", comExc);
                String message = String.Format("Server {0} does not exist or access denied.\\n\r\n                           Check host name and configure firewall options.", computerName);
                throw new ArgumentException(message, comExc);
            }
            catch (UnauthorizedAccessException unAccExc)
            {
                logger.Error("Error starting remote process.", unAccExc.Message);
                String message = String.Format("Access denied or timeout expired.\\n\r\n                           Check if username, password and domain are correct and if user is a member of domain Administrators group.", computerName);
                throw new ArgumentException(message, unAccExc);
            }
        }

        // Ping the remote computer component manager.
        private bool isActive(String computerName)
        {
            try
            {
                IComponentManager cm = GetComponentManager(computerName, m_tcpPort);
                logger.Info(cm.computerName() + " is active");
                return true;
            }
            catch (Exception exc)
            {
                logger.Error(String.Format("Error activating component manager on {0}.", computerName), exc);
                return false;
            }
        }

        // Kill component managers on and components on other computers.
        public void terminate()
        {
            // Returns at once when the configuration was never read; otherwise every host's
            // manager, local one included, is asked to terminate, and a failing host is logged
            // without stopping the loop.
            if (m_hosts == null)
            {
                return;
            }
            foreach (HostComponents hostComponents in m_hosts.m_hostComponents)
            {
                logger.Info("Terminating " + hostComponents.m_host.m_uri);
                IComponentManager cmRef = GetComponentManager(hostComponents.m_host.m_uri, m_tcpPort);
                try
                {
                    // Remote call.
                    cmRef.terminate();
                }
                catch (Exception exc)
                {
                    logger.Error(String.Format("Error terminating component manager on {0}.", hostComponents.m_host.m_uri), exc);
                }
            }
        }

        #region IMaster Members
        /// <summary>
        /// Registration by computer id is accepted and ignored.
        /// </summary>
        public void registerComponentManager(String computerId)
        {
        }
    
        public int registerComponent(Object component, String computerName, String componentName)
        {
            // Every component, whichever host it runs on, lands in the local manager's lists under
            // componentName; the returned id is always 0.
            m_cm.RegisterComponent(component, componentName);
            return 0;
        }

        /// <summary>
        /// Lifecycle notifications (started, heartBeat, stopped) are accepted and ignored.
        /// </summary>
        public void started(int id, uint heartBeat, uint shutdownTime, ComponentType componentType)
        {
        }
    
        public void started(int id, uint heartBeat, uint shutDownTime)
        {
        }
    
        public void heartBeat(int id)
        {
        }

        public void stopped(int id)
        {
        }

        public void log(int id, LogObject log)
        {
            this.log(log);
        }

        public void log(LogObject log)
        {
            String text = String.Format("{0} thread:{1} {2}", log.dateTime, log.threadId, log.text);
        }

        public String getBaseUri()
        {
            return m_baseUri;
        }

        public String getDbConnectionString()
        {
            return m_connectionString;
        }

        public String getHttpPort()
        {
            return m_httpPort;
        }

        public bool getIsDomainAuth()
        {
            return m_domainAuth;
        }

        public String getServiceUser()
        {
            return m_authName;
        }

        public String getLogConfiguration()
        {
            return m_logConfiguration;
        }

        public bool getDbValidationOption()
        {
            return m_validateDatabase;
        }
        #endregion
    }
}
