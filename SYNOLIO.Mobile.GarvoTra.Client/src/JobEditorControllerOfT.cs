/*
 * Drives a job editing screen over a view of type ViewType by reacting to the view's events and
 * sending broadcast messages whose callbacks update the view or the job. On first activation it
 * loads the vehicle-checks setting, builds the terms-and-conditions helper and opens the page
 * named by InitialPage. On each activation it snapshots the on-site times and driver notes,
 * reloads photos and no-signature reasons, and listens for app data refreshes until deactivation.
 * Cancel restores the snapshot and closes; the base Save only corrects an end time that falls past
 * midnight. A data refresh closes the editor when the job is no longer stored locally or has moved
 * to another schedule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Broadcast.Image;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request.Image;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Broadcast.Notification;
using System.IO;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    /// <summary>
    /// Signature and no-signature reason edits change Job directly and are not reverted by
    /// OnCancel; only the three snapshot fields are.
    /// </summary>
    public abstract class JobEditorController<ViewType> : GarvoTraBaseController<ViewType>
        where ViewType : IJobEditorView
    {
        /// <summary>
        /// These values are compared against InitialPage in OnFirstActivated; a value matching none
        /// of them activates no page at all.
        /// </summary>
        public const string Page_Job = "SUMMARY";
        public const string Page_Images = "IMAGES";
        public const string Page_CustomerSignature = "CUSTOMER_SIGNATURE";
        public const string Page_DriverSignature = "DRIVER_SIGNATURE";

        /// <summary>
        /// Filled in OnActivated and written back to Job in OnCancel, so Job must be set before the
        /// controller is activated.
        /// </summary>
        private DateTime? _originalJobStartTime;
        private DateTime? _originalJobEndTime;
        private string _originalDriverNotes;
        /// <summary>
        /// Stays null until OnFirstActivated, so both terms-and-conditions getters depend on first
        /// activation having run.
        /// </summary>
        private TermsAndConditionsHelper termsAndConditionsHelper;

        public string InitialPage { get; set; }
        public JobEntity Job { get; set; }
        public bool IsJobDocketPrintingEnabled { get; set; }
        /// <summary>
        /// Written asynchronously by UpdateVehicleChecksEnabled and stays false unless a parsable
        /// configuration value sets it.
        /// </summary>
        protected bool vehicleChecksEnabled;

        /// <summary>
        /// Holds the same items handed to the view, including the leading placeholder when any
        /// reasons exist, and is rebuilt on every refresh.
        /// </summary>
        private List<ReasonEntity> NoSignatureReasons { get; set; }

        protected JobEditorController(IBroadcastController broadcastController, IToaster toaster)
            : base(broadcastController, toaster)
        {
            InitialPage = Page_Job;
            NoSignatureReasons = new List<ReasonEntity>();
        }

        public override void AttachView(ViewType viewType)
        {
            viewType.Cancel += OnCancel;
            viewType.Save += OnSave;
            viewType.TakePhoto += OnTakePhoto;
            viewType.CaptureCustomerSignature += OnCaptureCustomerSignature;
            viewType.CaptureDriverSignature += OnCaptureDriverSignature;
            viewType.NoCustomerSignatureReasonSelected += OnNoCustomerSignatureReasonSelected;
            viewType.NoDriverSignatureReasonSelected += OnNoDriverSignatureReasonSelected;
            viewType.DeletePhoto += OnDeletePhoto;
        }

        protected override void OnFirstActivated(object sender, EventArgs e)
        {
            base.OnFirstActivated(sender, e);

            UpdateVehicleChecksEnabled();

            // Must exist before either signature capture runs, because the getters call into it
            // without a null check.
            termsAndConditionsHelper = new TermsAndConditionsHelper(this);

            if (InitialPage == Page_Job)
            {
                View.ActivateJobPage();
            }
            else if (InitialPage == Page_Images)
            {
                View.ActivateImagesPage();
            }
            else if (InitialPage == Page_CustomerSignature)
            {
                View.ActivateCustomerSignaturePage();
            }
            else if (InitialPage == Page_DriverSignature)
            {
                View.ActivateDriverSignaturePage();
            }

            RefreshNoSignatureReasons();
        }

        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);

            // Taken on every activation, so after returning from another screen a cancel restores
            // the values as they were at the latest activation, not at first opening.
            _originalJobStartTime = Job.TimeInCustomerSite;
            _originalJobEndTime = Job.TimeOutCustomerSite;
            _originalDriverNotes = Job.DriverNotes;

            View.SetJob(Job);
            RefreshPhotos(SetPhotoRequestType.Load);
            RefreshNoSignatureReasons();

            // Paired with the removal in OnDeactivated so removed-job checks only run while this
            // editor is active.
            ApplicationManager.Instance.AppDataRefreshed += OnAppDataRefreshed;
        }

        protected override void OnDeactivated(object sender, EventArgs e)
        {
            ApplicationManager.Instance.AppDataRefreshed -= OnAppDataRefreshed;

            base.OnDeactivated(sender, e);
        }

        protected virtual void OnCancel()
        {
            Job.TimeInCustomerSite = _originalJobStartTime;
            Job.TimeOutCustomerSite = _originalJobEndTime;
            Job.DriverNotes = _originalDriverNotes;

            Close();
        }

        /// <summary>
        /// The base does nothing but adjust the end time; it neither closes the screen nor stores
        /// the job.
        /// </summary>
        protected virtual void OnSave()
        {
            // When TimeOutCustomerSite is earlier than TimeInCustomerSite, it falls on the next day. So, adding 24 hours.
            if (Job.TimeInCustomerSite != null && Job.TimeOutCustomerSite != null && Job.TimeInCustomerSite > Job.TimeOutCustomerSite)
            {
                // Both times must be set. For example, in 22:00 and out 01:30 on the same date
                // becomes out 01:30 on the next date. Afterwards out is later than in, so saving
                // again adds no second day.
                Job.TimeOutCustomerSite = Job.TimeOutCustomerSite?.AddDays(1);
            }
        }

        protected virtual void OnTakePhoto()
        {
            // Low quality is the default; the configuration flag is the only thing that raises it
            // to High.
            TakePhotoRequest.CameraCaptureQuality cameraCaptureQuality = TakePhotoRequest.CameraCaptureQuality.VeryLow;
            if (GarvoTraConfigurationCollection.Instance.IsHighQualityImageCaptureEnabled)
            {
                cameraCaptureQuality = TakePhotoRequest.CameraCaptureQuality.High;
            }
            // The job's type and id tie the photo to this job. The callback ignores the returned
            // photo and reloads the whole list, tagging it as a capture.
            Broadcast(new TakePhotoMessage(this, Job.GetType(), Job.GetId(), (photo) =>
            {
                RefreshPhotos(SetPhotoRequestType.Capture);
            }, cameraCaptureQuality));
        }

        protected virtual void OnDeletePhoto(ImageFile photo)
        {
            try
            {
                // A failure while sending the delete is reported as a notification instead of
                // reaching the view; the list is reloaded only through the callback.
                Broadcast(new DeleteFileMessage(photo, () =>
                {
                    RefreshPhotos(SetPhotoRequestType.Delete);
                }));
            }
            catch (Exception ex)
            {
                Broadcast(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage(ex, "OnDeletePhoto"));
            }
        }

        protected virtual void OnCaptureCustomerSignature()
        {
            string termsAndConditions;
            // Without terms and conditions an error dialog is shown and no capture screen opens.
            if (!GetCustomerTermsAndConditions(out termsAndConditions))
            {
                Broadcast(new ShowMessageDialogMessage(this,
                    Resources.strings.Error,
                    Resources.strings.TermsAndConditionsNotAvailable));
                return;
            }

            // The job details go in as a single-item list next to the terms text.
            Dictionary<string, object> state = new Dictionary<string, object>()
            {
                { "SigningForDetails", new List<string>(){ Job.Details } },
                { "TermsAndConditions", termsAndConditions }
            };

            Broadcast(new ShowControllerMessage<SignatureCaptureController>(this, state, false, null, (s, e) =>
            {
                // Only a byte array result is used, so any other result leaves the job unchanged.
                // Clearing the reason id keeps a captured signature and a no-signature reason from
                // being set together.
                if (e.ControllerResult != null && e.ControllerResult is byte[])
                {
                    byte[] customerSignature = (byte[])e.ControllerResult;
                    Job.CustomerSignatureNotCapturedReasonId = null;
                    Job.CustomerSignature = customerSignature;
                    View.SetJob(Job);
                }
            }));
        }

        protected virtual void OnCaptureDriverSignature()
        {
            string termsAndConditions;
            if (!GetDriverTermsAndConditions(out termsAndConditions))
            {
                Broadcast(new ShowMessageDialogMessage(this,
                    Resources.strings.Error,
                    Resources.strings.TermsAndConditionsNotAvailable));
                return;
            }

            Dictionary<string, object> state = new Dictionary<string, object>()
            {
                { "SigningForDetails", new List<string>(){ Job.Details } },
                { "TermsAndConditions", termsAndConditions }
            };

            // Mirrors the customer flow but uses the driver terms and the driver signature fields.
            Broadcast(new ShowControllerMessage<SignatureCaptureController>(this, state, false, null, (s, e) =>
            {
                if (e.ControllerResult != null && e.ControllerResult is byte[])
                {
                    byte[] driverSignature = (byte[])e.ControllerResult;
                    Job.DriverSignatureNotCapturedReasonId = null;
                    Job.DriverSignature = driverSignature;
                    View.SetJob(Job);
                }
            }));
        }

        protected void OnNoCustomerSignatureReasonSelected(ReasonEntity selectedReason)
        {
            // A null reason or the reason already stored is ignored, so the view is not refreshed
            // needlessly. The captured signature is left as it is.
            if (selectedReason != null && Job.CustomerSignatureNotCapturedReasonId != selectedReason.GetId())
            {
                Job.CustomerSignatureNotCapturedReasonId = selectedReason.GetId();
                View.SetJob(Job);
            }
        }

        protected void OnNoDriverSignatureReasonSelected(ReasonEntity selectedReason)
        {
            if (selectedReason != null && Job.DriverSignatureNotCapturedReasonId != selectedReason.GetId())
            {
                Job.DriverSignatureNotCapturedReasonId = selectedReason.GetId();
                View.SetJob(Job);
            }
        }

        /// <summary>
        /// Only collection and container jobs are checked; for any other job type a refresh does
        /// nothing. The two branches differ only in entity type.
        /// </summary>
        private void OnAppDataRefreshed(object sender, EventArgs e)
        {
            if (Job is CollectionJobEntity)
            {
                // Starts empty, so a null or empty result counts as the job having been removed
                // and closes the editor.
                List<int> jobIds = new List<int>();

                Broadcast(new GetAllEntitiesMessage<CollectionJobEntity>(jobs =>
                {
                    if (jobs != null && jobs.Count > 0)
                    {
                        jobIds = jobs.Select(j => j.JobId).ToList();
                    }

                    if (!jobIds.Contains(Job.JobId))
                    {
                        // The job was removed for whatever reason in the ERP.
                        Close();
                        Toaster.ShowToast(Resources.strings.JobRemovedByERP, IToastDuration.Short, IToastType.Info);
                        return;
                    }

                    // jobs is non-null here because an empty id list would already have returned
                    // above.
                    CollectionJobEntity collectionJob = jobs.FirstOrDefault(j => j.JobId == Job.JobId);
                    if (collectionJob != null)
                    {
                        // For example, if the stored job now has schedule 7 while the edited job
                        // has 5, the editor closes and shows a toast.
                        if (!collectionJob.ScheduleId.Equals(Job.ScheduleId))
                        {
                            // The job was removed from the schedule it belongs to while it was being edited.
                            Close();
                            Toaster.ShowToast(Resources.strings.JobRemovedFromScheduleByERP, IToastDuration.Short, IToastType.Info);
                        }
                    }
                }));
            }
            else if (Job is ContainerJobEntity)
            {
                List<int> jobIds = new List<int>();

                Broadcast(new GetAllEntitiesMessage<ContainerJobEntity>(jobs =>
                {
                    if (jobs != null && jobs.Count > 0)
                    {
                        jobIds = jobs.Select(j => j.JobId).ToList();
                    }

                    if (!jobIds.Contains(Job.JobId))
                    {
                        // The job was removed for whatever reason in the ERP.
                        Close();
                        Toaster.ShowToast(Resources.strings.JobRemovedByERP, IToastDuration.Short, IToastType.Info);
                        return;
                    }

                    ContainerJobEntity containerJob = jobs.FirstOrDefault(j => j.JobId == Job.JobId);
                    if (containerJob != null)
                    {
                        if (!containerJob.ScheduleId.Equals(Job.ScheduleId))
                        {
                            // The job was removed from the schedule it belongs to while it was being edited.
                            Close();
                            Toaster.ShowToast(Resources.strings.JobRemovedFromScheduleByERP, IToastDuration.Short, IToastType.Info);
                        }
                    }
                }));
            }
        }

        private void RefreshPhotos(SetPhotoRequestType setPhotoRequestType)
        {
            try
            {
                // Photos are looked up by the job type's name plus the job id, matching how they
                // are filed for this job.
                ImageFile image = new ImageFile(Job.GetType().Name, Job.JobId);
                Broadcast(new LoadFileMessage<ImageFile>(image, images =>
                {
                    View.SetPhotos(images, setPhotoRequestType);
                }, true));
            }
            catch (Exception ex)
            {
                // A missing directory is ignored without a message; any other failure is broadcast
                // with the job id.
                if (!(ex is DirectoryNotFoundException))
                {
                    Broadcast(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage(
                        string.Format(Resources.strings.FailedToRefreshPhotosForItem, Job.JobId),
                        ex));
                }
            }
        }

        private void RefreshNoSignatureReasons()
        {
            // Runs on both first and later activations, so the list is rebuilt each time the
            // editor becomes active.
            ReasonHelper.GetReasons(this, ReasonCategoryEnum.NoSignature, 0, noSignatureReasons =>
            {
                NoSignatureReasons.Clear();

                // The placeholder, with id and priority -1, is inserted at index 0 only when real
                // reasons exist; an empty list gets no placeholder.
                if (noSignatureReasons != null && noSignatureReasons.Count > 0)
                {
                    // Add the 'Select Reason' item
                    ReasonEntity item = new ReasonEntity()
                    {
                        ReasonId = -1,
                        Priority = -1,
                        Description = Resources.strings.SelectReason
                    };

                    noSignatureReasons.Insert(0, item);
                }

                NoSignatureReasons.AddRange(noSignatureReasons);
                View.SetNoSignatureReasons(noSignatureReasons);
            });
        }

        /// <summary>
        /// Virtual so a subclass can supply the terms differently; a false result makes the capture
        /// handlers show an error instead.
        /// </summary>
        protected virtual bool GetCustomerTermsAndConditions(out string termsAndConditions)
        {
            return termsAndConditionsHelper.GetTermsAndConditions(Job.CustomerTermsAndConditionsId, out termsAndConditions);
        }

        protected virtual bool GetDriverTermsAndConditions(out string termsAndConditions)
        {
            return termsAndConditionsHelper.GetTermsAndConditions(Job.DriverTermsAndConditionsId, out termsAndConditions);
        }

        private void UpdateVehicleChecksEnabled()
        {
            Broadcast(new GetAllEntitiesMessage<SystemConfigurationEntity>(true, sysconfigs =>
            {
                foreach (var config in sysconfigs)
                {
                    // The first entry with this name and a non-empty value decides the setting.
                    if (config.Name == SystemConfigurationEntity.Key_EnableVehicleChecks && !string.IsNullOrEmpty(config.Value))
                    {
                        bool EnableVehicleChecks;
                        // Boolean.TryParse accepts "true" or "False" in any case; a value such as
                        // "yes" stops the search and leaves the flag unchanged.
                        if (!Boolean.TryParse(config.Value, out EnableVehicleChecks))
                            break;
                        vehicleChecksEnabled = EnableVehicleChecks;
                        break;
                    }
                }
            }));
        }
    }
}
