using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Controller;
using System;
using Android.Content;
using SYNOLIO.Broadcast;

namespace SYNOLIO.Mobile.Client.Android.Request.Controller
{
    /// <summary>
    /// Asks the shared logic, through a broadcast, for the view type of a controller, then starts
    /// that view as an activity.
    /// </summary>
    public class ShowControllerRequestAgent : RequestAgent<ShowControllerRequest>, IShowControllerRequestAgent
    {
        public ShowControllerRequestAgent(IBroadcastController broadcastController, IRequestManager requestManager) : base(broadcastController, requestManager)
        {
        }

        public void ShowController(object owner, int requestId, Type controllerType)
        {
            // Act on the owner if its context is of type Android context
            var context = owner as global::Android.App.Activity;

            // Retrieve the controller View Type
            Broadcast(new GetControllerViewTypeMessage(controllerType, (viewType) =>
            {
                // Fire the intent to start the controller activity
                var intent = new Intent(global::Android.App.Application.Context, viewType);

                // The started activity finds its request under this key.
                intent.PutExtra(MobileActivity.RequestIdExtra, requestId);

                // Starting an activity from the application context requires NewTask. Android
                // throws without it.
                if (context == null)
                {
                    intent.AddFlags(ActivityFlags.NewTask);
                    global::Android.App.Application.Context.StartActivity(intent);
                }
                else
                {
                    context.StartActivity(intent);
                }
            }
            ));
        }
    }
}
