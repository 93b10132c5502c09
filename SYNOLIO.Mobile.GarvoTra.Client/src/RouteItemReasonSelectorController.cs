/*
 * Drives a reason picker for a route item, adding photo capture and a photo rule to the base
 * reason selector. On activation it builds a PhotoHandler, shows the route item and loads its
 * photos, then requests all WorkItemActionBarButtonEntity records and keeps them in a list.
 * Fetched reasons are narrowed to the route's allowed reject reasons and, when RejectReasonId is
 * set and present, to that one reason, then deduplicated and sent to the view. Choosing a reason
 * checks the view's photo count against those buttons before setting CloseResult and closing. View
 * photo events are forwarded to the PhotoHandler, which exists only once OnActivated has run.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.Request.Dialog;
using SYNOLIO.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public class RouteItemReasonSelectorController : ReasonSelectorController<IRouteItemReasonSelectorView>
    {
        private bool isPhotoCaptured = false;
        private PhotoHandler photoHandler;

        /// <summary>
        /// Filled by the broadcast callback in OnActivated and read in OnSelectReason to find which
        /// reasons may proceed without a photo.
        /// </summary>
        private readonly List<WorkItemActionBarButtonEntity> WorkItemActionBarButtons = new List<WorkItemActionBarButtonEntity>();

        public RouteItemReasonSelectorController(IBroadcastController broadcastController, IToaster toaster) : base(broadcastController, toaster) { }

        /// <summary>
        /// Declared with new, so code reading RouteItem through the base type gets the base
        /// property, not this one.
        /// </summary>
        public new IRouteItemEntity RouteItem { get; set; }

        public override void AttachView(IRouteItemReasonSelectorView viewType)
        {
            base.AttachView(viewType);

            viewType.TakePhoto += OnTakePhoto;
            viewType.DeletePhoto += OnDeletePhoto;
        }

        protected override async void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);

            // A fresh handler is built on each activation, even when RouteItem is null, so the
            // photo event handlers always have one after activation.
            photoHandler = new PhotoHandler(this, View, RouteItem, LocationManager, GarvoTraConfigurationCollection.Instance, ApplicationManager.Instance);
            if (RouteItem != null)
            {
                View.SetRouteItem(RouteItem);
                await photoHandler.RefreshPhotos(SetPhotoRequestType.Load);
            }

            // Cleared before the new request so a repeated activation does not append duplicate
            // buttons.
            WorkItemActionBarButtons.Clear();

            Broadcast(new GetAllEntitiesMessage<WorkItemActionBarButtonEntity>((IList<WorkItemActionBarButtonEntity> workItemActionBarButtons) => {
                // A null or empty result leaves the list empty, so every ordinary reason without a
                // photo then gets the mandatory message.
                if (workItemActionBarButtons != null && workItemActionBarButtons.Any())
                {
                    WorkItemActionBarButtons.AddRange(workItemActionBarButtons);
                }
            }));
        }

        protected override async Task GetReasonsAndSendToView()
        {
            List<ReasonEntity> reasons = await ReasonHelper.GetReasonsAsync(SYNOLIO.Mobile.Client.ApplicationManager.Instance.EntityManager, ReasonCategory, this.CompanyOutletId);

            // With no reasons or no RouteItem the view is never given a reason list.
            if (reasons != null && reasons.Count > 0 && RouteItem != null)
            {
                Broadcast(new GetEntityByIdMessage<CollectionRouteEntity>(RouteItem.RouteId, false, (route) =>
                {
                    // A null or empty allowed list means no filtering; for example reasons 1, 2, 3
                    // with allowed [2, 3] leave 2 and 3.
                    if (route != null && route.AllowedRejectReasons != null && route.AllowedRejectReasons.Count > 0)
                    {
                        reasons = reasons.Where(x => route.AllowedRejectReasons.Contains(x.ReasonId)).ToList();
                    }

                    if (reasons != null)
                    {
                        if (RejectReasonId.HasValue && reasons.Count > 0)
                        {
                            // If RejectReasonId is 5 and no reason has id 5, the list is kept as
                            // is rather than emptied.
                            if (reasons.Where(r => r.ReasonId == RejectReasonId.Value).Any())
                            {
                                reasons = reasons.Where(r => r.ReasonId == RejectReasonId.Value).ToList(); //if a specific rejection type is selected, only that rejection option is offered for the stop item
                            }
                        }
                    }

                    if (reasons != null)
                    {
                        // Keeps the first entry per ReasonId, so ids [4, 4, 7] become [4, 7].
                        View.SetReasons(reasons.GroupBy(i => i.ReasonId).Select(g => g.First()).ToList());
                    }
                }));
            }
        }

        protected override void OnSelectReason(ReasonEntity reason)
        {
            // The photo check uses the view's current photos, not the isPhotoCaptured field.
            bool photoCaptured = View.photos.Count > 0;

            //If this selection is not a depot rejection reason but normal one
            if (!RejectReasonId.HasValue)
            {
                //If there is no captured photo
                if (!photoCaptured)
                {
                    // Without a photo, a reason may proceed only after confirmation, and only if
                    // some button has TakePhoto set and its RejectReasonId equals this reason's
                    // id.
                    if (!WorkItemActionBarButtons.Where(b => b.TakePhoto && b.RejectReasonId.HasValue).Select(b => b.RejectReasonId.Value).ToList().Contains(reason.ReasonId))
                    {
                        View.ShowMandatoryMessage();
                    }
                    else
                    {
                        Broadcast(new ShowChoiceDialogMessage(this, strings.AreYouSure, strings.AreYouSure_ProceedWithoutImage, false, (choice) =>
                        {
                            // Any answer other than Yes leaves the selector open with nothing
                            // chosen.
                            if (choice == DialogChoice.Yes)
                            {
                                OnReasonSelectedAndPhotoTaken(reason);
                            }
                        }, true));
                    }
                }
                else
                {
                    // there is already photo captured in view 
                    OnReasonSelectedAndPhotoTaken(reason);
                }
            }
            else // if it is for depot rejection reason
            {
                // if photo captured then only submit reason or ask for photo capture
                if (photoCaptured)
                {
                    OnReasonSelectedAndPhotoTaken(reason);
                    isPhotoCaptured = false;
                }
                else
                {
                    View.ShowMandatoryMessage();
                }
            }
        }

        private void OnReasonSelectedAndPhotoTaken(ReasonEntity reason)
        {
            // A null reason or an id of zero or less closes with a placeholder ReasonId 0, so
            // CloseResult is never null.
            if (reason != null && reason.ReasonId > 0)
            {
                CloseResult = reason;
            }
            else
            {
                CloseResult = new ReasonEntity() { ReasonId = 0 };
            }
            Close();
        }

        private async Task OnTakePhoto(ImageFile photoForDeletion)
        {
            await photoHandler.OnTakePhoto(photoForDeletion);
        }

        private async Task OnDeletePhoto(ImageFile photo)
        {
            await photoHandler.OnDeletePhoto(photo);
        }

    }
}
