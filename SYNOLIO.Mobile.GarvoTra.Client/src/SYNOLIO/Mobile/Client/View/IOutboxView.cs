/*
 * Outbox view contract; it only inherits the entry setter from IBoxView.
 */
namespace SYNOLIO.Mobile.Client.View
{
    public interface IOutboxView : IBoxView
    {
    }
}
