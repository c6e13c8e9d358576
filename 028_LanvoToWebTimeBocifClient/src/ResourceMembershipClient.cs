using System.Net.Http;

namespace LanvoTo.WebTime.Bocif.Client
{
}
