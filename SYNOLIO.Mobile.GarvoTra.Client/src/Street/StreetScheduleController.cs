/*
 * Opens schedule jobs in the matching editor and starts new orders from the street schedule view.
 * OpenJob first reads the selected job from the attached view. For a non-null job it sets the
 * start time and saves an InProgress status. It then builds a dictionary of named entities and
 * broadcasts a ShowControllerMessage for the editor chosen by the job's class and action type.
 * Attaching a view also subscribes to its NewOrder event, which opens the customer site location
 * browser.
 */
using System;
using System.Collections.Generic;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Street.View;
using SYNOLIO.Mobile.GarvoTra.Collection;
using SYNOLIO.Mobile.GarvoTra.Client.Container;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Controller;

namespace SYNOLIO.Mobile.GarvoTra.Client.Street
{
    public class StreetScheduleController : ScheduleController<IStreetScheduleView>
    {
        public StreetScheduleController(IBroadcastController broadcastController, IToaster toaster) : base(broadcastController, toaster)
        {
        }

        public override void AttachView(IStreetScheduleView viewType)
        {
            // The base attach runs first, so View is set before the NewOrder handler is wired.
            base.AttachView(viewType);
            viewType.NewOrder += OnNewOrder;
        }

        protected override void OpenJob(JobEntity job, string initialPage)
        {
            // SelectedJob is refreshed from the view even when the job passed in is null.
            SelectedJob = View.GetSelectedJob();
            if (job == null) return;
            SetJobStartTime(job);
            SaveJobStatus(job, DeviceWorkStatusEntity.DeviceWorkItemStatusType.InProgress);
            var entities = new Dictionary<string, object>();
            // Container jobs carry the "Job" and "InitialPage" keys, and the editor is picked by
            // ActionTypeEnum.
            if (job is ContainerJobEntity)
            {
                entities.Add("Job", job);
                entities.Add("InitialPage", initialPage);
                var containerJob = job as ContainerJobEntity;
                switch (containerJob.ActionTypeEnum)
                {
                    case ActionType.Drop:
                        Broadcast(new ShowControllerMessage<DropContainerJobEditorController>(this, entities));
                        break;
                    case ActionType.Removal:
                        Broadcast(new ShowControllerMessage<RemovalContainerJobEditorController>(this, entities));
                        break;
                    case ActionType.Exchange:
                        Broadcast(new ShowControllerMessage<ExchangeContainerJobEditorController>(this, entities));
                        break;
                    case ActionType.Repair:
                        Broadcast(new ShowControllerMessage<RepairContainerJobEditorController>(this, entities));
                        break;
                    case ActionType.Installation:
                        // Only the installation editor gets the MobileJobDocketPrinting flag.
                        entities.Add("IsJobDocketPrintingEnabled", MobileJobDocketPrinting);
                        Broadcast(new ShowControllerMessage<InstallationContainerJobEditorController>(this, entities));
                        break;
                    default:
                        // Any other container action type throws with the job id, after the status
                        // has already been saved.
                        throw new Exception($"Unsupported ActionType for ContainerJob {containerJob.JobId}");
                }
            }
            else if (job.ActionTypeEnum == ActionType.FlexiblePrePricedCollection)
            {
                // Flexible pre-priced collections use a "CollectionJob" key and a "CurrentTab"
                // value instead of "InitialPage".
                entities.Add("CollectionJob", job);
                // The comparison is exact and case-sensitive: "IMAGES" gives "images", while
                // "images", null or any other value gives "details".
                if (initialPage == "IMAGES")
                {
                    entities.Add("CurrentTab", "images");
                }
                else
                {
                    entities.Add("CurrentTab", "details");
                }
                Broadcast(new ShowControllerMessage<FlexiblePrePricedJobEditorController>(this, entities));
            }
            else
            {
                // Every remaining job type goes to the generic street job editor with the same
                // keys as container jobs.
                entities.Add("Job", job);
                entities.Add("InitialPage", initialPage);
                Broadcast(new ShowControllerMessage<StreetJobEditorController>(this, entities));
            }
        }

        private void OnNewOrder()
        {
            var entities = new Dictionary<string, object>
            {
                {"IsStartNewOrder",true}
            };
            // The message names the controller by Type, and "IsStartNewOrder" set to true asks the
            // browser to begin a new order.
            Broadcast(new ShowControllerMessage(this, typeof(CustomerSiteLocationBrowserController), entities));
        }

    }

}
