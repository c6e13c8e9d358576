/*
 * Declares a four-value deviation kind and a one-method notification display contract.
 */
namespace LanvoTo.WebTime.PersonalClient
{
    public enum DeviationType
    {
        Entry,
        Exit,
        PartDay,
        FullDay
    }

    public interface INotificationService
    {
        void DisplayNotification(string text);
    }
}
