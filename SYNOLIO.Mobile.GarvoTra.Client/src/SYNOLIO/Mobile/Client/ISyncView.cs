/*
 * Declares the sync screen's view contract, which adds no members to IView.
 */
using SYNOLIO.Mobile.Client.View;

namespace SYNOLIO.Mobile.Client
{
    public interface ISyncView : IView
    {
    }
}
