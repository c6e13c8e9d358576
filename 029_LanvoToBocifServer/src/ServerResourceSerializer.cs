/*
 * Static front end for one shared ResourceSerializer. On output it picks a compression from a
 * client's accepted-encoding list and returns the write as a deferred action. On input it accepts
 * only deflate, gzip or no compression.
 */
#region Using Directives

using System;
using System.IO;
using System.Text;

using LanvoTo.WebTime.Bocif;

#endregion

namespace LanvoTo.Bocif.Server
{
    public static class ServerResourceSerializer
    {
        static ResourceSerializer resourceSerializer = new ResourceSerializer();

        /// <summary>
        /// The first deflate or gzip entry in list order wins, with a case-sensitive exact match:
        /// "gzip, deflate" gives gzip, while "gzip;q=1" matches nothing because the list is split
        /// only on commas and spaces. outputCompression is known when this returns, before the
        /// action writes anything.
        /// </summary>
        public static Action SerializeDeferred(object obj, Stream output, string acceptCompression, out string outputCompression, Encoding encoding)
        {
            if (!String.IsNullOrEmpty(acceptCompression))
            {
                var encodings = acceptCompression.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);

                for (int i = 0; i < encodings.Length; i++)
                {
                    switch (encodings[i])
                    {
                        case "deflate":
                        case "gzip":
                            outputCompression = encodings[i];

                            // Out parameters cannot be captured by a lambda in C#, so the value is
                            // copied into a local first.
                            var compression = outputCompression;

                            return () => resourceSerializer.Serialize(obj.GetType(), obj, output, encoding, compression);
                    }
                }
            }
            outputCompression = null;

            return () => resourceSerializer.Serialize(obj.GetType(), obj, output, encoding, null);
        }

        /// <summary>
        /// Any compression other than empty, deflate or gzip throws ArgumentException, so "br" is
        /// rejected. All accepted values are passed through to the serializer unchanged.
        /// </summary>
        public static object Deserialize(Type type, Stream input, string inputCompression, Encoding inputEncoding)
        {
            if (String.IsNullOrEmpty(inputCompression))
            {
                return resourceSerializer.Deserialize(type, input, inputCompression, false);
            }
            else
            {
                switch (inputCompression)
                {
                    case "deflate":

                        return resourceSerializer.Deserialize(type, input, inputCompression, false);

                    case "gzip":

                        return resourceSerializer.Deserialize(type, input, inputCompression, false);
                }
            }
            throw new ArgumentException("Unsupported content encoding.");
        }
    }
}
