/*
 * Loads every .dll and .exe in a folder and in its language subfolders, and collects the resources
 * each assembly holds for each given culture. RunMapperAsync runs Map on a BackgroundWorker. Map
 * reports progress lines through a callback that the worker turns into FlowChanged, and it
 * replaces MappedResources only at the end, so readers never see a half-filled list. FlowComplete
 * then gives the counts of texts and resources mapped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;

namespace LanguageClient.Classes
{
    /// <summary>
    /// Reads the texts of the product's assemblies in a folder and in its language folders
    /// (satellite assemblies) for the given cultures, in the background.
    /// </summary>
    public class ResourceMapper
    {
        private readonly string path;
        private readonly string[] cultures;

        public event FlowChangeEventHandler FlowChanged;
        public event FlowCompleteEventHandler FlowComplete;

        public ResourceMapper(string path, string[] cultures)
        {
            this.path = path;
            this.cultures = cultures;
            // Starts empty so that readers and the completion message can count it before any run.
            MappedResources = new List<ResourceResult>();
        }

        public List<ResourceResult> MappedResources { get; private set; }

        public void RunMapperAsync()
        {
            var worker = new BackgroundWorker { WorkerReportsProgress = true };
            worker.DoWork += (s, e) => Map(m => worker.ReportProgress(0, m));
            worker.ProgressChanged += (s, e) => OnFlowChanged((string)e.UserState);
            worker.RunWorkerCompleted += (s, e) =>
            {
                // If Global.Instance.MappedResources refers to this same list object, the text
                // count comes from Global.Instance.AllTexts. Otherwise text clones are built from
                // MappedResources only to count them.
                if (FlowComplete != null)
                    FlowComplete(this, new FlowCompleteArgs(string.Format("Mapped {0} texts from {1} resources.", Global.Instance.MappedResources == MappedResources ? Global.Instance.AllTexts.Count : SyncHelper.GetTextClonesFromResources(MappedResources).Count(), MappedResources.Count)));
            };
            worker.RunWorkerAsync();
        }

        private void OnFlowChanged(string message)
        {
            if (FlowChanged != null)
                FlowChanged(this, new FlowChangeArgs(message));
        }

        private void Map(Action<string> report)
        {
            var results = new List<ResourceResult>();
            // The base folder comes first, followed by whatever language directories SyncHelper
            // returns for the cultures.
            var folders = new[] { path }.Concat(SyncHelper.GetLanguageDirectories(path, cultures)).ToList();
            // The outer loop runs per culture, so LoadFrom is called for every file once per
            // culture. With 2 cultures, each assembly in the folders is scanned twice.
            foreach (var culture in cultures)
            {
                report("Reading " + culture + " texts..");
                foreach (var folder in folders)
                {
                    // Only the file extension decides which files are tried, and it is matched
                    // without regard to case, so "App.EXE" is included.
                    foreach (var file in Directory.GetFiles(folder).Where(f => f.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)))
                    {
                        try
                        {
                            var found = SyncHelper.GetResourcesFromAssembly(culture, Assembly.LoadFrom(file)).ToList();
                            if (found.Count > 0)
                                report(string.Format("    {0}: {1} resources", Path.GetFileName(file), found.Count));
                            results.AddRange(found);
                        }
                        catch (Exception ex)
                        {
                            // A BadImageFormatException, as raised for a file that is not a .NET
                            // assembly, is skipped without a message. Any other load or read error
                            // is reported, and the scan goes on with the next file.
                            if (!(ex is BadImageFormatException))
                                report(string.Format("    {0}: {1}", Path.GetFileName(file), ex.Message));
                        }
                    }
                }
            }
            // Assigned only after the whole scan ends, so if Map throws, the previous list stays.
            MappedResources = results;
        }
    }
}
