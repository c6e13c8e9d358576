/*
 * Loads an XML file and echoes its node tree to the console as tag-like lines, printing each
 * node's attributes after its opening tag.
 */
using System;
using System.Xml;

namespace LicenseTest
{
    /// <summary>
    /// Just a simple xml reader to check the output from the xmlSerializer
    /// </summary>
    class LicenseXmlReader
    {
        private string fileName;

        public LicenseXmlReader(string fileName)
        {
            this.fileName = fileName;
        }

        public bool GetParse()
        {
            XmlDocument doc = new XmlDocument();
            // With a null resolver the document does not fetch external resources, such as a DTD,
            // while loading.
            doc.XmlResolver = null;
            doc.Load(fileName);
            XmlNode l = doc.DocumentElement;
            
            ParseNode(l);

            return true;            
        }

        /// <summary>
        /// Children are visited depth-first. Text nodes print as a pair of #text tags without their
        /// content, and the method always returns true.
        /// </summary>
        public bool ParseNode(XmlNode node)
        {
            Console.Out.WriteLine("<{0}>", node.Name);
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attr in node.Attributes)
                {
                    Console.Out.WriteLine("{0}='{1}'", attr.Name, attr.Value);
                }
            }
            if (node.HasChildNodes)
            {
                foreach(XmlNode n in node.ChildNodes)
                {
                    ParseNode(n);
                }
            }
            Console.Out.WriteLine("</{0}>", node.Name);
            return true;
        }

    }
}
