/*
 * Drives a container job editor view. It loads lookup lists (container types, repair reasons,
 * actions, materials and payment types) through broadcast messages and their callbacks, keeps the
 * user's selections across activations, writes them into the job and saves, completes or cancels
 * it. A copy of the job taken at initialisation lets a cancel restore a scheduled job, while a
 * cancelled ad hoc job is deleted instead. Tags come from the shared tag-read helper when no
 * Bluetooth reader type is configured, or otherwise from a Bluetooth RFID reader that each
 * activation rebuilds along with a background thread that checks the connection every ten seconds
 * and reconnects. Deactivation and closing signal that thread to stop and disconnect, and
 * subclasses decide how a tag or serial number is shown in the view.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.Container
{
    using SYNOLIO.Broadcast;
    using SYNOLIO.Mobile.GarvoTra.Client.AdhocSearch;
    using SYNOLIO.Mobile.GarvoTra.Client.Container.View;
    using SYNOLIO.Mobile.GarvoTra.Client.Resources;
    using SYNOLIO.Mobile.GarvoTra.Client.Util;
    using SYNOLIO.Mobile.GarvoTra.Entity;
    using SYNOLIO.Mobile.GarvoTra.Entity.Adhoc;
    using SYNOLIO.Mobile.Broadcast.Notification;
    using SYNOLIO.Mobile.Client;
    using SYNOLIO.Mobile.Client.Broadcast.Bluetooth;
    using SYNOLIO.Mobile.Client.Broadcast.Dialog;
    using SYNOLIO.Mobile.Client.Broadcast.Entity;
    using SYNOLIO.Mobile.Client.Broadcast.IO;
    using SYNOLIO.Mobile.Client.Controller;
    using SYNOLIO.Mobile.Client.IO;
    using SYNOLIO.Mobile.Client.RFID;
    using SYNOLIO.Mobile.Client.RFID.ArmReader;
    using SYNOLIO.Mobile.Client.RFID.TSLReader;
    using SYNOLIO.Mobile.Entity;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;

    /// <summary>
    /// provides container job editor controller implementation.
    /// </summary>
    public abstract class ContainerJobEditorController<ViewType> : JobEditorController<ViewType> where ViewType : IContainerJobEditorView
    {
        /// <summary>
        /// Source of tag reads when the Bluetooth reader type is None. OnActivated subscribes
        /// OnSetTagView to it and OnDeactivated unsubscribes under the same condition, so each
        /// activation holds one subscription.
        /// </summary>
        private readonly ITagReadHelper tagReadHelper;

        /// <summary>
        /// UTC time of the last tag the Bluetooth reader reported. Starting at MinValue puts the
        /// first read outside the 700 ms window in InitRFIDReader, so the first tag is always
        /// shown.
        /// </summary>
        private DateTime _lastTagDate = DateTime.MinValue;
        /// <summary>
        /// Built anew by InitRFIDReader on each activation. InitBluetoothConnection feeds it raw
        /// Bluetooth bytes, and it raises decoded tags and outgoing data through its two events.
        /// </summary>
        private IRFIDReader _rfidReader;
        /// <summary>
        /// Stop flag read by the polling loop. StartBluetoothConnectionThread clears it, so on its
        /// own it cannot end a thread that sleeps through a restart; the thread identity check in
        /// the loop covers that case.
        /// </summary>
        private bool _killBluetoothConnectionThread;
        /// <summary>
        /// The polling thread most recently started. An older thread that is no longer this one
        /// leaves its loop at its next check.
        /// </summary>
        private volatile Thread _bluetoothConnectionThread;
        /// <summary>
        /// Last tag the reader reported, compared with the next read to detect two different tags
        /// in quick succession.
        /// </summary>
        private string _lastTag;
        /// <summary>
        /// True while the multiple-tags dialog is open, so repeated conflicting reads raise it only
        /// once. The dialog's close action sets it back to false.
        /// </summary>
        private bool _multipleTagErrorDialogVisible;

        protected ContainerJobEditorController(IBroadcastController broadcastController, ITagReadHelper tagReadHelper, IToaster toaster) : base(
            broadcastController, toaster)
        {
            this.tagReadHelper = tagReadHelper;

            // The lookup lists are created empty so refresh callbacks can Clear them, and the
            // FirstOrDefault lookups work even before any refresh has filled them.
            this.ContainerTypes = new List<ContainerTypeEntity>();
            this.RepairReasons = new List<ReasonEntity>();
            this.Actions = new List<ActionEntity>();
            this.Materials = new List<MaterialEntity>();
        }

        #region properties

        /// <summary>
        /// Gets the container job for edit.
        /// </summary>
        protected ContainerJobEntity ContainerJob
        {
            // The as cast yields null when Job holds another entity type. The setter writes
            // straight through to Job.
            get => Job as ContainerJobEntity;
            set => Job = value;
        }

        protected List<ContainerTypeEntity> ContainerTypes { get; set; }

        /// <summary>
        /// Selections live in these properties while the view is inactive. OnFirstActivated fills
        /// them from the job's ids, OnDeactivated and ParseAndValidateJob read them back from the
        /// view, and OnActivated pushes them into the view again.
        /// </summary>
        protected ContainerTypeEntity SelectedContainerType { get; set; }

        /// <summary>
        /// Snapshot taken in OnInitialised and used by OnCancel to undo edits on a scheduled job.
        /// </summary>
        protected ContainerJobEntity OriginalContainerJob { get; set; }

        protected List<ReasonEntity> RepairReasons { get; private set; }

        protected ReasonEntity SelectedRepairReason { get; private set; }

        protected List<ActionEntity> Actions { get; set; }

        protected ActionEntity SelectedAction { get; private set; }

        protected List<MaterialEntity> Materials { get; set; }

        protected MaterialEntity SelectedMaterial { get; set; }

        #endregion

        public override void AttachView(ViewType viewType)
        {
            base.AttachView(viewType);

            // Attach complete event.
            viewType.Complete += this.OnComplete;
            // A barcode scan becomes the serial number through the subclass, and a location
            // request stores the current position as the job's actioned location.
            viewType.BarcodeScanComplete += this.OnBarcodeScanComplete;
            viewType.UpdateActionedJobLocation += this.OnUpdateActionedJobLocation;
        }

        protected abstract void SetViewTag(string tag);

        protected abstract void SetViewSerialNumber(string serialNumber);
        
        /// <summary>
        /// Handles initialised event.
        /// </summary>
        protected override void OnInitialised(object sender, EventArgs e)
        {
            base.OnInitialised(sender, e);

            // Kept in a delegate so the same copy step can run either immediately or from the save
            // callback below.
            Action takeCopyAction = () =>
                                    {
                                        // Take a copy of the original container job incase job editor is cancelled.
                                        this.OriginalContainerJob = new ContainerJobEntity();
                                        // A new entity receives a copy of the fields, so later
                                        // edits to ContainerJob leave the copy untouched. OnCancel
                                        // uses it to restore a scheduled job.
                                        this.OriginalContainerJob.OverwriteWith(this.ContainerJob);
                                    };

            // An ad hoc job is saved first, and the copy is taken in the save's callback. OnCancel
            // deletes an ad hoc job rather than restoring this copy.
            if (ContainerJob.IsAdhoc)
            {
                Broadcast(new SaveEntityMessage<ContainerJobEntity>(ContainerJob,
                                                                    () =>
                                                                    {
                                                                        takeCopyAction();
                                                                    }, null));
            }
            else
            {
                // A scheduled job is copied at once, with no save.
                takeCopyAction();
            }
        }

        /// <summary>
        /// Handles first activated event.
        /// </summary>
        protected override void OnFirstActivated(object sender, EventArgs e)
        {
            base.OnFirstActivated(sender, e);

            // Refresh repair reasons and select relevant one.
            RefreshRepairReasons();
            // The match is taken from whatever RepairReasons holds when this line runs. If no
            // entry has the job's id, the selection stays at its default. Actions, materials and
            // container types below follow the same pattern.
            SelectedRepairReason =
                RepairReasons.FirstOrDefault(r => r.ReasonId == this.ContainerJob.RepairReasonId);

            // Refresh actions and select relevant one.
            RefreshActions();
            SelectedAction = Actions.FirstOrDefault(a => a.ActionId == ContainerJob.ActionId);

            // Refresh materials and select relevant one.
            RefreshMaterials();
            SelectedMaterial = Materials.FirstOrDefault(m => m.MaterialId == ContainerJob.MaterialId);

            // Refresh containerTypes list and select relevant one.
            RefreshContainerTypes();
            SelectedContainerType = this.ContainerTypes.FirstOrDefault(ct => ct.ContainerTypeId == this.ContainerJob.ContainerTypeId);           

            // Refesh payment types
            RefreshPaymentTypes();

            // Enable bluetooth.
            if (GarvoTraConfigurationCollection.Instance.BluetoothRFIDDeviceType ==
                GarvoTraConfigurationCollection.BluetoothRFIDDeviceTypes.SerialUpTo6000 || 
                GarvoTraConfigurationCollection.Instance.BluetoothRFIDDeviceType == 
                GarvoTraConfigurationCollection.BluetoothRFIDDeviceTypes.TSL)
            {
                // Bluetooth is enabled only on first activation, for either supported reader type,
                // whether or not a device name is configured. Connecting happens in OnActivated.
                this.Broadcast(new EnableBluetoothMessage(this));
            }
        }

        /// <summary>
        /// Handles activated event
        /// </summary>
        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);

            // Refresh repair reasons and set in the view.
            RefreshRepairReasons();
            // Each refresh hands the view a new list, and the stored selection is then set on it
            // again.
            View.SetSelectedRepairReason(SelectedRepairReason);

            // Refresh actions and select relevant one.
            RefreshActions();
            View.SetSelectedAction(SelectedAction);

            // Refresh materials and select relevant one
            RefreshMaterials();
            View.SetSelectedMaterial(SelectedMaterial);

            // Refresh containerTypes list and select relevant one.
            RefreshContainerTypes();
            View.SetSelectedContainerType(SelectedContainerType);

            // Refresh payment types
            RefreshPaymentTypes();

            // Connect to the bluetooth RFID reader if one is configured.
            if (!string.IsNullOrEmpty(GarvoTraConfigurationCollection.Instance.BluetoothRFIDDevice))
            {
                if (GarvoTraConfigurationCollection.Instance.BluetoothRFIDDeviceType == 
                    GarvoTraConfigurationCollection.BluetoothRFIDDeviceTypes.SerialUpTo6000 || 
                    GarvoTraConfigurationCollection.Instance.BluetoothRFIDDeviceType == 
                    GarvoTraConfigurationCollection.BluetoothRFIDDeviceTypes.TSL)
                {
                    // Restart sequence: signal the old polling thread to stop, ask to disconnect
                    // any live connection, pause, build a new reader, then start a new polling
                    // thread. The old thread may still be asleep. It exits on waking because it is
                    // no longer the current thread field.
                    this.KillBluetoothConnectionThread();
                    this.KillBluetoothConnection();

                    // Blocks the calling thread for half a second between the disconnect request
                    // and building the new reader.
                    Thread.Sleep(500);
                    this.InitRFIDReader();

                    // The new thread asks for the connection state on its first pass, so a missing
                    // connection is attempted right after activation.
                    this.StartBluetoothConnectionThread();
                }
            }

            // Only bind to tag read event if no bluetooth RFID reader is used.
            if (GarvoTraConfigurationCollection.Instance.BluetoothRFIDDeviceType == GarvoTraConfigurationCollection.BluetoothRFIDDeviceTypes.None)
            {
                // Pairs with the unsubscribe in OnDeactivated, which uses the same condition.
                this.tagReadHelper.TagRead += this.OnSetTagView;
            }
        }

        /// <summary>
        /// Handles deactivated event
        /// </summary>
        protected override void OnDeactivated(object sender, EventArgs e)
        {
            // Ensure selections are stored before deactivating.
            this.SelectedContainerType = View.GetSelectedContainerType();
            // The view's current choices overwrite the stored ones, so OnActivated can restore
            // them after the lists are refreshed.
            this.SelectedRepairReason = View.GetSelectedRepairReason();
            this.SelectedAction = View.GetSelectedAction();
            this.SelectedMaterial = View.GetSelectedMaterial();

            // This only sets a flag, so the polling thread ends at its next check, up to ten
            // seconds later.
            KillBluetoothConnectionThread();
            this.KillBluetoothConnection();

            // Unbind from tag read event
            if (GarvoTraConfigurationCollection.Instance.BluetoothRFIDDeviceType == GarvoTraConfigurationCollection.BluetoothRFIDDeviceTypes.None)
            {
                this.tagReadHelper.TagRead -= this.OnSetTagView;
            }

            // base runs last, after the view selections have been read and the connection
            // released.
            base.OnDeactivated(sender, e);
        }

        /// <summary>
        /// Handles on cancel event
        /// </summary>
        protected override void OnCancel()
        {
            // An ad hoc job was saved in OnInitialised, so cancelling removes it and its image
            // file instead of restoring the copy.
            if (ContainerJob.IsAdhoc)
            {
                // The image file is identified by the entity's type name and id.
                var imageFile = new ImageFile(ContainerJob.GetType().Name, ContainerJob.GetId());
                try
                {
                    // A missing image directory is ignored so that the entity delete below still
                    // runs.
                    Broadcast(new DeleteFileMessage(imageFile));
                }
                catch(DirectoryNotFoundException)
                {
                    // Do nothing. For now this is ok.
                }
                Broadcast(new DeleteEntityMessage<ContainerJobEntity>(ContainerJob, deleteContainer: false));
            }
            else
            {
                // Restore the original job.
                this.ContainerJob.OverwriteWith(this.OriginalContainerJob);
            }

            // base.OnCancel runs after the job has been deleted or restored.
            base.OnCancel();
        }

        /// <summary>
        /// Handles closed event.
        /// </summary>
        protected override void OnClosed(object sender, EventArgs e)
        {
            // Unbind from device.
            this.KillBluetoothConnectionThread();
            // Same release pair as in OnDeactivated. The flag is set and a disconnect is requested
            // if a connection is live.
            this.KillBluetoothConnection();

            base.OnClosed(sender, e);
        }

        /// <summary>
        /// Handles complete event.
        /// </summary>
        protected virtual void OnComplete()
        {
            // If validation fails, the job is left unsaved and CanCompleteJob has already shown
            // the reason.
            if (this.CanCompleteJob())
            {
                // Set the actioned location if not already set.
                if (this.ContainerJob.HasValidActionedLocation == false && LocationManager.HasValidLocation())
                {
                    // An actioned location already on the job is kept. A new one is added only
                    // when it is missing and a valid fix exists.
                    this.SetActionedLocation();
                }

                // Set job timestamp.
                this.ContainerJob.QueuedByDriverTimestamp = DateTime.Now;

                // Save.
                Broadcast(new SaveEntityMessage<ContainerJobEntity>(this.ContainerJob, () =>
                                                                                       {
                                                                                           // Runs after the save. An ad hoc job is recorded for
                                                                                           // ad hoc search and marked complete, and every job
                                                                                           // then closes the editor.
                                                                                           if (ContainerJob.IsAdhoc)
                                                                                           {
                                                                                               var searchHelper =
                                                                                                   new AdhocSearchHelper(
                                                                                                       this,
                                                                                                       GarvoTraConfigurationCollection
                                                                                                           .Instance
                                                                                                           .AdhocSearchResultTimeoutHours);
                                                                                               // The history entry copies the job's site, container
                                                                                               // type text, serial numbers and tags, and is stamped
                                                                                               // with local time.
                                                                                               var adhocJobHistory = new AdhocJobHistoryEntity
                                                                                                                     {
                                                                                                                         CustomerSiteId = ContainerJob.CustomerSiteId,
                                                                                                                         ContainerType = this.ContainerJob.ContainerTypeDescription
                                                                                                                         ,
                                                                                                                         DeliveredSerialNo = ContainerJob.DeliveredSerialNo
                                                                                                                         ,
                                                                                                                         RemovedSerialNo =
                                                                                                                             ContainerJob.RemovedSerialNo,
                                                                                                                         DeliveredTag =
                                                                                                                             this.ContainerJob.DeliveredTag,
                                                                                                                         RemovedTag = ContainerJob.RemovedTag,
                                                                                                                         When = DateTime.Now
                                                                                                                     };
                                                                                               // Material and action descriptions are looked up by
                                                                                               // id in the loaded lists. When no entry matches,
                                                                                               // that field is left unset.
                                                                                               var result =
                                                                                                   this.Materials.FirstOrDefault(m => m.MaterialId == ContainerJob.MaterialId);
                                                                                               if (result != null)
                                                                                               {
                                                                                                   adhocJobHistory.Material = result.Description;
                                                                                               }
                                                                                               var actionResult =
                                                                                                   this.Actions.FirstOrDefault(a => a.ActionId == ContainerJob.ActionId);
                                                                                               if (actionResult!=null)
                                                                                               {
                                                                                                   adhocJobHistory.Action = actionResult.Description;
                                                                                               }
                                                                                               // The pending history entry is saved before the job
                                                                                               // is marked complete.
                                                                                               searchHelper.SavePendingAdhocJob(adhocJobHistory);
                                                                                               Broadcast(new CompleteEntityMessage<ContainerJobEntity>(ContainerJob));
                                                                                           }
                                                                                           // Closing happens only when the save invokes this
                                                                                           // callback, not right after the broadcast.
                                                                                           this.Close();
                                                                                       }));
            }
        }

        /// <summary>
        /// Handles on save event
        /// </summary>
        protected override void OnSave()
        {
            // base.OnSave runs before validation, so it runs even when validation fails.
            base.OnSave();

            if (this.ParseAndValidateJob())
            {
                // Saves with an empty callback and closes through OnSaved straight after the
                // broadcast. This differs from OnComplete, which closes from the callback.
                this.Broadcast(new SaveEntityMessage<ContainerJobEntity>(this.ContainerJob, () => { }));

                this.OnSaved();
            }
        }

        /// <summary>
        /// Runs every check and returns false if any fails. Tag and serial checks only show a toast
        /// and carry on, while a missing signature shows a dialog and returns at once.
        /// </summary>
        private bool CanCompleteJob()
        {
            // The initial true is replaced by ParseAndValidateJob's result, and the later checks
            // can only turn it to false.
            var result = true;

            // Handle standard editor validation.
            result = this.ParseAndValidateJob();

            // Handle container editor specific validation.
            var tagNotPresent = string.IsNullOrEmpty(this.ContainerJob.DeliveredTag) &&
                                string.IsNullOrEmpty(this.ContainerJob.DeliveredSerialNo);
            // tagNotPresent is true when the delivered tag and the delivered serial are both
            // empty. serialNotPresent is the same test for the removed tag and the removed serial.
            var serialNotPresent = string.IsNullOrEmpty(this.ContainerJob.RemovedTag) &&
                                   string.IsNullOrEmpty(this.ContainerJob.RemovedSerialNo);
            // The side that must be identified depends on the action type. Delivery needs the
            // delivered side, collection and asset transfer need the removed side, and
            // delivery-and-collection needs both. Repair, installation and any other type need
            // neither.
            switch (this.ContainerJob.ActionTypeEnum)
            {
                case ActionType.Delivery:
                    if (tagNotPresent == true)
                    {
                        this.Toaster.ShowToast(strings.ContainerTagOrSerialRequired, IToastDuration.Long, IToastType.Warning);
                        result = false;
                    }
                    break;
                case ActionType.Collection:
                case ActionType.TransferAssetNo:
                    if (serialNotPresent == true)
                    {
                        this.Toaster.ShowToast(strings.ContainerTagOrSerialRequired, IToastDuration.Long, IToastType.Warning);
                        result = false;
                    }
                    break;
                case ActionType.DeliveryAndCollection:
                    if ((tagNotPresent == true) || (serialNotPresent == true))
                    {
                        this.Toaster.ShowToast(strings.ContainerTagOrSerialRequired, IToastDuration.Long, IToastType.Warning);
                        result = false;
                    }
                    break;
            }

            // Handle signatures.
            if (this.ContainerJob.IsCustomerSignatureRequired == true)
            {
                // Passes when both the signature and the signer's name are captured, or when a
                // no-signature reason is captured. For example, a signature without a name and no
                // reason fails, while no signature but a reason passes.
                if ((this.ContainerJob.IsCustomerSignatureCaptured && this.ContainerJob.IsCustomerSignatureNameCaptured) == false &&
                    this.ContainerJob.IsCustomerNoSignatureReasonCaptured == false)
                {
                    // Show a dialog to inform driver that customer signature is required.
                    Broadcast(new ShowMessageDialogMessage(this, strings.SignatureRequired_Title_Customer, strings.SignatureRequired_Text));
                    // Returning here skips the driver check, so at most one signature dialog
                    // appears per attempt.
                    return false;
                }
            }

            if (this.ContainerJob.IsDriverSignatureRequired == true)
            {
                if ((this.ContainerJob.IsDriverSignatureCaptured && this.ContainerJob.IsDriverSignatureNameCaptured) == false &&
                    this.ContainerJob.IsDriverNoSignatureReasonCaptured == false)
                {
                    // Show a dialog to inform driver that driver signature is required.
                    Broadcast(new ShowMessageDialogMessage(this, strings.SignatureRequired_Title_Driver, strings.SignatureRequired_Text));
                    return false;
                }
            }

            // Reached only when both signature checks passed or were not required.
            return result;
        }

        /// <summary>
        /// Copies the view's selections into the job and fails with a dialog only when a container
        /// type is missing, or, for an ad hoc job, an action is missing. Fields written before a
        /// later failure stay written on the job.
        /// </summary>
        private bool ParseAndValidateJob()
        {
            // Get selected container type.
            this.SelectedContainerType = View.GetSelectedContainerType();
            // Nothing is written to the job when no container type is selected.
            if (this.SelectedContainerType == null)
            {
                this.Broadcast(new ShowMessageDialogMessage(this, strings.Invalid, strings.PleaseSelectContainerType));
                return false;
            }

            // Set the container job container type.
            this.ContainerJob.ContainerTypeId = this.SelectedContainerType.ContainerTypeId;
            this.ContainerJob.ContainerTypeDescription = this.SelectedContainerType.Description;

            // Get selected repair reason
            this.SelectedRepairReason = View.GetSelectedRepairReason();
            // A repair reason is optional. With none selected, the job keeps its previous reason
            // id and text.
            if (this.SelectedRepairReason != null)
            {
                this.ContainerJob.RepairReasonId = this.SelectedRepairReason.ReasonId;
                this.ContainerJob.RepairReason = this.SelectedRepairReason.Description;
            }

            // Handle ad hoc selections.
            if (this.ContainerJob.IsAdhoc)
            {
                // Get selected action
                this.SelectedAction = View.GetSelectedAction();
                // Only ad hoc jobs take their action from the view; a scheduled job keeps its own.
                if (this.SelectedAction == null)
                {
                    this.Broadcast(new ShowMessageDialogMessage(this, strings.Invalid, strings.PleaseSelectAction));
                    return false;
                }
                this.ContainerJob.ActionId = this.SelectedAction.ActionId;
                this.ContainerJob.ActionDescription = this.SelectedAction.Description;

                // Material is read only for an ad hoc delivery and, like the repair reason, is
                // optional.
                if (this.ContainerJob.ActionTypeEnum == ActionType.Delivery)
                {
                    // Get selected material
                    this.SelectedMaterial = View.GetSelectedMaterial();
                    if (this.SelectedMaterial != null)
                    {
                        this.ContainerJob.MaterialDescription = this.SelectedMaterial.Description;
                        this.ContainerJob.MaterialId = this.SelectedMaterial.MaterialId;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Handles OnSaved event.
        /// </summary>
        protected virtual void OnSaved()
        {
            // Close the editor.
            this.Close();
        }

        /// <summary>
        /// Overridable. The callback rebuilds ContainerTypes and hands that same list to the view.
        /// </summary>
        protected virtual void RefreshContainerTypes()
        {
            // Refresh container types
            this.Broadcast(new GetAllEntitiesMessage<ContainerTypeEntity>(containerTypes =>
                                                                          {
                                                                              this.ContainerTypes.Clear();
                                                                              // With service type filters on, only types offered
                                                                              // for collection are listed. In both branches, types
                                                                              // flagged HideFromTopLevel are dropped.
                                                                              if (GarvoTraConfigurationCollection
                                                                                  .Instance
                                                                                  .ContainerTypeServiceTypeFiltersEnabled == true)
                                                                              {
                                                                                  // Get container types which allow a service of collection.
                                                                                  this.ContainerTypes.AddRange(
                                                                                      containerTypes.Where(
                                                                                          ct => ct.HideFromTopLevel == false && ct.ServiceIsCollection == true));
                                                                              }
                                                                              else
                                                                              {
                                                                                  // Get container types which don't have the top level flag set.
                                                                                  this.ContainerTypes.AddRange(
                                                                                      containerTypes.Where(
                                                                                          ct => ct.HideFromTopLevel == false));
                                                                              }
                                                                              // The view receives the ContainerTypes list object
                                                                              // itself.
                                                                              this.View.SetContainerTypes(
                                                                                  this.ContainerTypes);
                                                                          }));
        }

        /// <summary>
        /// Offers only actions whose type matches the job's action type, sorted by description. A
        /// job action type outside the six cases throws inside the callback.
        /// </summary>
        private void RefreshActions()
        {
            // Actions is cleared and refilled in the callback, so ActionId lookups elsewhere, such
            // as in OnComplete, see only the filtered set.
            Broadcast(new GetAllEntitiesMessage<ActionEntity>(actions =>
                                                              {
                                                                  this.Actions.Clear();

                                                                  var filteredActions = new List<ActionEntity>();
                                                                  // Each case keeps the actions whose
                                                                  // ActionEntity.ActionTypeEnum value has the same
                                                                  // name as the job's action type.
                                                                  switch (ContainerJob.ActionTypeEnum)
                                                                  {
                                                                      case ActionType.Delivery:
                                                                          filteredActions.AddRange(
                                                                              actions.Where(
                                                                                  a =>
                                                                                      a.ActionType ==
                                                                                      ActionEntity
                                                                                          .ActionTypeEnum
                                                                                          .Delivery));
                                                                          break;
                                                                      case ActionType.Collection:
                                                                          filteredActions.AddRange(
                                                                              actions.Where(
                                                                                  a =>
                                                                                      a.ActionType ==
                                                                                      ActionEntity
                                                                                          .ActionTypeEnum
                                                                                          .Collection));
                                                                          break;
                                                                      case ActionType.TransferAssetNo:
                                                                          filteredActions.AddRange(
                                                                              actions.Where(
                                                                                  a =>
                                                                                      a.ActionType ==
                                                                                      ActionEntity
                                                                                          .ActionTypeEnum
                                                                                          .TransferAssetNo));
                                                                          break;
                                                                      case ActionType.DeliveryAndCollection:
                                                                          filteredActions.AddRange(
                                                                              actions.Where(
                                                                                  a =>
                                                                                      a.ActionType ==
                                                                                      ActionEntity
                                                                                          .ActionTypeEnum
                                                                                          .DeliveryAndCollection));
                                                                          break;
                                                                      case ActionType.Repair:
                                                                          filteredActions.AddRange(
                                                                              actions.Where(
                                                                                  a =>
                                                                                      a.ActionType ==
                                                                                      ActionEntity
                                                                                          .ActionTypeEnum
                                                                                          .Repair));
                                                                          break;
                                                                      case ActionType.Installation:
                                                                          filteredActions.AddRange(
                                                                              actions.Where(
                                                                                  a =>
                                                                                      a.ActionType ==
                                                                                      ActionEntity
                                                                                          .ActionTypeEnum
                                                                                          .Installation));
                                                                          break;
                                                                      default:
                                                                          // Thrown after Actions was cleared and before it is
                                                                          // refilled, so Actions is left empty.
                                                                          throw new Exception(
                                                                              $"Unsupported ActionType for ContainerJob {ContainerJob.JobId}");
                                                                  }

                                                                  // Ensure actions are ordered by description.
                                                                  filteredActions = filteredActions.OrderBy(a => a.Description).ToList();

                                                                  this.Actions.AddRange(filteredActions);
                                                                  // The view gets the sorted local list, and Actions
                                                                  // holds the same entities in the same order.
                                                                  this.View.SetActions(filteredActions);
                                                              }));
        }

        /// <summary>
        /// Builds a reader for the configured type and wires its two events. Outgoing data goes out
        /// as a Bluetooth write, and decoded tags pass through a conflict filter to the view.
        /// OnActivated calls it only when the type is one of the two handled here.
        /// </summary>
        private void InitRFIDReader()
        {
            // Initialize RFID reader based on user config.
            Action<byte[]> sendData = data =>
                                       {
                                           // The write result is ignored.
                                           this.Broadcast(new BluetoothWriteMessage(this, data,
                                                                                    success => { }));
                                       };

            Action<string> tagRead = tag =>
            {
                // A read is a conflict when a different tag arrived no more than 700 ms earlier.
                // Example: tag A at 0 ms, then B at 400 ms, raises the dialog and clears the tag.
                // A followed by A within 700 ms just shows A twice. A, then B at 900 ms, shows B.
                if (_lastTagDate >= DateTime.UtcNow.AddMilliseconds(-700) && _lastTag != null && _lastTag != tag)
                {
                    // While the dialog is open, further conflicts are dropped without touching the
                    // view.
                    if (!_multipleTagErrorDialogVisible)
                    {
                        // Show an error to allow user to confirm that more than one tag has been scanned;
                        Action action = () => { _multipleTagErrorDialogVisible = false; };
                        var message = string.Format(strings.ErrorMultipleTagsScanned, _lastTag, tag);
                        this.Broadcast(new ShowMessageDialogMessage(this, strings.Error, message, true, action, true));
                        _multipleTagErrorDialogVisible = true;
                        // Clearing the shown tag means neither conflicting tag is kept. This call
                        // also plays the read sound.
                        this.OnSetTagView(this, string.Empty);
                    }
                }
                else
                {
                    this.OnSetTagView(this, tag);
                }

                // Updated on every read, including conflicts and reads dropped while the dialog is
                // open, so the window is always measured from the latest tag.
                _lastTag = tag;
                _lastTagDate = DateTime.UtcNow;
            };

            if (GarvoTraConfigurationCollection.Instance.BluetoothRFIDDeviceType ==
                GarvoTraConfigurationCollection.BluetoothRFIDDeviceTypes.SerialUpTo6000)
            {
                // The serial reader takes its tag formatting options straight from configuration.
                this._rfidReader = new ArmReader(this, GarvoTraConfigurationCollection.Instance.ChangeFdxToBdeStandard,
                                     GarvoTraConfigurationCollection.Instance.StripLeading00,
                                     GarvoTraConfigurationCollection.Instance.ReverseNibbleOrder,
                                     GarvoTraConfigurationCollection.Instance.TruncateTagToLength,
                                     GarvoTraConfigurationCollection.Instance.ConvertTagToDecimal,
                                     GarvoTraConfigurationCollection.Instance.ChangeNibbleBitOrder);
            }
            else if (GarvoTraConfigurationCollection.Instance.BluetoothRFIDDeviceType ==
                     GarvoTraConfigurationCollection.BluetoothRFIDDeviceTypes.TSL)
            {
                this._rfidReader = new TSLReader(this);
            }

            // Subscribed on the new instance only; each activation replaces the field with a new
            // reader.
            this._rfidReader.SendData += sendData;
            this._rfidReader.TagRead += tagRead;
        }

        /// <summary>
        /// Connects to the configured device by name when Bluetooth is on and routes received bytes
        /// into the current reader. When Bluetooth is off, it posts a notification instead.
        /// </summary>
        private void InitBluetoothConnection()
        {
            var deviceName = GarvoTraConfigurationCollection.Instance.BluetoothRFIDDevice;
            // Only null is rejected here. OnActivated starts polling only when the name is not
            // empty.
            if (deviceName == null)
            {
                // Show error here that no bluetooth reader has been configured.
                this.Broadcast(
                    new NotificationMessage(string.Format(strings.ErrorNoBluetoothRFIDReaderConfigured), null));
                return;
            }

            this.Broadcast(new BluetoothEnabledMessage(this, enabled =>
                                                             {
                                                                 if (enabled == true)
                                                                 {
                                                                     // Receive data received event.
                                                                     Action<byte[]> onDataReceived = data =>
                                                                                                     {
                                                                                                         // The field is read when data arrives, so bytes go
                                                                                                         // to whichever reader the latest activation built.
                                                                                                         if (this._rfidReader != null)
                                                                                                         {
                                                                                                             this._rfidReader.ProcessReceivedData(data);
                                                                                                         }
                                                                                                     };

                                                                     // Connect bluetooth connection.
                                                                     Action<bool> connectResponse = isConnected =>
                                                                     {
                                                                     };

                                                                     // The connect result is ignored. The polling thread
                                                                     // notices a failed connection at its next check and
                                                                     // tries again.
                                                                     this.Broadcast(
                                                                        new BluetoothConnectMessage(this, null, deviceName,
                                                                                                     connectResponse,
                                                                                                     onDataReceived));
                                                                 }
                                                                 else
                                                                 {
                                                                     // Show error here that Bluetooth is not enabled.
                                                                     this.Broadcast(
                                                                         new NotificationMessage(
                                                                             string.Format(
                                                                                 strings.BluetoothNotEnabled), null));
                                                                 }
                                                             }));
        }

        private void StartBluetoothConnectionThread()
        {
            // Cleared first so the new loop's first check passes.
            this._killBluetoothConnectionThread = false;

            var thread = new Thread(() => this.CheckBluetoothConnectionThread());
            // Marked as a background thread so it does not keep the process alive.
            thread.IsBackground = true;
            // Assigned before Start so the loop's identity check matches this thread from its
            // first pass, and any older thread fails that check and exits.
            this._bluetoothConnectionThread = thread;
            thread.Start();
        }

        private void CheckBluetoothConnectionThread()
        {
            // Runs until the stop flag is set or a newer thread has replaced this one in the
            // field.
            while (this._killBluetoothConnectionThread == false && this._bluetoothConnectionThread == Thread.CurrentThread)
            {
                try
                {
                    // Each pass asks for the connection state and reconnects from the callback
                    // when the device is not connected.
                    this.Broadcast(new BluetoothConnectedMessage(this,
                                                                 isConnected =>
                                                                 {
                                                                     if (isConnected == false)
                                                                     {
                                                                         this.InitBluetoothConnection();
                                                                     }
                                                                 }));
                }
                catch (Exception e)
                {
                    // The exception is reported as a notification, and the loop carries on to the
                    // next pass.
                    this.Broadcast(new NotificationMessage(e, "CheckBluetoothConnectionThread", null));
                }

                // The sleep comes after the check, so a stop request takes effect up to ten
                // seconds later.
                Thread.Sleep(10000); // 10 second
            }
        }

        /// <summary>
        /// Asks for the connection state and disconnects only when connected. The reader and the
        /// polling flag are left as they are.
        /// </summary>
        private void KillBluetoothConnection()
        {
            // Unsubscribe from bluetooth connection event.
            Broadcast(new BluetoothConnectedMessage(this, isConnected =>
                                                          {
                                                              if (isConnected == true)
                                                              {
                                                                  // Disconnect if we're connected.
                                                                  Broadcast(
                                                                      new BluetoothDisconnectMessage(this));
                                                              }
                                                          }));
        }

        /// <summary>
        /// Only sets the flag and does not wait for the thread, which finishes its current sleep
        /// before it exits. A later StartBluetoothConnectionThread clears the flag again.
        /// </summary>
        public void KillBluetoothConnectionThread()
        {
            this._killBluetoothConnectionThread = true;
        }

        /// <summary>
        /// Called on both first and every later activation, so the list is refetched each time the
        /// editor becomes active.
        /// </summary>
        private void RefreshRepairReasons()
        {
            // Get all repair reasons.
            ReasonHelper.GetReasons(this, ReasonCategoryEnum.Repair,
                0, repairReasons =>
                                                                       {
                                                                           // The list is replaced wholesale in the callback,
                                                                           // and the view receives that same list object.
                                                                           this.RepairReasons.Clear();
                                                                           this.RepairReasons.AddRange(repairReasons);
                                                                           this.View.SetRepairReasons(
                                                                               this.RepairReasons);
                                                                       });
        }

        /// <summary>
        /// Overridable. Unlike RefreshActions, it keeps every material the helper returns.
        /// </summary>
        protected virtual void RefreshMaterials()
        {
            // Get all materials
            MaterialHelper.GetMaterials(this, false, false, materials =>
            {
                this.Materials.Clear();
                this.Materials.AddRange(materials);
                // The view receives the helper's result, and Materials holds the same entities.
                this.View.SetMaterials(materials);
            });
        }

        public void OnBarcodeScanComplete(string barcode)
        {
            // Goes through the subclass, which decides which serial field the barcode fills.
            this.SetViewSerialNumber(barcode);
        }

        /// <summary>
        /// Shared target for the tag-read helper's event and for the Bluetooth reader's filtered
        /// reads. An empty tag from the conflict path still plays the sound.
        /// </summary>
        private void OnSetTagView(object sender, string tag)
        {
            this.SetViewTag(tag);

            // Play a sanity chime hooray!
            this.View.PlayTagReadSoundNotification();
        }

        public void OnUpdateActionedJobLocation()
        {
            // Overwrites any actioned location already on the job, unlike OnComplete, which only
            // fills a missing one.
            this.SetActionedLocation();
        }

        private void SetActionedLocation()
        {
            // Without a valid location, the job's actioned coordinates are left as they were.
            if (LocationManager.HasValidLocation())
            {
                this.ContainerJob.ActionedLatitude = LocationManager.GetCurrentLocation().Location.Latitude;
                this.ContainerJob.ActionedLongitude = LocationManager.GetCurrentLocation().Location.Longitude;
            }
        }

        /// <summary>
        /// Payment types go straight to the view. No list is kept and no selection is made here.
        /// </summary>
        private void RefreshPaymentTypes()
        {
            // Get payment types.
            PaymentTypeHelper.GetPaymentTypes(this, false, false, paymentTypes =>
            {
                // Set payment types
                this.View.SetPaymentTypes(paymentTypes);
            });
        }
    }
}
