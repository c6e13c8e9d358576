/*
 * Writes objects to numbered XML files in a shared folder, but only while the enabled flag is on.
 * WriteAsXMLFile takes a base name from the object, builds a path with a static counter, creates
 * the folder if needed, then serializes the object by its runtime type and returns the path, or
 * null when disabled. Init sets the folder and turns output off, so Enabled must be set to true
 * afterwards.
 */
using System;
using System.Xml.Serialization;
using System.IO;

namespace DatabaseAdministrator
{
    public class MyDebug
    {
        #region Static members

        protected static string m_folder = @"C:";
        private static bool m_enabled = false;
        public static string Folder
        {
            get { return m_folder; }
            set { m_folder = value; }
        }
        public static void Init(string folderPath)
        {
            MyDebug.Enabled = false;
            MyDebug.Folder = folderPath;
        }


        protected static int SequenceNumber
        {
            // The counter is incremented before it is returned, so the first read gives 1, and
            // every read uses up a number.
            get { return ++m_sequenceNumber; }
            set { m_sequenceNumber = value; }
        }
        private static int m_sequenceNumber = 0;

        public static bool Enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }
        #endregion Static members

        // Needs to be Serializable in XML format.
        public interface IMyDebuggable
        {
            string GetDebugFilenameBase();
        }

        /// <summary>
        /// debug workhorse function.
        /// </summary>
        public static string WriteAsXMLFile(IMyDebuggable anObject)
        {
            if (Enabled)
            {
                // The serializer is built for the object's runtime type, because the interface
                // type has no fields of its own to write.
                Type theType = anObject.GetType();
                string filenameBase = anObject.GetDebugFilenameBase();
                string filePath = GetFilePath(filenameBase);
                if (!Directory.Exists(Folder))
                {    // Create folder if needed.
                    Directory.CreateDirectory(Folder);
                }
                return WriteAsXMLFile(anObject, theType, filePath);
            }
            return null;
        }
        private static string WriteAsXMLFile(IMyDebuggable anObject, Type typeOfObject, string filePath)
        {
            // If serialization throws, the finally block still closes the file and the exception
            // reaches the caller.
            TextWriter writer = new StreamWriter(filePath);
            string theResult = null;
            try
            {
                Serialize(writer, anObject, typeOfObject);
                theResult = filePath;
            }
            finally
            {
                writer.Close();
            }
            return theResult;
        }

        private static void Serialize(TextWriter textWriter, object o, Type typeOfObject)
        {
            XmlSerializer serializer = new XmlSerializer(typeOfObject);
            serializer.Serialize(textWriter, o);
        }


        protected static string GetFilePath(string baseName)
        {
            // With Folder "C:\dbg", base "Orders" and sequence 7, this gives
            // "C:\dbg\Orders.0007.xml".
            string format = "{0}\\{1}.{2:D4}.xml";
            string theFilePath = string.Format(format, Folder, baseName, SequenceNumber);
            return theFilePath;
        }
    }
}
