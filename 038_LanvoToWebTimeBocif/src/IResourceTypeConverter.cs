/*
 * Writes a resource to a stream and names its type and MIME type.
 */
using System;

namespace LanvoTo.WebTime.Bocif
{
    public interface IResourceTypeConverter
    {
        void Convert(Object resource, System.IO.Stream output);
        string Type { get; }
        string MimeType { get; }
    }
}
