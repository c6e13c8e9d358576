/*
 * Loads a whole language file into memory when constructed, then saves the chosen languages to the
 * database on a background worker. The constructor reads and materializes every Text element.
 * GetLanguages lists the distinct languages found, and ImportLanguagesAsync runs Import off the
 * calling thread, sending each language's count and the final outcome through FlowChanged.
 * FlowChanged should be subscribed before ImportLanguagesAsync is called, since reports can start
 * at once.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using LanvoTo.Entities;
using PRITANEX.Shared.Orm;

namespace LanguageClient.Classes
{
    /// <summary>
    /// Reads a language file written by Exporter (gzip or plain XML) and saves the texts of the
    /// chosen languages into the database, overwriting texts with the same key.
    /// </summary>
    public class Importer
    {
        private readonly List<TextClone> texts;

        public event FlowChangeEventHandler FlowChanged;

        public Importer(string file)
        {
            texts = Read(file).ToList();
        }

        private static IEnumerable<TextClone> Read(string file)
        {
            XDocument document;
            using (Stream stream = File.OpenRead(file))
            {
                // Only the first byte is read to choose the reader, and 0x1f is the first byte of
                // a gzip header. Position is then reset to 0 so that either reader starts at the
                // beginning of the file.
                var compressed = stream.ReadByte() == 0x1f;
                stream.Position = 0;
                using (Stream input = compressed ? new GZipStream(stream, CompressionMode.Decompress) : stream)
                    document = XDocument.Load(input);
            }
            return document.Root.Elements("Text").Select(e => new TextClone
            {
                DomainId = (string)e.Attribute("domain"),
                TextId = (string)e.Attribute("id"),
                LanguageId = (string)e.Attribute("language"),
                IsCustom = XmlConvert.ToBoolean((string)e.Attribute("custom")),
                TextValue = e.Value
            });
        }

        public IEnumerable<CultureInfo> GetLanguages()
        {
            // Distinct runs on the raw language strings before any culture is built, so each
            // language appears once. ToList builds the cultures right away, so an unknown name
            // throws here.
            return texts.Select(t => t.LanguageId).Distinct().Select(l => new CultureInfo(l)).ToList();
        }

        public void ImportLanguagesAsync(List<CultureInfo> languages)
        {
            var worker = new BackgroundWorker { WorkerReportsProgress = true };
            // Import runs on the worker thread, and ReportProgress passes each message to
            // ProgressChanged, which raises FlowChanged. An exception from Import is not rethrown;
            // it arrives as e.Error in RunWorkerCompleted, which reports it as a failure message.
            worker.DoWork += (s, e) => Import(languages, m => worker.ReportProgress(0, m));
            worker.ProgressChanged += (s, e) => OnFlowChanged((string)e.UserState);
            worker.RunWorkerCompleted += (s, e) => OnFlowChanged(e.Error == null ? "Import done.\n" : "Import failed: " + e.Error.Message + "\n");
            worker.RunWorkerAsync();
        }

        private void OnFlowChanged(string message)
        {
            if (FlowChanged != null)
                FlowChanged(this, new FlowChangeArgs(message));
        }

        private void Import(List<CultureInfo> languages, System.Action<string> report)
        {
            var db = new LanvoToDataContext(new MsSqlDatabase(), Global.Instance.MasterConfiguration.DatabaseConnectionString);
            foreach (var language in languages)
            {
                var selected = texts.Where(t => t.LanguageId == language.Name).ToList();
                foreach (var text in selected)
                {
                    // Custom texts are saved as read. Other texts are repacked so that their
                    // language and value travel in a TextCloneTranslation.
                    if (text.IsCustom)
                        TranslationHelper.SaveCustom(db, text, true);
                    else
                        TranslationHelper.SaveTranslation(db, new TextClone
                        {
                            DomainId = text.DomainId,
                            TextId = text.TextId,
                            IsCustom = false,
                            Translation = new TextCloneTranslation { LanguageId = text.LanguageId, TextValue = text.TextValue }
                        }, true);
                }
                report(string.Format("{0}: {1} texts imported\n", language.Name, selected.Count));
            }
        }
    }
}
