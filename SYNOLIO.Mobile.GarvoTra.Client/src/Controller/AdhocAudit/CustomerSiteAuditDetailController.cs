/*
 * Drives a customer site audit detail screen. On activation it shows the site and its order items,
 * loads the site's adhoc job history on a background thread, and asks for all action entities by
 * broadcast. Each user action on an order item builds a new adhoc ContainerJobEntity from that
 * item and the site, then broadcasts a message to open the matching job editor at its summary
 * page, passing the job in a context dictionary. CustomerSite must be set before the screen
 * activates, since activation and every job builder read it.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.AdhocSearch;
using SYNOLIO.Mobile.GarvoTra.Client.Container;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity.Adhoc;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Controller.AdhocAudit
{
    public class CustomerSiteAuditDetailController : GarvoTraBaseController<ICustomerSiteAuditDetailView>
    {
        /// <summary>
        /// Cache of action entities, filled by the reply to the broadcast in OnActivated; it stays
        /// null until that reply arrives.
        /// </summary>
        private List<ActionEntity> actions;

        public CustomerSiteAuditEntity CustomerSite { get; set; }
        /// <summary>
        /// Holds the view's selected order item as read when the screen is deactivated.
        /// </summary>
        private SiteOrderItemAuditEntity selectedSiteOrderItem { get; set; }
        
        public CustomerSiteAuditDetailController(IBroadcastController broadcastController, SYNOLIO.Mobile.Client.IToaster toaster) : base(broadcastController, toaster) { }

        /// <summary>
        /// Each view event maps to one handler; the item events pass the order item the user
        /// picked, while CreateNewBin and Cancel pass nothing.
        /// </summary>
        public override void AttachView(ICustomerSiteAuditDetailView viewType)
        {
            viewType.CreateNewBin += OnCreateNewBin;
            viewType.DeliverToExisting += OnDeliverToExisting;
            viewType.RepairExisting += OnRepairExisting;
            viewType.ExchangeExisting += OnExchangeExisting;
            viewType.RemoveExisting += OnRemoveExisting;
            viewType.MoveLocation += OnMoveLocation;
            viewType.Cancel += OnCancel;
        }

        protected override void OnActivated(object sender, System.EventArgs e)
        {
            // Clearing the selection before base activation means returning from a job editor
            // starts with no item selected.
            this.View.SetSelectedSiteOrderItem(null);

            base.OnActivated(sender, e);
            this.View.SetSiteDetail(CustomerSite);
            this.View.SetSiteOrderItems(CustomerSite.GetSiteOrderItems());
            // The handler runs on the search thread created in SearchForSiteDetails, not on the
            // thread that called OnActivated.
            System.Action<IList<AdhocJobHistoryEntity>> successHandler = (historyResults) =>
            {
                this.View.SetAdhocJobHistory(historyResults);
            };
            // Returns as soon as the thread starts, so the actions request below is sent while the
            // history is still loading.
            SearchForSiteDetails(successHandler);

            // get the actions so can filter the possible action selection
            Broadcast(new GetAllEntitiesMessage<ActionEntity>(actions => this.actions = actions.ToList()));
        }

        protected override void OnDeactivated(object sender, System.EventArgs e)
        {
            base.OnDeactivated(sender, e);
            // Reads the selection after base deactivation, keeping what the user picked when
            // leaving the screen.
            selectedSiteOrderItem = this.View.GetSelectedSiteOrderItem();
        }

        /// <summary>
        /// Each item handler follows the same pattern: copy the item into a job, set the action
        /// type and description, and open that action's editor on its summary page.
        /// </summary>
        void OnExchangeExisting(SiteOrderItemAuditEntity siteOrderItem)
        {
            var newJob = BuildAdhocJobFromAuditResults(siteOrderItem);
            newJob.ActionTypeEnum = ActionType.ExchangeExisting;
            // Example: if the cached actions hold an ExchangeExisting entry with ActionId 7, the
            // job gets 7; if the cache is still null or has no such entry, the null-conditional
            // chain yields 0.
            newJob.ActionId = actions?.FirstOrDefault(p => p.ActionType == ActionEntity.ActionTypeEnum.ExchangeExisting)?.ActionId ?? 0;
            newJob.ActionDescription = strings.AdhocActionExhangeExisting;
            var contextParameters = new Dictionary<string, object>();
            contextParameters.Add("Job", newJob);
            // The "Job" and "InitialPage" keys are the same for every editor opened from this
            // screen.
            contextParameters.Add("InitialPage", "SUMMARY");

            Broadcast(new ShowControllerMessage<ExchangeContainerJobEditorController>(this, contextParameters));
        }

        void OnRepairExisting(SiteOrderItemAuditEntity siteOrderItem)
        {
            var newJob = BuildAdhocJobFromAuditResults(siteOrderItem);
            newJob.ActionTypeEnum = ActionType.RepairExisting;
            newJob.ActionDescription = strings.AdhocActionRepairExisting;
            var contextParameters = new Dictionary<string, object>();
            contextParameters.Add("Job", newJob);
            contextParameters.Add("InitialPage", "SUMMARY");

            Broadcast(new ShowControllerMessage<RepairContainerJobEditorController>(this, contextParameters));
        }
        void OnRemoveExisting(SiteOrderItemAuditEntity siteOrderItem)
        {
            var newJob = BuildAdhocJobFromAuditResults(siteOrderItem);
            newJob.ActionTypeEnum = ActionType.RemoveExisting;
            newJob.ActionDescription = strings.AdhocActionRemoveExisting;
            var contextParameters = new Dictionary<string, object>();
            contextParameters.Add("Job", newJob);
            contextParameters.Add("InitialPage", "SUMMARY");

            Broadcast(new ShowControllerMessage<RemovalContainerJobEditorController>(this, contextParameters));
        }

        void OnMoveLocation(SiteOrderItemAuditEntity siteOrderItem)
        {

        }

        /// <summary>
        /// Creating a bin has no source item, so it depends on the site's first collection order
        /// instead.
        /// </summary>
        void OnCreateNewBin()
        {
            var siteOrder = CustomerSite.GetFirstCollectionOrder();

            // Example: with SiteOrderId 0 and the service agreement restriction on, the dialog is
            // shown and nothing opens; with SiteOrderId 0 and the restriction off, the drop job is
            // still built, just without order or material data.
            if (siteOrder == null || (siteOrder.SiteOrderId <= 0 && siteOrder.CreateSiteOrderRestrictedToHavingServiceAgreement))
            {
                Broadcast(new ShowMessageDialogMessage(this, strings.CantDeliverBin, strings.CantDeliverBinMessage));
                return;
            }

            var newJob = BuildAdhocDropJobFromAuditResults();
            newJob.ActionDescription = strings.AdhocActionDrop;
            var contextParameters = new Dictionary<string, object>();
            contextParameters.Add("Job", newJob);
            contextParameters.Add("InitialPage", "SUMMARY");
            // Only the new bin's drop editor is also given the whole site, because the new bin has
            // no existing container to copy from.
            contextParameters.Add("CustomerSite", this.CustomerSite);
            
            Broadcast(new ShowControllerMessage<DropContainerJobEditorController>(this, contextParameters));
        }

        /// <summary>
        /// Uses the same drop editor as a new bin but copies the existing item's container data, so
        /// no CustomerSite entry is added.
        /// </summary>
        void OnDeliverToExisting(SiteOrderItemAuditEntity siteOrderItem)
        {
            var newJob = BuildAdhocJobFromAuditResults(siteOrderItem);
            newJob.ActionTypeEnum = ActionType.Drop;
            newJob.ActionDescription = strings.AdhocActionDrop;
            var contextParameters = new Dictionary<string, object>();
            contextParameters.Add("Job", newJob);
            contextParameters.Add("InitialPage", "SUMMARY");

            Broadcast(new ShowControllerMessage<DropContainerJobEditorController>(this, contextParameters));
        }

        void OnCancel()
        {
            // Closes the screen without creating a job.
            this.Close();
        }

        void SearchForSiteDetails(System.Action<IList<AdhocJobHistoryEntity>> callback)
        {
            // The helper is created on the calling thread with the configured result timeout in
            // hours, before the worker starts.
            AdhocSearchHelper adhocSearchHelper = new AdhocSearchHelper(this, GarvoTraConfigurationCollection.Instance.AdhocSearchResultTimeoutHours);
            // A separate below-normal-priority thread keeps the history load from holding up
            // activation.
            var searchThread = new System.Threading.Thread(() =>
            {
                try
                {
                    this.View.InitiateSearchingUI();
                    var jobHistoryResults = adhocSearchHelper.LoadAdhocJobHistory(CustomerSite.CustomerSiteId);
                    // Because this check comes after the load, a null callback ends up in the
                    // catch block and is shown as a failed search.
                    if (callback == null) throw new System.ArgumentException("callback cannot be null for correct operation", nameof(callback));
                    callback(jobHistoryResults);
                    this.View.CompleteSearchingUI();
                }
                catch (System.Exception ex)
                {
                    // Ends the searching UI on any failure, then shows the failure text followed
                    // by the exception message.
                    this.View.CompleteSearchingUI();
                    Broadcast(new ShowMessageDialogMessage(this, strings.SearchFailed, strings.SearchFailedMessage + " " + ex.Message));
                }
            })
            { Priority = System.Threading.ThreadPriority.BelowNormal };
            // Start returns at once; results reach the view only through the callback.
            searchThread.Start();
        }

        /// <summary>
        /// Create Adhoc Job from audit results
        /// </summary>
        private ContainerJobEntity BuildAdhocJobFromAuditResults(SiteOrderItemAuditEntity siteOrderItem)
        {
            // Each call makes a new GUID, so two jobs built from the same item stay distinct; a
            // missing site latitude or longitude becomes 0.
            var newJob = new ContainerJobEntity()
            {
                IsAdhoc = true,
                GUID = System.Guid.NewGuid(),
                SiteOrderItemId = siteOrderItem.SiteOrderItemId,
                ContainerId = siteOrderItem.ContainerId,
                ContainerTypeId = siteOrderItem.ContainerTypeId,
                ContainerSerialNo = siteOrderItem.SerialNo,
                ContainerTag = siteOrderItem.Tag,
                ContainerTypeDescription = siteOrderItem.ContainerType,
                SiteOrderId = siteOrderItem.SiteOrderId,
                MaterialId = siteOrderItem.MaterialId,
                MaterialDescription = siteOrderItem.Material,
                SiteName = CustomerSite.SiteName,
                CustomerSiteId = CustomerSite.CustomerSiteId,
                AuditAddress = CustomerSite.AddressLine,
                CustomerName = CustomerSite.CustomerName,
                ContactName = CustomerSite.ContactName,
                ContactOtherPhoneNumber = CustomerSite.ContactOtherPhone,
                ContactPhoneNumber = CustomerSite.ContactPhone,
                TelNo = CustomerSite.TelNo,
                Latitude = CustomerSite.Latitude ?? 0,
                Longitude = CustomerSite.Longitude ?? 0,
            };

            return newJob;
        }

        /// <summary>
        /// Create new Adhoc Job
        /// </summary>
        private ContainerJobEntity BuildAdhocDropJobFromAuditResults()
        {
            // Builds a drop job that starts from the site and its first collection order rather
            // than from an existing order item.
            var newJob = new ContainerJobEntity();


            newJob.IsAdhoc = true;
            newJob.GUID = System.Guid.NewGuid();
            newJob.ActionTypeEnum = ActionType.Drop;

            var siteOrderAuditEntity = CustomerSite.GetFirstCollectionOrder();

            // Order and material data are copied only from a saved order with a positive id;
            // otherwise the job keeps its defaults for those fields.
            if (siteOrderAuditEntity != null && siteOrderAuditEntity.SiteOrderId > 0)
            {

                newJob.SiteOrderId = siteOrderAuditEntity.SiteOrderId;

                newJob.MaterialId = siteOrderAuditEntity.MaterialId;
                newJob.MaterialDescription = siteOrderAuditEntity.Material;

                // A container type id of 0 or less is not copied, leaving the job's default value.
                if (siteOrderAuditEntity.ContainerTypeId > 0)
                {
                    newJob.ContainerTypeId = siteOrderAuditEntity.ContainerTypeId;
                }
            }
            // Site and contact fields are copied on every path, whether or not an order was found.
            newJob.CustomerSiteId = CustomerSite.CustomerSiteId;
            newJob.SiteName = CustomerSite.SiteName;
            newJob.AuditAddress = CustomerSite.AddressLine;
            newJob.CustomerName = CustomerSite.CustomerName;
            newJob.ContactName = CustomerSite.ContactName;
            newJob.ContactOtherPhoneNumber = CustomerSite.ContactOtherPhone;
            newJob.ContactPhoneNumber = CustomerSite.ContactPhone;
            newJob.TelNo = CustomerSite.TelNo;
            // Same 0 fallback for missing coordinates as in BuildAdhocJobFromAuditResults.
            newJob.Latitude = CustomerSite.Latitude.HasValue ? CustomerSite.Latitude.Value : 0;
            newJob.Longitude = CustomerSite.Longitude.HasValue ? CustomerSite.Longitude.Value : 0;

            return newJob;
        }
    }
}
