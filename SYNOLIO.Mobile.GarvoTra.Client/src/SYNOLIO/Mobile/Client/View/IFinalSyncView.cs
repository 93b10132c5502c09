/*
 * Final sync view contract; it adds no members beyond IView.
 */
namespace SYNOLIO.Mobile.Client.View
{
    public interface IFinalSyncView : IView
    {
    }
}
