/*
 * Lets the user pick an event type and opens the matching editor controller for the owner given by
 * OwnerType and OwnerId. The view's Select and Cancel events drive it. A selection maps the type
 * to a controller class and broadcasts a request to show that class, with the owner as arguments.
 * Cancel closes this controller, and a type with no mapping broadcasts a notification instead.
 */
using System;
using System.Collections.Generic;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public class EventTypeSelectorController : GarvoTraBaseController<IEventTypeSelectorView>
    {
        public EntityOwnerType OwnerType { get; set; }
        public int OwnerId { get; set; }

        public EventTypeSelectorController(IBroadcastController broadcastController, IToaster toaster) : base(broadcastController, toaster)
        {
        }

        public override void AttachView(IEventTypeSelectorView viewType)
        {
            viewType.Select += OnSelect;
            viewType.Cancel += OnCancel;
        }

        private void OnSelect(EventType eventType)
        {
            // The owner values are read when the user selects, not at construction, so they can be
            // set any time before a selection.
            var arguments = new Dictionary<string, object>
            {
                {"OwnerType", OwnerType},
                {"OwnerId", OwnerId},
            };

            Type controllerType;
            switch (eventType)
            {
                case EventType.Travel:
                    controllerType = typeof(TravelTimeController);
                    break;
                case EventType.Refuel:
                    controllerType = typeof(RefuelEventController);
                    break;
                case EventType.Disposal:
                    controllerType = typeof(DisposalTripController);
                    break;
                case EventType.Misc:
                    controllerType = typeof(MiscTimeSinkController);
                    break;
                case EventType.Blockage:
                    controllerType = typeof(RoadBlockageController);
                    break;
                // Any enum value not listed here leaves the type null and ends in the notification
                // below rather than a show request.
                default:
                    controllerType = null;
                    break;
            }

            if (controllerType == null)
            {
                Broadcast(new NotificationMessage(strings.UnexpectedEventTypeSelected, true));
                return;
            }

            // This controller is passed along as the source of the show request.
            Broadcast(
                new ShowControllerMessage(
                    this,
                    controllerType,
                    arguments
                )
            );
        }

        private void OnCancel()
        {
            Close();
        }
    }
}
