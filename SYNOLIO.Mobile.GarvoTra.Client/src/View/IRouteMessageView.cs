/*
 * Adds no members; it only gives IMessageView a distinct type.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IRouteMessageView : IMessageView
    {
    }
}
