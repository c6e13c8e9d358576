using System;
using System.IO;
using LanvoTo.Bocif.Server;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Writes a resource of type R to a response stream, with Type and MimeType describing the
    /// output.
    /// </summary>
    public abstract class ResourceTypeConverter<R> : IResourceTypeConverter
    {
        private string type;
        private string mimeType;

        protected ResourceTypeConverter(string type, string mimeType)
        {
            this.type = type;
            this.mimeType = mimeType;
        }

        public string Type
        {
            get { return type; }
        }

        public string MimeType
        {
            get { return mimeType; }
        }

        public void Convert(object resource, Stream output)
        {
            // An object that is not an R throws InvalidCastException here, before the try block
            // below.
            Convert((R)resource, output);
        }

        protected virtual void Convert(R resource, Stream output)
        {
            // Any exception from building or writing the bytes is swallowed, so a failed report
            // reaches the client as empty or truncated output.
            try
            {
                byte[] buffer = Convert(resource);
                output.Write(buffer, 0, buffer.Length);
            }
            catch { }
            finally
            {
                // The output stream is always disposed here, so callers must not use it after
                // Convert returns.
                output.Dispose();
            }
        }

        protected abstract byte[] Convert(R resource);
    }
}
