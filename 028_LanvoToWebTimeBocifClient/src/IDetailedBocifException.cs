/*
 * Declares an interface whose only member is a read-only Description string.
 */
using System.Net.Http;
using System.Xml.Serialization;

namespace LanvoTo.WebTime.Bocif.Client
{
    public interface IDetailedBocifException
    {
        string Description { get; }
    }
}
