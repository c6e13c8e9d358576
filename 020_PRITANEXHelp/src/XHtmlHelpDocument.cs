using System.Text;
using System.Xml;

namespace PRITANEX.Help
{
    /// <summary>
    /// A help page in XHTML: its title, the keywords of its keywords meta element and the text of its
    /// body. The page is read as XML without fetching its DTD.
    /// </summary>
    public class XHtmlHelpDocument
    {
        public XHtmlHelpDocument(string filename)
        {
            Filename = filename;
            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            XmlDocument document = new XmlDocument();
            using (XmlReader reader = XmlReader.Create(filename, settings))
                document.Load(reader);
            XmlNode title = document.SelectSingleNode("//*[local-name()='title']");
            Title = title == null ? string.Empty : title.InnerText.Trim();
            XmlNode keywords = document.SelectSingleNode("//*[local-name()='meta'][translate(@name,'KEYWORDS','keywords')='keywords']/@content");
            Keywords = keywords == null ? string.Empty : keywords.Value;
            XmlNode body = document.SelectSingleNode("//*[local-name()='body']");
            StringBuilder text = new StringBuilder();
            if (body != null)
                foreach (XmlNode node in body.SelectNodes(".//text()"))
                    text.Append(node.Value).Append(' ');
            ContentText = text.ToString();
        }

        public string Filename { get; private set; }
        public string Title { get; private set; }
        public string Keywords { get; private set; }
        public string ContentText { get; private set; }
    }
}
