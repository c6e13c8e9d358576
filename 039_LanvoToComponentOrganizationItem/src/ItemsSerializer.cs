/*
 * Turns objects into XML on HttpListener streams and back, with optional gzip or deflate
 * compression. SerializeResponse sets the response headers at once but returns an action that
 * writes the body later, so the caller can set the status code first. DeserializeRequest reads a
 * request body according to its Content-Encoding header. DumpException, WriteExceptionInfo and
 * DebugSerialize write diagnostics to the console.
 */
using System;
using System.Text;
using PRITANEX.Shared.Items;
using System.Xml.Serialization;
using System.Net;
using System.IO;
using System.IO.Compression;
using System.Xml;
using System.Web;
using LanvoTo.Items;
using PRITANEX.Logger;
namespace LanvoTo.Component.Organization.Items
{
    public class ItemsSerializer
    {
        private static readonly Log log = LogHandler.CreateLogger("bocif.items");

        /// <summary>
        /// With no Accept-Encoding header, the body is sent uncompressed and no Content-Encoding
        /// header is added. Otherwise the first recognised token in header order wins. For example,
        /// "br, deflate, gzip" selects deflate. Quality values are not parsed, so "gzip;q=0"
        /// matches nothing and is skipped.
        /// </summary>
        public Action SerializeResponse(object obj, HttpListenerResponse response, string acceptEncoding)
        {
            response.ContentType 	= "application/xml";
            response.ContentEncoding = Encoding.UTF8;
            
            if (string.IsNullOrEmpty(acceptEncoding))
            {
                return () =>
                    {
                        // The XmlSerializer is built for the runtime type of obj, so obj must not
                        // be null when the action runs.
                        this.Serialize(obj.GetType(), obj, response.OutputStream, Encoding.UTF8, null);
                    };
            }
            else
            {
                string[] encodings = acceptEncoding.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                Action output = null;

                foreach (string encoding in encodings)
                {
                    // Tokens are trimmed and lower-cased, so " GZip" matches gzip.
                    switch (encoding.Trim().ToLower())
                    {
                        case "gzip":
                            response.Headers["Content-Encoding"] = "gzip";
                            output = output ?? (() =>
                                     {
                                         this.Serialize(obj.GetType(), obj, response.OutputStream, Encoding.UTF8, "gzip");
                                     });
                            break;
                        case "deflate":
                            response.Headers["Content-Encoding"] = "deflate";
                            output = output ?? (() =>
                                    {
                                        this.Serialize(obj.GetType(), obj, response.OutputStream, Encoding.UTF8, "deflate");
                                    });
                            break;
                        case "identity":
                            response.Headers["Content-Encoding"] = "identity";
                            output = output ?? (() =>
                                   {
                                       this.Serialize(obj.GetType(), obj, response.OutputStream, Encoding.UTF8, "identity");
                                   });
                            break;
                        default:
                            break;
                    }

                    // Stops at the first token that produced an output action, so the
                    // Content-Encoding header reflects that token.
                    if (output != null)
                    {
                        break;
                    }
                }


                if (output == null)
                {
                    // Reached when no token is gzip, deflate or identity, for example a header of
                    // only "br". By then ContentType and ContentEncoding are already set on the
                    // response.
                    throw new NotSupportedException("Invalid content encoding.");
                }

                return output;
            }
        }

        public static void DumpException(Exception ex)
        {
            Console.WriteLine("--------- Outer Exception Data ---------");
            WriteExceptionInfo(ex);
            // Inner exceptions are then printed one after another, numbered from 0.
            ex = ex.InnerException;
            int i = 0;
            while (ex != null)
            {
                Console.WriteLine("--------- Inner Exception Data {0} ---------", i++);
                WriteExceptionInfo(ex);
                ex = ex.InnerException;
            }
        }

        public static void WriteExceptionInfo(Exception ex)
        {
            Console.WriteLine("Message: {0}", ex.Message);
            Console.WriteLine("Exception Type: {0}", ex.GetType().FullName);
            Console.WriteLine("Source: {0}", ex.Source);
            Console.WriteLine("StrackTrace: {0}", ex.StackTrace);
            Console.WriteLine("TargetSite: {0}", ex.TargetSite);
        }


        /// <summary>
        /// Serializes obj into a StringWriter. Any serialization error is printed to the console
        /// with its inner exceptions instead of being thrown.
        /// </summary>
        public void DebugSerialize(Type type, Encoding encoding, object obj)
        {
            XmlWriterSettings settings 	= new XmlWriterSettings();
            settings.CloseOutput 		= true;
            settings.Encoding 			= encoding;
            StringWriter strm;
            strm = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(strm, settings))
            {
                XmlSerializer ser = new XmlSerializer(type);
                try
                {
                    ser.Serialize(writer, obj);
                }
                catch (Exception ex)
                {
                    DumpException(ex);
                }

                string xml = strm.GetStringBuilder().ToString();

                
            }
        }

        /// <summary>
        /// Wraps output in a compression stream when asked. CloseOutput makes disposing the
        /// XmlWriter close the compression stream, which writes the final compressed block and then
        /// closes the underlying stream. Null, empty or "identity" writes plain XML, and any other
        /// value throws before anything is written.
        /// </summary>
        public void Serialize(Type type, object obj, Stream output, Encoding encoding, string contentEncoding)
        {
            if (contentEncoding == "gzip")
            {
                output = new GZipStream(output, CompressionMode.Compress, false);
            }
            else if (contentEncoding == "deflate")
            {
                output = new DeflateStream(output, CompressionMode.Compress, false);
            }
            else if (contentEncoding != "identity" && !string.IsNullOrEmpty(contentEncoding))
            {
                throw new ArgumentException("Invalid content encoding.", "contentEncoding");
            }
            


            XmlWriterSettings settings = new XmlWriterSettings();
            settings.CloseOutput = true;
            settings.Encoding = encoding;
            
            
            using (XmlWriter writer = XmlWriter.Create(output, settings))
            {
                XmlSerializer ser = new XmlSerializer(type);
                ser.Serialize(writer, obj);
            }

        }

        public T DeserializeRequest<T>(HttpListenerRequest request)
        {
            // The Content-Encoding value is compared case-sensitively, so "GZIP" throws
            // ArgumentException. In HandleItemsQuery that becomes a 500 response.
            return (T)this.Deserialize(typeof(T), request.InputStream, request.Headers["Content-Encoding"]);
        }

        private object Deserialize(Type type, Stream input, string contentEncoding)
        {
            if (contentEncoding == "gzip")
            {
                input = new GZipStream(input, CompressionMode.Decompress, false);
            }
            else if (contentEncoding == "deflate")
            {
                input = new DeflateStream(input, CompressionMode.Decompress, false);
            }
            else if (contentEncoding != "identity" && !string.IsNullOrEmpty(contentEncoding))
            {
                throw new ArgumentException("Invalid content encoding", "contentEncoding");
            }

            XmlReaderSettings settings = new XmlReaderSettings();
            settings.CloseInput = true;
            settings.IgnoreWhitespace = true;
            settings.IgnoreComments = true;

            using (XmlReader reader = XmlReader.Create(input))
            {
                return new XmlSerializer(type).Deserialize(reader);
            }
        }
    }
}
