
/*
 * A service reporting completed-of-total progress per session, plus a notification callback
 * delegate.
 */
namespace LanvoTo.WebTime.Bocif
{
	public interface INotificationService
	{
		void NotifyProgress(string sessionId, int completed, int total);
	}

	public delegate void NotificationHandler(NotificationEventArgs args, object state);
}
