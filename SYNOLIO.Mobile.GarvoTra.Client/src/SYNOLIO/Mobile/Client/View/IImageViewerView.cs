/*
 * Image viewer view contract; it adds no members beyond IView.
 */
namespace SYNOLIO.Mobile.Client.View
{
    public interface IImageViewerView : IView
    {
    }
}
