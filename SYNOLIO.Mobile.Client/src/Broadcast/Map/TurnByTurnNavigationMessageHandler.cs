/*
 * Converts a TurnByTurnNavigationMessage into a NavigationRequest and places it with the request
 * manager under the turn-by-turn agent interface. The request is built from the message's options,
 * owner and callback, plus the BroadcastController.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Map;

namespace SYNOLIO.Mobile.Client.Broadcast.Map
{
    public class TurnByTurnNavigationMessageHandler : BroadcastMessageHandler<TurnByTurnNavigationMessage>
    {
        private readonly IRequestManager requestManager;

        public TurnByTurnNavigationMessageHandler(IRequestManager requestManager)
        {
            this.requestManager = requestManager;
        }


        public override void HandleBroadcastMessage(TurnByTurnNavigationMessage message)
        {
            // Each branch builds an identical NavigationRequest; OwnerType only selects the branch
            // and, like OwnerId, is not forwarded.
            if (message.OwnerType != null)
            {
                requestManager.PlaceRequest<ITurnByTurnNavigationRequestAgent>(new NavigationRequest(BroadcastController, message.NavigationRequestOptions, message.Owner, message.RequestFulfilled));
            }
            else
            {
                requestManager.PlaceRequest<ITurnByTurnNavigationRequestAgent>(new NavigationRequest(BroadcastController, message.NavigationRequestOptions, message.Owner, message.RequestFulfilled));
            }
        }
    }
}
