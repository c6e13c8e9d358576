/*
 * Serializes a list of texts into one XML document and writes it to a file, gzip-compressed if
 * asked. Run builds every Text element in memory before creating the file, and File.Create
 * replaces an existing file. FlowChanged fires before the write, and FlowComplete fires only after
 * the save returns, so a failed write raises no completion event.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;

namespace LanguageClient.Classes
{
    /// <summary>
    /// Writes texts to a language file: XML (&lt;Texts&gt;&lt;Text domain id language custom&gt;value),
    /// gzip-compressed when asked (.xml.gz). Importer reads the same format.
    /// </summary>
    public class Exporter
    {
        private readonly List<TextClone> texts;
        private readonly string file;
        private readonly bool compress;

        public event FlowChangeEventHandler FlowChanged;
        public event FlowCompleteEventHandler FlowComplete;

        public Exporter(List<TextClone> texts, string file, bool compress)
        {
            this.texts = texts;
            this.file = file;
            this.compress = compress;
        }

        public void Run()
        {
            if (FlowChanged != null)
                FlowChanged(this, new FlowChangeArgs(string.Format("Exporting {0} texts..\n", texts.Count)));
            // A null TextValue is written as empty content, so it reads back as an empty string
            // rather than null. The bool custom attribute is written as true or false, which
            // XmlConvert.ToBoolean in Importer parses.
            var document = new XDocument(new XElement("Texts", texts.Select(t => new XElement("Text",
                new XAttribute("domain", t.DomainId),
                new XAttribute("id", t.TextId),
                new XAttribute("language", t.LanguageId),
                new XAttribute("custom", t.IsCustom),
                t.TextValue ?? ""))));
            // The GZipStream is disposed before the file stream, so the compressed data is flushed
            // while the file is still open.
            using (Stream stream = File.Create(file))
            using (Stream output = compress ? new GZipStream(stream, CompressionMode.Compress) : stream)
                document.Save(output);
            if (FlowComplete != null)
                FlowComplete(this, new FlowCompleteArgs("Saved " + file + "\n"));
        }
    }
}
