/*
 * Connects the text-file import to the component host: it registers the settings editor, turns
 * stored ImportSystem records into TextFileImport instances, and serves as their service resolver.
 * Configuration and sync state travel as XML strings in a record's Options and State fields, read
 * through TryDeserialize and written through Serialize. GetState and UpdateState wrap the
 * ImportSystem service so running instances can reload and persist their last sync time. setup
 * must run before start and stop, since it builds the parameter interface they use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using Zalnebex.LanvoTo.Component;
using Zalnebex.LanvoTo.ComponentBase;
using PRITANEX.Logger;
using LanvoTo.Component.Import;
using LanvoTo.Items.Rubberband;
using LanvoTo.Transformations;
using LanvoTo.WebTime.Bocif;
using LogObject = Zalnebex.LanvoTo.Component.LogObject;

namespace LanvoTo.Import.TextFile
{
    public class TextFileImportFactory : ImportSystemBase, IBocifServiceResolver
    {
        private static Log log = LogHandler.CreateLogger("import.textfile");
        private const string uri = "LanvoTo.zalnebex.se/TextFileImport";



        public TextFileImportFactory()
            : base( uri )
        {
            this.UriEditor = "LanvoTo.zalnebex.se/TextFileImport/Editor";
            this.Menu = "Importsystem/Textfil import";
            this.Caption = "Textfil import";
        }

        public override void setup( IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask )
        {
            // The parameter interface is created and set up here, before the base setup; start and
            // stop both call into it.
            this.ParameterEditor = TextFileConfigurationEditor.Create(this.UriEditor + "/TextFileImportConfiguration");
            this.ParameterInterface = new SimpleClientInterface(master, this.ParameterEditor);

            this.ParameterInterface.setup(master, cm, logLevel, logMask);
            base.setup(master, cm, logLevel, logMask);
        }

        protected override IEnumerable<ImportSystemCustomAction> CustomActions
        {
            get
            {
                // Gör full synkronisering
                yield return new ImportSystemCustomAction
                {
                    Key = "resetlastsync",
                    Label = "Gör full synkronisering",
                    OnExecute = importSystem =>
                    {
                        // Replaces the whole stored state with LastSyncTime set to
                        // DateTime.MinValue; the next scheduled callback reloads it through
                        // GetState and hands MinValue to the task as its last sync time.
                        this.UpdateState(importSystem.Id.ToInternalId().Value, new TextFileImportState { LastSyncTime = DateTime.MinValue, LastSyncTimeSpecified = true });
                        return "Period återställd, nästa synkronisering kommer att uppdatera all tid.";
                    }
                };
            }
        }

        public override void start()
        {
            this.ParameterInterface.start();
            base.start();
        }

        public override void stop( bool forced )
        {
            // Shutdown runs in the reverse order of start: the base first, then the parameter
            // interface.
            base.stop(forced);
            this.ParameterInterface.stop(forced);
        }

        public override IImportSystem CreateImportSystem( ImportSystem importSystem )
        {
            TextFileImportConfiguration config;
            // On failure config is a default-constructed object, not null, so construction still
            // succeeds and the instance just never schedules.
            if (!TryDeserialize<TextFileImportConfiguration>(importSystem.Options, out config))
            {
                log.Warn("Invalid TextFileImport Configuration");
            }
            TextFileImportState state;
            // Missing or unreadable state silently yields an empty TextFileImportState.
            TryDeserialize<TextFileImportState>(importSystem.State, out state);
            
            // The factory passes itself both as owner and as resolver, so the instance's services
            // come from GetService below.
            return new TextFileImport(this, importSystem.Id.ToInternalId().Value, importSystem.Name, config, state, this);
        }

        public override void StopImportSystem(IImportSystem system)
        {
            TextFileImport tfi = (TextFileImport)system;
            tfi.StopSchedule();
        }

        public void UpdateState(int importSystemId, TextFileImportState state)
        {
            try
            {
                // Only Id and State are sent. Failures are logged and swallowed, so the caller
                // keeps running and the stored sync time keeps its old value.
                this.GetService<ImportSystem>().Update(OrganizationIdentifier.Default, new ImportSystem { Id = importSystemId.ToIdentifierArray(), State = Serialize(state) }, null, ViewPeriod.Now);
            }
            catch (Exception ex)
            {
                log.Warn("Error updating TextFileImport state. {0}", ex.ToString());
            }
        }

        public TextFileImportState GetState(int importSystemId)
        {
            try
            {
                // A missing record, unreadable state XML or any exception all fall through to a
                // fresh TextFileImportState.
                ImportSystem importSystem = GetService<ImportSystem>().Get(OrganizationIdentifier.Default, importSystemId.ToString(), ViewPeriod.Now, null);
                
                TextFileImportState state;
                if ((importSystem != null) && TryDeserialize<TextFileImportState>(importSystem.State, out state))
                {
                    return state;
                }
            }
            catch (Exception ex)
            {
                log.Warn("Error updating TextFileImport state. {0}", ex.ToString());
            }
            return new TextFileImportState();
        }

        public IBocifService<T> GetService<T>()
        {
            // The first matching component wins; finding none is an error rather than a null
            // result.
            var service = m_cm.getComponents<IBocifService<T>>().FirstOrNull();
            if (service == null)
                throw new ArgumentException("Could not find service for type " + typeof(T).Name);
            return service;
        }

        public override ImportSystemTypeIdentifier GetIdentifier()
        {
            // Version is read from the assembly that contains TextFileImport.
            return new ImportSystemTypeIdentifier
            {
                Name = "TextFile Import",
                Uri = uri,
                Version = typeof(TextFileImport).Assembly.GetName().Version.ToString()
            };
        }

        private static bool TryDeserialize<T>( string xml, out T item )
            where T : new()
        {
            if (!string.IsNullOrEmpty(xml))
            {
                try
                {
                    // Document type definitions are rejected and no XmlResolver is set, so
                    // external references in the XML are not fetched; any exception is swallowed
                    // and reported only as false.
                    item = (T)new XmlSerializer(typeof(T)).Deserialize(System.Xml.XmlReader.Create(new System.IO.StringReader(xml), new System.Xml.XmlReaderSettings { DtdProcessing = System.Xml.DtdProcessing.Prohibit, XmlResolver = null }));
                    return true;
                }
                catch { }
            }
            // For reference types default(T) is null, so a new T() comes back, e.g. a
            // TextFileImportConfiguration with every field null or false; value types get their
            // default.
            item = default(T) == null ? new T() : default(T);
            return false;
        }

        private static string Serialize<T>(T item)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            new XmlSerializer(typeof(T)).Serialize(new System.IO.StringWriter(sb), item);
            return sb.ToString();
        }
    }
}
