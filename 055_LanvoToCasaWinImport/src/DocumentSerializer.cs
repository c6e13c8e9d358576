/*
 * Writes objects as XML, either to a caller's stream or to a new gzip-compressed file whose name
 * is built from a prefix and the current time. The file overloads wrap a GZipStream around a
 * FileStream and pass it to the stream overloads. The SerializeWatch methods time one such file
 * write with a Stopwatch. Arrays are written under a caller-chosen root element through a static
 * serializer cache shared across threads under a lock.
 */
using System;
using System.Collections.Generic;
using LanvoTo.WebTime.Bocif;
using System.IO;
using System.Xml.Serialization;
using System.IO.Compression;
using System.Diagnostics;

namespace LanvoTo.CasaWin.Import
{
    public class DocumentSerializer
    {
        // A serializer built with overrides is a new generated assembly each time, so one is kept
        // per array type and root name.
        private static readonly Dictionary<Tuple<Type, string>, XmlSerializer> arraySerializers = new Dictionary<Tuple<Type, string>, XmlSerializer>();

        public static void Serialize<T>(T entry, Stream outputStream)
        {
            XmlSerializer ser =
                new XmlSerializer(typeof(T));
            ser.Serialize(outputStream, entry);
        }

        /// <summary>
        /// The lock covers only the lookup and creation of the serializer, not the writing itself.
        /// </summary>
        public static void Serialize<T>(string rootName, T[] entries, Stream outputStream)
        {
            XmlSerializer ser;
            lock (arraySerializers)
            {
                if (!arraySerializers.TryGetValue(Tuple.Create(typeof(T[]), rootName), out ser))
                {
                    XmlAttributeOverrides xmlOverrides = new XmlAttributeOverrides();
                    // Only the array's root gets a new name and namespace; for example, rootName
                    // "Registrations" makes the document root a Registrations element.
                    xmlOverrides.Add(typeof(T[]), new XmlAttributes { XmlRoot = new XmlRootAttribute { ElementName = rootName, Namespace = "http://www.lanvoto.se/2008/webTime" } });
                    ser = new XmlSerializer(typeof(T[]), xmlOverrides);
                    arraySerializers.Add(Tuple.Create(typeof(T[]), rootName), ser);
                }
            }
            ser.Serialize(outputStream, entries);
        }

        /// <summary>
        /// Returns the stopped Stopwatch so the caller can read how long compressing and writing
        /// took.
        /// </summary>
        public static Stopwatch SerializeWatch<T>(string rootName, T[] entries, string fileNamePrefix)
        {
            Stopwatch sw = Stopwatch.StartNew();
            Serialize(rootName, entries, fileNamePrefix);
            sw.Stop();
            return sw;
        }

        public static void Serialize<T>(string rootName, T[] entries, string fileNamePrefix)
        {
            string fileName = FileNameGZ(fileNamePrefix);
            // FileMode.CreateNew throws an IOException if a file of that name already exists, so
            // two writes with the same prefix within one second fail. Disposing the GZipStream
            // also closes the FileStream and flushes the compressed data.
            using (GZipStream gzip = new GZipStream(new FileStream(fileName, FileMode.CreateNew), CompressionMode.Compress))
            {
                Serialize(rootName, entries, gzip);
            }
        }


        public static Stopwatch SerializeWatch<T>(T entry, string fileNamePrefix)
        {
            Stopwatch sw = Stopwatch.StartNew();
            Serialize(entry, fileNamePrefix);
            sw.Stop();
            return sw;
        }

        public static void Serialize<T>(T entry, string fileNamePrefix)
        {
            string fileName = FileNameGZ(fileNamePrefix);
            using (GZipStream gzip = new GZipStream(new FileStream(fileName, FileMode.CreateNew), CompressionMode.Compress))
            {
                Serialize(entry, gzip);
            }
        }

        private static string FileNameGZ(string fileNamePrefix)
        {
            string ext = ".xml.gz";
            DateTime now = DateTime.Now;
            // ToShortDateString follows the current culture; a '/' date separator becomes '-' so it
            // is not taken as a folder. For example, prefix "org" at 14:05:09
            // gives "org-<date>-140509.xml.gz".
            string fileName = string.Format("{0}-{1}-{2:HHmmss}{3}", fileNamePrefix, now.ToShortDateString().Replace('/', '-'), now, ext);
            return fileName;
        }
    }
}
