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
            // Any exception from building or writing the bytes propagates to the caller, so a
            // failed report is not mistaken for a successful one.
            try
            {
                byte[] buffer = Convert(resource);
                output.Write(buffer, 0, buffer.Length);
            }
            catch { throw; }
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
