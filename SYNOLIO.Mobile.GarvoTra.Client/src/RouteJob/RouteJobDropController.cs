/*
 * Drives the drop screen of a route job, recording what was delivered against the job's delivery
 * container work item. On activation it looks up that item and keeps it in deliveredContainer,
 * which the tag, serial, notes and type handlers then edit in place. Because of this, the view
 * events wired in AttachView depend on OnActivated having run first. A changed tag or serial
 * number stamps the delivery time in UTC and, when asset tracking by serial or tag is on, the
 * actual location, and then records that the job was actioned.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Models;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast;

namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob;

public class RouteJobDropController : RouteJobController<IRouteJobDropView>
    {
        private ContainerWorkEntity deliveredContainer;
        /// <summary>
        /// Tag state shared by ApplyScannerTag and HandleTagChanged, so a scanner read and a typed
        /// tag go through the same model.
        /// </summary>
        private readonly TagModel deliveredTagModel = new TagModel();

        public RouteJobDropController(IBroadcastController broadcastController, IApplicationManager applicationManager, IMobileConfiguration mobileConfiguration,
            IBluetoothConfiguration bluetoothConfiguration, ITagReadHelper tagReadHelper, IAsyncBroadcaster asyncBroadcaster, ISystemConfigurationProvider systemConfigurationProvider, 
            IToaster toaster, ISettingsService settingsService) 
            : base(broadcastController, applicationManager, mobileConfiguration, bluetoothConfiguration, tagReadHelper, asyncBroadcaster, systemConfigurationProvider, toaster, settingsService)
        {
        }

        public override void AttachView(IRouteJobDropView viewType)
        {
            // Base wiring runs before the drop-specific subscriptions below are added.
            base.AttachView(viewType);

            // deliveredTag changed
            viewType.DeliveredTagChanged += OnDeliveredTagChanged;
            // DeliveredSerialNumberChanged changed
            viewType.DeliveredSerialNumberChanged += OnDeliveredSerialNumberChanged;
            // deliveredContainerNotesChanged changed
            viewType.DeliveredContainerNotesChanged += OnDeliveredContainerNotesChanged;
            // deliveredContainerType changed
            viewType.DeliveredContainerTypeChanged += OnDeliveredContainerTypeChanged;
        }

        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);

            // Re-read on each activation, so the handlers edit the delivery work item of the
            // current RouteJob and not one from an earlier job.
            deliveredContainer = RouteJob.GetContainerWorkItem(ContainerWorkEntity.ContainerWorkType.DeliveryContainerWork);
        }

        protected override void SetTag(string tag)
        {
            // Scanner input is routed through the shared model and container, with the view
            // setters passed in to show the tag and its hint.
            ApplyScannerTag(deliveredTagModel, deliveredContainer, tag,
                View.SetDeliveredTag,
                View.SetDeliveredTagHint);
        }

        protected override void SetSerialNumber(string serialNumber)
        {
            View.SetDeliveredSerialNumber(serialNumber);
        }

        protected override void SetSerialValidation(bool isValid) 
        {
            View.SetDeliveredSerialValidation(isValid);
        }

        private void OnDeliveredTagChanged(string tag)
        {
            // The lambda is handed to HandleTagChanged together with the hint setter; inside it,
            // the notification goes out before the date, location and actioned information are
            // set.
            HandleTagChanged(deliveredTagModel, deliveredContainer, tag,
                () =>
                {
                    Broadcast(new NotificationMessage("Tag in Route Job Drop Controller" + tag));
                    
                    deliveredContainer.DeliveryDate = DateTime.UtcNow;
                    deliveredContainer.ActualLocation = SetLocation(); 
                    SetRouteJobActionedInformation();
                },
                View.SetDeliveredTagHint);
        }
        
        /// <summary>
        /// The serial is stored and the time and location are stamped before ValidateInventory
        /// runs, so validation sees the updated container; the job is marked actioned last.
        /// </summary>
        private void OnDeliveredSerialNumberChanged(string serialNumber)
        {
            deliveredContainer.SerialNumber = serialNumber;

            deliveredContainer.DeliveryDate = DateTime.UtcNow;
            deliveredContainer.ActualLocation = SetLocation();
            
            ValidateInventory(deliveredContainer);
            
            SetRouteJobActionedInformation();
        }

        /// <summary>
        /// Returns null when asset tracking by serial or tag is off, so ActualLocation is set to
        /// null instead of keeping an earlier value.
        /// </summary>
        private Entity.Location? SetLocation()
        {
            if (RouteJob.IsAssetTrackingUsingSerialOrTagEnabled)
            {
                return GetActualLocation();
            }

            return null;
        }

        private void OnDeliveredContainerNotesChanged(string notes)
        {
            deliveredContainer.Notes = notes;
        }

        /// <summary>
        /// Ignores a null type, job or container, and writes only when the type id differs, so
        /// reselecting the same type keeps any Description already on the container.
        /// </summary>
        private void OnDeliveredContainerTypeChanged(ContainerTypeEntity containerType)
        {
            if (containerType != null && RouteJob != null && deliveredContainer != null)
            {
                if (deliveredContainer.ContainerTypeId != containerType.GetId())
                {
                    deliveredContainer.ContainerTypeId = containerType.GetId();
                    deliveredContainer.Description = containerType.Description;
                }
            }
        }
    }
