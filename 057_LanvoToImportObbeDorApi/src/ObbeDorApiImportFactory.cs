/*
 * Registers the ObbeDor import type with the component framework and builds import system
 * instances from stored XML. The constructor and setup prepare the editor, menu texts and a
 * parameter client interface, which start and stop run together with the base class.
 * CreateImportSystem deserialises Options and State with XmlSerializer and hands itself to each
 * import as both state store and service resolver. GetState and UpdateState read and write the
 * State field through the ImportSystem Bocif service. They log errors instead of throwing, so a
 * storage failure never interrupts a scheduled run.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using Zalnebex.LanvoTo.Component;
using Zalnebex.LanvoTo.ComponentBase;
using LanvoTo.Component.Import;
using LanvoTo.Import.TextFile;
using LanvoTo.Items.Rubberband;
using LanvoTo.Transformations;
using LanvoTo.WebTime.Bocif;
using Xml = System.Xml.Serialization;
using System.IO;
using System.Text;

namespace LanvoTo.Import.ObbeDorApi
{
    public class ObbeDorApiImportFactory : ImportSystemBase, IBocifServiceResolver
    {
        static private PRITANEX.Logger.Log log = PRITANEX.Logger.LogHandler.CreateLogger("import.obbedor");
        /// <summary>
        /// Used as the base identifier, as the editor URI prefix and as the Uri in GetIdentifier.
        /// </summary>
        private const string uri = "LanvoTo.zalnebex.se/ObbeDorApiImport";

        public ObbeDorApiImportFactory()
            : base(uri)
        {
            // set editor
            this.UriEditor = uri + "/Editor";
            this.Menu = "Importsystem/Schema/ObbeDor";
            this.MenuTextId = "Text_Editor_Base_ObbeDor_Menu";
            this.Caption = "ObbeDor import";
            this.CaptionTextId = "Text_Editor_Base_ObbeDor_Caption";
            this.ToolTipTextId = "Text_Editor_Base_ObbeDor_ToolTip";
        }

        /// <summary>
        /// The parameter editor address is built from UriEditor, which the constructor sets first.
        /// </summary>
        public override void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask)
        {
            this.ParameterEditor = ApiConfigurationEditor.Create(this.UriEditor + "/ApiConfiguration");
            this.ParameterEditor.DefaultTextDomain = ObbeDorImportTxt.ResourceManager.BaseName;
            this.AddLocalizedClientInterface(ParameterInterface = new SimpleClientInterface(master, ParameterEditor));
            this.ParameterInterface.setup(master, cm, logLevel, logMask);
            base.setup(master, cm, logLevel, logMask);
            
        }

        /// <summary>
        /// Both languages use the same resource manager. Entries from the base class follow these
        /// two.
        /// </summary>
        protected override IEnumerable<LanguageResource> GetLanguageResources()
        {
            yield return new LanguageResource { Language = "sv-SE", ResourceManger = ObbeDorImportTxt.ResourceManager };
            yield return new LanguageResource { Language = "en-GB", ResourceManger = ObbeDorImportTxt.ResourceManager };
            
            foreach (var item in base.GetLanguageResources())
            {
                yield return item;
            }
        }

        /// <summary>
        /// The reset writes a state whose LastSyncTime is DateTime.MinValue. The next callback
        /// reloads it through GetState, so its task starts from DateTime.MinValue as the last sync
        /// time, and a confirmation text is returned.
        /// </summary>
        protected override IEnumerable<ImportSystemCustomAction> CustomActions
        {
            get { 
                yield return new ImportSystemCustomAction
                {
                    Key = "resetlastsync",
                    Label = "Gör full synkronisering",
                    LabelTextId = "Text_Editor_Base_ObbeDor_ResetLastSync",
                    OnExecute = i => { UpdateState(
                        ((int)i.Id.ToInternalId()), new ObbeDorApiState { LastSyncTime = DateTime.MinValue, LastSyncTimeSpecified = true }); 
                        return "Period återställd, nästa synkronisering kommer att uppdatera all tid."; 
                    },
                };
            }
        }

        public override void start()
        {
            this.ParameterInterface.start();
            base.start();
        }

        /// <summary>
        /// Stops in the reverse order of start, with the base class first and the parameter
        /// interface second.
        /// </summary>
        public override void stop(bool forced)
        {
            base.stop(forced);
            this.ParameterInterface.stop(forced);
        }

        public override IImportSystem CreateImportSystem(ImportSystem importSystem)
        {
            ObbeDorApiConfiguration config;
            // Invalid or empty Options only log a warning. The import is still built with a
            // freshly constructed configuration.
            if (!TryDeserialize(importSystem.Options, out config))
                log.Warn("Invalid ObbeDorApi Configuration");

            ObbeDorApiState stateObject;
            // A missing or unreadable state yields a new ObbeDorApiState, which the import treats
            // as having no previous sync.
            TryDeserialize(importSystem.State, out stateObject);

            // The same object is passed twice, as the factory for state calls and as the resolver
            // for services.
            return new ObbeDorApiImport(this, ((int)importSystem.Id.ToInternalId()), importSystem.Name, config, stateObject, this);
        }

        /// <summary>
        /// A system built by another factory makes this cast throw InvalidCastException.
        /// </summary>
        public override void StopImportSystem(IImportSystem system)
        {
            ((ObbeDorApiImport)system).StopSchedule();
        }

        public void UpdateState(int importSystemId, ObbeDorApiState state)
        {
            try
            {
                // Only Id and State are filled in the update. If the write fails, the old state
                // stays stored and the next callback reloads the old time.
                GetService<ImportSystem>().Update(
                    OrganizationIdentifier.Default,
                    new ImportSystem
                    {
                        Id = importSystemId.ToIdentifierArray(),
                        State = Serialize(state),
                    },
                    null,
                    ViewPeriod.Now);
            }
            catch (Exception ex)
            {
                log.Warn("Error updating ObbeDorApi state. {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Gets the import state for the specified import system
        /// </summary>
        public ObbeDorApiState GetState(int importSystemId)
        {
            try
            {
                // The import system is looked up by its numeric id written as a string.
                var result = GetService<ImportSystem>().Get(OrganizationIdentifier.Default, importSystemId.ToString(), ViewPeriod.Now, null);
                ObbeDorApiState state;
                if (result != null && TryDeserialize(result.State, out state))
                    return state;
            }
            catch (Exception ex)
            {
                log.Warn("Error updating ObbeDorApi state. {0}", ex.ToString());
            }

            // Reached when the record is missing, its State is empty or unreadable, or the lookup
            // threw.
            return new ObbeDorApiState();
        }

        public IBocifService<T> GetService<T>()
        {
            // Throws if the component manager yields no service for T. An import built through
            // this resolver then fails in its constructor.
            var service = m_cm.getComponents<IBocifService<T>>().FirstOrNull();
            if (service == null)
                throw new ArgumentException("Could not find service for type " + typeof(T).Name);

            return service;
        }

        public override ImportSystemTypeIdentifier GetIdentifier()
        {
            return new ImportSystemTypeIdentifier()
            {
                Name = "ObbeDor API Import",
                Uri = uri,
                Version = typeof(ObbeDorApiImport).Assembly.GetName().Version.ToString(),
            };
        }

        /// <summary>
        /// Returns false for a null or empty string or for any deserialisation error. For a class
        /// type, default(T) is null, so a new T is created, and the caller never gets null back. A
        /// value type gets its default instead.
        /// </summary>
        static private bool TryDeserialize<T>(string xml, out T item) where T : new()
        {
            if (!string.IsNullOrEmpty(xml))
            {
                try
                {
                    item = (T)new Xml.XmlSerializer(typeof(T)).Deserialize(new StringReader(xml));
                    return true;
                }
                catch { }
            }

            item = default(T) != null ? default(T) : Activator.CreateInstance<T>();
            return false;
        }

        static private string Serialize<T>(T item)
        {
            var sb = new StringBuilder();
            // Because StringWriter reports UTF-16, the XML declaration names utf-16.
            // TryDeserialize reads it back through a StringReader, which does not depend on that
            // declaration.
            new Xml.XmlSerializer(typeof(T)).Serialize(new StringWriter(sb), item);
            return sb.ToString();
        }
    }
}
