/*
 * Requests turn-by-turn navigation using the same options type as the location view agent; the
 * callback takes no arguments.
 */
namespace SYNOLIO.Mobile.Client.Request.Map
{
    public interface ITurnByTurnNavigationRequestAgent : IRequestAgent<NavigationRequest>
    {
        void RequestNavigation(object owner, NavigationRequestOptions options, Action callBack);
    }
}
