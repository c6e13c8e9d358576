/*
 * Declares an interface whose only member is a read-only SessionId string.
 */
namespace LanvoTo.WebTime.Bocif.Client
{
	public interface ISessionProvider 
	{
		string SessionId { get; }
	}
}
