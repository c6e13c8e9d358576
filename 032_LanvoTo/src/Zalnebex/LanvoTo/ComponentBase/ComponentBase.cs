/*
 * Base class for components published through .NET remoting and tracked by a master. A loader
 * constructs a component with its name, type, heartbeat and shutdown time, then calls setup to
 * store the master and component manager, marshal the object under its name and register it for an
 * id. start and stop report that id to the master, and helpers look up other components through
 * the manager. ComponentBaseSimpleClient builds localized text caches in start and hands them to
 * its client interfaces.
 */
using System;
using System.Collections.Generic;
using Zalnebex.LanvoTo.Component;
using PRITANEX.Logger;
using System.Runtime.Remoting;
using PRITANEX.License;

namespace Zalnebex.LanvoTo.ComponentBase {
    /// <summary>
    /// Base component class used by most components in the master system
    /// </summary>
    public class ComponentBase : MarshalByRefObject {
        
        /// <summary>
        /// Component type
        /// </summary>
        public enum Type { Normal, Border, Server, POJO, STATIC_COMPONENT, M3, Other, None, Essential, ComponentDoWorkFile, Control, Service, Simple, SimpleClient };

        /// <summary>
        /// The name of the component
        /// </summary>
        protected String m_name;
        
        /// <summary>
        /// Type of the component
        /// </summary>
        protected Type m_type;

        /// <summary>
        /// Heartbeat frequency
        /// </summary>
        protected uint m_heartBeat;

        /// <summary>
        /// Time to shutdown
        /// </summary>
        protected uint m_shutDownTime;

        /// <summary>
        /// Level of logging
        /// </summary>
        protected LogObject.Level m_logLevel;

        /// <summary>
        /// Which parts of the system to log
        /// </summary>
        protected UInt64 m_logMask;
        /// <summary>
        /// Null when the four-argument setup is used.
        /// </summary>
        protected String[] m_parameters;
        /// <summary>
        /// The interface for the master system
        /// </summary>
        protected IMaster m_master;

        /// <summary>
        /// The interface for the local component manager
        /// </summary>
        protected IComponentManager m_cm;

        /// <summary>
        /// Id returned by the master at registration, passed back in started and stopped.
        /// </summary>
        protected int m_id;
        protected bool m_running = false;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Our name (and uri)</param>
        public ComponentBase(String name) : this(name, Type.Normal, 1000, 1000) { }

        public ComponentBase(String name, Type type, uint heartBeat, uint shutDownTime) {
            m_name = name;
            m_type = type;
            m_heartBeat = heartBeat;
            m_shutDownTime = shutDownTime;
        }

        /// <summary>
        /// Called by the ComponentLoader when setting up the component, 
        /// should be called by inherited classes as soon as possible
        /// after this is done
        /// </summary>
        public virtual void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, UInt64 logMask) {
            // Forwards with null parameters to the five-argument overload.
            setup(master, cm, logLevel, logMask, null);
        }

        /// <summary>
        /// Fields are stored first because registration reads m_master and m_name; the object is
        /// marshaled under m_name before the master is told of it, and the returned id is what
        /// start and stop report.
        /// </summary>
        public virtual void setup(Zalnebex.LanvoTo.Component.IMaster master, Zalnebex.LanvoTo.Component.IComponentManager cm, Zalnebex.LanvoTo.Component.LogObject.Level logLevel, ulong logMask, string[] parameters)
        {

            m_master = master;
            m_cm = cm;
            m_logLevel = logLevel;
            m_logMask = logMask;
            m_parameters = parameters;
            // register it with the .NET remoting system
            RemotingServices.Marshal(this, m_name);


            // and register it with the master
            m_id = m_master.registerComponent(this, System.Environment.MachineName, m_name);

            log.Info("{0} created", m_name);
        }

        /// <summary>
        /// Called by the timer when told that the system is ready
        /// </summary>
        public virtual void start() {
            
            // The license caller is created before the component is marked running and the master
            // is given its heartbeat and shutdown time.
            LicenseRuntimeCaller.Create(m_cm.getComponent<ILicenseRuntime>(LicenseRuntimeCaller.ServiceUri));
            m_running = true;
            m_master.started(m_id, m_heartBeat, m_shutDownTime);
        }

        public virtual void secondStart()
        {
          
        }
        /// <summary>
        /// Tell the master that the we are stopping
        /// </summary>
        public virtual void stop(bool forced) {
            // The running flag is cleared before the master is notified.
            m_running = false;
            m_master.stopped(m_id);
        }

        protected void AddMenu(string text, string uri, string[] rights)
        {
            // The menu component is looked up by fixed name on every call.
            var menuServer = m_cm.getComponent<PRITANEX.Shared.Items.IMenuAdmin>("LanvoTo.zalnebex.se/Menu");
            menuServer.Add(new PRITANEX.Shared.Items.MenuEntry(text, uri, rights));
        }
        
        /// <summary>
        /// Gets another component through the ComponentManager
        /// </summary>
        protected T getComponent<T>(string name)
        {
            return m_cm.getComponent<T>(name);
        }

        protected List<T> getAllComponents<T>()
        {
            // The manager's sequence is copied, so changing the returned list does not change it.
            return new List<T>(m_cm.getComponents<T>());
        }
        
        protected List<T> getAllComponents<T>(string name)
        {
            var components = new List<T>();
            foreach (var localComponent in m_cm.getComponents(name))
            {
                // Components of that name that are not T are skipped, so the result can be empty.
                if (localComponent is T)
                {
                    components.Add((T)localComponent);
                }
            }
            return components;
        }

        protected T getLocalComponent<T>(string name)
        {
            var components = m_cm.getComponents(name);
            if (components != null)
            {
                // The first item is returned: the foreach casts it to IComponentControl and then
                // to T, so a first item of another type throws InvalidCastException rather than
                // being skipped.
                foreach (IComponentControl component in components)
                    return (T)(object)component;
            }
            
            // Reached when getComponents returns null or nothing; the error is logged before
            // throwing.
            string msg = string.Format("Local component {0} not found.",name);
            log.Error(msg);
            throw new ArgumentException(msg);
        }

        protected object getLocalComponent(System.Type interfaceType)
        {
            return m_cm.getComponent(interfaceType);
        }
        
        public String name
        {
            get { return m_name; }
        }


        /// <summary>
        /// Returning null gives the remoted object an unlimited lease, so remoting does not
        /// disconnect it after the default lifetime.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// One static logger serves every component instance.
        /// </summary>
        static Log log = LogHandler.CreateLogger("master.component");
    }

    /// <summary>
    /// Pairs a language with the ResourceManager whose BaseName RegistrateLanguages uses as the
    /// text domain.
    /// </summary>
    public class LanguageResource
    {
        public LanguageResource() { }
        public String Language { set; get; }
        public System.Resources.ResourceManager ResourceManger { set; get; }
    }

    public class ComponentBaseSimpleClient : ComponentBase
    {
        /// <summary>
        /// Keyed by text domain and shared by reference with each client editor.
        /// </summary>
        Dictionary<string, PRITANEX.Localization.LocalizedTextCache> textCaches;
        List<global::LanvoTo.Items.Rubberband.SimpleClientInterface> clientInterfaces = new List<global::LanvoTo.Items.Rubberband.SimpleClientInterface>();
        
        public ComponentBaseSimpleClient(string name, Type type, uint heartBeat, uint shutDownTime)
            : base(name, type, heartBeat, shutDownTime)
        {
            textCaches = new Dictionary<string, PRITANEX.Localization.LocalizedTextCache>();
        }

        public override void start()
        {            
            // Caches are built before base.start tells the master the component has started.
            RegistrateLanguages();
            base.start();
        }

        protected void AddLocalizedClientInterface(global::LanvoTo.Items.Rubberband.SimpleClientInterface clientInterface)
        {
            clientInterfaces.Add(clientInterface);
        }

        protected void SetClientInterfaceTextCache()
        {
            foreach (var client in clientInterfaces)
            {
                // Every editor gets the same dictionary, not a copy, so later additions are
                // visible to all.
                client.ClientEditor.TextCaches = textCaches;
            }
        }

        protected PRITANEX.Localization.LocalizedTextCache GetLocalizedTextCache(String textDomain)
        {
            if (textCaches.ContainsKey(textDomain))
            {
                return textCaches[textDomain];
            }
            // An unknown domain, or any domain before start, gives null.
            return null;
        }

        protected virtual IEnumerable<LanguageResource> GetLanguageResources()
        {
            yield break;
        }

        protected virtual IEnumerable<String> GetTextDomains()
        {
            yield return "LanvoTo.Component.Organization.Items.LocalizedEnumTypesTxt";
        }

        void RegistrateLanguages()
        {
            // One provider, fetched by interface type, is shared by every cache created below.
            PRITANEX.Localization.ILocalizedTextProvider localizedTextProvider = (PRITANEX.Localization.ILocalizedTextProvider)m_cm.getComponent(typeof(PRITANEX.Localization.ILocalizedTextProvider));
            foreach (var languageResource in GetLanguageResources())
            {
                string textDomain = languageResource.ResourceManger.BaseName;
                // Resources with the same BaseName share one cache; two resources for different
                // languages under one base name yield a single cache holding both languages.
                if (!textCaches.ContainsKey(textDomain))
                {
                    textCaches.Add(textDomain, new PRITANEX.Localization.LocalizedTextCache(textDomain, localizedTextProvider));
                }
                textCaches[textDomain].AddLanguageResources(languageResource.Language, languageResource.ResourceManger);
            }

            foreach (var textDomain in GetTextDomains())
            {
                // Domains already created from resources are kept, not replaced.
                if (!textCaches.ContainsKey(textDomain))
                {
                    textCaches.Add(textDomain, new PRITANEX.Localization.LocalizedTextCache(textDomain, localizedTextProvider));
                }
            }

            // Interfaces added after this call get no caches unless SetClientInterfaceTextCache
            // runs again.
            SetClientInterfaceTextCache();
        }

    }
}
