/*
 * Adds no members; it only gives IMessageBrowserView a distinct type.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IScheduleMessageBrowserView : IMessageBrowserView
    {
    }
}
