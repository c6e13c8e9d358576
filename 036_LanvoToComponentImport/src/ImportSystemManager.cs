/*
 * Starts, stops and restarts import systems, each created by a factory component registered for
 * its type. start asks every IImportSystemControl component for its type identifier and indexes it
 * by name, so it must run before secondStart. secondStart fetches all import systems through the
 * import service and starts the active ones. Each started system is kept with its configuration
 * and factory, so that ConfigurationUpdated can later find it by internal id to stop or restart
 * it.
 */
using System;
using System.Collections.Generic;
using Zalnebex.LanvoTo.Component;
using Zalnebex.LanvoTo.ComponentBase;
using PRITANEX.Collections;
using PRITANEX.Logger;
using LanvoTo.Import;
using LanvoTo.Transformations;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Component.Import {
    public class ImportSystemManager : ComponentBase, IComponentControl, IImportSystemManager {
        static Log log = LogHandler.CreateLogger("import");

        const string serviceUri = "LanvoTo.zalnebex.se/ImportSystemManager";

        /// <summary>
        /// Types in discovery order, for GetTypes; nameIndex maps a type name to the same
        /// identifiers for lookups when starting a system.
        /// </summary>
        List<ImportSystemTypeIdentifier> systemTypes = new List<ImportSystemTypeIdentifier>();
        Dictionary<string, ImportSystemTypeIdentifier> nameIndex = new Dictionary<string, ImportSystemTypeIdentifier>();

        List<ImportSystemInstance> instances = new List<ImportSystemInstance>();

        public ImportSystemManager ()
            : base(serviceUri) {
        }

        public override void setup (IMaster master, IComponentManager cm, Zalnebex.LanvoTo.Component.LogObject.Level logLevel, ulong logMask) {
            base.setup(master, cm, logLevel, logMask);
        }
        
        public override void start () {
            // Collect type information first.
            foreach (IImportSystemControl factory in m_cm.getComponents<IImportSystemControl>()) {
                ImportSystemTypeIdentifier typeId = factory.GetIdentifier();
                systemTypes.Add(typeId);
                // Indexer assignment instead of Add: a repeated type name does not throw, the
                // later factory wins in the index, and both stay in systemTypes.
                nameIndex[typeId.Name] = typeId;
            }
            base.start();
        }

        public override void secondStart () {
            foreach (var system in this.ImportService.GetAll(OrganizationIdentifier.Default, ViewPeriod.Now, null)) {
                // A system starts only if IsActive is both specified and true.
                if (system.IsActiveSpecified && system.IsActive) {
                    StartSystem(system);
                }
            }
            base.secondStart();
        }

        private void StartSystem (ImportSystem importSystem) {
            // A type with no registered factory is logged, and the system is not started.
            var systemTypeId = nameIndex.ContainsKey(importSystem.Type) ? nameIndex[importSystem.Type] : null;
            if (systemTypeId == null) {
                log.Error("Import system {0} not found.", importSystem.Name);
            } else {
                // Any exception from resolving the factory, converting the id or creating the
                // system is logged, and nothing is added to instances.
                try {
                    // Import systems are created and controlled by the associated factory object. The manager does not know how they are implemented.
                    var factory = getLocalComponent<IImportSystemControl>(systemTypeId.Uri);
                    var instance = new ImportSystemInstance {
                        Id = importSystem.Id.ToInternalId().Value, 
                        Config = importSystem, 
                        Factory = factory, 
                        Instance = factory.CreateImportSystem(importSystem)
                    };
                    // Keep track of all running instances
                    instances.Add(instance);
                    log.Info("Import system instance {0} of type {1} started", importSystem.Name, importSystem.Type);
                } catch (Exception ex) {
                    log.Error("Error starting import system {0}. {1}", importSystem.Name, ex.ToString());
                }
            }
        }
        private void StopSystem (int systemid) {
            // Stops only the first instance with this id; an id with no running instance does
            // nothing.
            var instance = instances.Where(i => i.Id == systemid).FirstOrNull();
            if (instance != null) {
                instance.Factory.StopImportSystem(instance.Instance);
                instances.Remove(instance);
                log.Info("Import system {0} stopped", instance.Config.Name);
            }
        }

        #region IImportSystemManager
        public void ConfigurationUpdated (ImportSystem updated, ImportSystemUpdateType type) {
            int id = updated.Id.ToInternalId().Value;
            // Deletion or deactivation stops the system; StopSystem ignores systems that are not
            // running.
            if (type == ImportSystemUpdateType.Deleted || !updated.IsActive) {
                // Stop system, if running
                StopSystem(id);
            } else {
                // Stop and restart if changed, start if not running, do nothing if no configuration parameters related to import systems have changed.
                var instance = instances.Where(i => i.Id == id).FirstOrNull();
                if (instance != null) {
                    // Only Name, Options and Type trigger a restart. For example, an updated
                    // system with only a changed description keeps running with its old stored
                    // Config.
                    if (instance.Config.Name != updated.Name || instance.Config.Options != updated.Options || instance.Config.Type != updated.Type) {
                        log.Info("Restarting import system {0} due to configuration change", updated.Name);
                        StopSystem(id);
                        StartSystem(updated);
                    }
                } else if (updated.IsActive) {
                    StartSystem(updated);
                }
            }
        }

        /// <summary>
        /// Only logs the request, using the internal id when it converts, and always returns an
        /// empty string.
        /// </summary>
        public string ActionReSync (string actionCmdKey, object resource) {
            ImportSystem system = resource as ImportSystem;
            int? instanceId = system.Id.ToInternalId();
            if (instanceId.HasValue) {
                log.Info("Re-sync for import system id:{0}.", instanceId.Value);
            } else {
                log.Warn("Re-sync for unknown import system.");
            }
            return string.Empty;
        }
        #endregion

        #region IImportSystemManager
        public ImportSystemTypeIdentifier[] GetTypes () {
            // Returns a new array, so callers cannot change the manager's list.
            return systemTypes.ToArray();
        }
        
        #endregion

        IBocifService<ImportSystem> ImportService {
            get {
                // The service is looked up again on each access; the first matching component is
                // used, or null if none is found.
                return this.getAllComponents<IBocifService<ImportSystem>>().FirstOrNull();
            }
        }
    }

    /// <summary>
    /// Keeps the factory next to the created system, because only that factory can stop it.
    /// </summary>
    public class ImportSystemInstance {
        public int Id { get; set; }
        public ImportSystem Config { get; set; }
        public IImportSystem Instance { get; set; }
        public IImportSystemControl Factory { get; set; }
    }
}
