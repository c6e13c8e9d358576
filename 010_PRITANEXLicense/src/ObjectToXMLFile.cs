using System;
using System.Xml.Serialization;
using System.IO;

namespace PRITANEX.License
{
    /// <summary>
    /// This class will help serializing licence file (license.xml) and read a LicenseFile 
    /// (license.xml) and create instance of LicenseFile, LicenseAuthorityInfo,
    /// LicensedCustomer and so on
    /// </summary>
    public class ObjectToXMLFile
    {
        /// <summary>
        /// Initializes a new instance of the ObjectToXMLFile class
        /// </summary>
        /// <param name="type">Specify the class to instantiate</param>
        public ObjectToXMLFile(Type type)
        {
            // Building an XmlSerializer is costly, so one instance is created per object and
            // reused for each Save and Read.
            this.serializer = new XmlSerializer(type);
        }

        /// <summary>
        /// Saves an object to a file using XmlSerializer Serialize
        /// </summary>
        /// <param name="fileName">The file name</param>
        /// <param name="o">The object to save</param>
        /// <returns>True if saved successfully otherwise false</returns>
        public bool Save(string fileName, object o)
        {
            // StreamWriter overwrites any existing file. If Serialize throws, Close is skipped and
            // the exception propagates, so false is never returned.
            TextWriter writer = new StreamWriter(@fileName);
            serializer.Serialize(writer, o);
            writer.Close();
            return true;
        }

        /// <summary>
        /// Reads the file and deserializes it
        /// </summary>
        /// <param name="fileName">The file name</param>
        /// <returns>The serialized object</returns>
        public object Read(string fileName)
        {
            // If Deserialize throws, Close is skipped. The result must be cast to the type given
            // to the constructor.
            TextReader reader = new StreamReader(fileName);
            object o = serializer.Deserialize(reader);
            reader.Close();
            return o;
        }

        private XmlSerializer serializer;
    }
}
