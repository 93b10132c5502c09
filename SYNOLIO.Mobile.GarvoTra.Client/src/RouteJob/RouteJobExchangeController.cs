/*
 * Manages an exchange job, where one container is delivered and another removed, by turning view
 * edits and scanner input into changes on two ContainerWorkEntity objects. AttachView subscribes
 * the handlers, and OnActivated must run before any of them, because the tag, serial and notes
 * handlers use both containers without checking for null. Scanner tags, serial numbers and
 * validation results go to one side or the other depending on RouteJob.PageIndex. Tag edits are
 * applied through HandleTagChanged with a callback, while serial edits are written straight to the
 * entity and then checked with ValidateInventory. After a tag or serial edit on either side, the
 * value is compared with the other container's and a toast is shown if they match.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Models;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;

namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob;

/// <summary>
/// Records a swap of a delivered and a removed container, and warns when both carry the same tag or
/// serial number.
/// </summary>
public class RouteJobExchangeController : RouteJobController<IRouteJobExchangeView>
    {
        /// <summary>
        /// Null until OnActivated runs, and replaced on every activation, so edits always go to the
        /// work item fetched most recently.
        /// </summary>
        private ContainerWorkEntity deliveredContainer;
        private ContainerWorkEntity removedContainer;

        /// <summary>
        /// Each container has its own TagModel, so the tag state of one side does not affect the
        /// other; both models are passed to ApplyScannerTag and HandleTagChanged.
        /// </summary>
        private readonly TagModel deliveredTagModel = new TagModel();
        private readonly TagModel removedTagModel = new TagModel();

        public RouteJobExchangeController(IBroadcastController broadcastController, IApplicationManager applicationManager, IMobileConfiguration mobileConfiguration,
            IBluetoothConfiguration bluetoothConfiguration, ITagReadHelper tagReadHelper, IAsyncBroadcaster asyncBroadcaster, ISystemConfigurationProvider systemConfigurationProvider, IToaster toaster, ISettingsService settingsService) 
            : base(broadcastController, applicationManager, mobileConfiguration, bluetoothConfiguration, tagReadHelper, asyncBroadcaster, systemConfigurationProvider, toaster, settingsService)
        {
        }

        /// <summary>
        /// Subscribes eight handlers, four per container, and removes none, so attaching the same
        /// view again makes every event fire its handler twice.
        /// </summary>
        public override void AttachView(IRouteJobExchangeView viewType)
        {
            base.AttachView(viewType);

            // deliveredTag changed
            viewType.DeliveredTagChanged += OnDeliveredTagChanged;
            // DeliveredSerialNumberChanged changed
            viewType.DeliveredSerialNumberChanged += OnDeliveredSerialNumberChanged;
            // deliveredContainerNotesChanged changed
            viewType.DeliveredContainerNotesChanged += OnDeliveredContainerNotesChanged;
            // deliveredContainerType changed
            viewType.DeliveredContainerTypeChanged += OnDeliveredContainerTypeChanged;

            // removedTag changed
            viewType.RemovedTagChanged += OnRemovedTagChanged;
            // RemovedSerialNumber changed
            viewType.RemovedSerialNumberChanged += OnRemovedSerialNumberChanged;
            // removedContainerNotesChanged changed
            viewType.RemovedContainerNotesChanged += OnRemovedContainerNotesChanged;
            // removedContainerType changed
            viewType.RemovedContainerTypeChanged += OnRemovedContainerTypeChanged;
        }

        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);

            // Both containers are fetched on each activation; the tag and serial handlers read
            // both, so neither may be null when they run.
            removedContainer = RouteJob.GetContainerWorkItem(ContainerWorkEntity.ContainerWorkType.RemovalContainerWork);
            deliveredContainer = RouteJob.GetContainerWorkItem(ContainerWorkEntity.ContainerWorkType.DeliveryContainerWork);
        }

        /// <summary>
        /// Nothing happens when the type is null or before activation; when the id matches the
        /// current one, the description the container already has is kept.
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

        /// <summary>
        /// Works like the delivered type handler but writes to the removed container, so choosing a
        /// type on one page never changes the other container.
        /// </summary>
        private void OnRemovedContainerTypeChanged(ContainerTypeEntity containerType)
        {
            if (containerType != null && RouteJob != null && removedContainer != null)
            {
                if (removedContainer.ContainerTypeId != containerType.GetId())
                {
                    removedContainer.ContainerTypeId = containerType.GetId();
                    removedContainer.Description = containerType.Description;
                }
            }
        }

        protected override void SetTag(string tag)
        {
            // Page 1 is the delivered container and page 2 the removed one; any other page ignores
            // the scan.
            switch (RouteJob.PageIndex)
            {
                case 1:
                    ApplyScannerTag(deliveredTagModel, deliveredContainer, tag,
                        View.SetDeliveredTag,
                        View.SetDeliveredTagHint);
                    break;
                case 2:
                    ApplyScannerTag(removedTagModel, removedContainer, tag,
                        View.SetRemovedTag,
                        View.SetRemovedTagHint);
                    break;
            }
        }

        /// <summary>
        /// Only updates the view field on the current page; the entity's SerialNumber changes only
        /// in the serial changed handlers.
        /// </summary>
        protected override void SetSerialNumber(string serialNumber)
        {
            switch (RouteJob.PageIndex)
            {
                case 1:
                    View.SetDeliveredSerialNumber(serialNumber);
                    break;
                case 2:
                    View.SetRemovedSerialNumber(serialNumber);
                    break;
            }
        }

        /// <summary>
        /// Validation results are shown only on page 1 or page 2; on any other page they are
        /// dropped without notice.
        /// </summary>
        protected override void SetSerialValidation(bool isValid)
        {
            switch (RouteJob.PageIndex)
            {
                case 1:
                    View.SetDeliveredSerialValidation(isValid);
                    break;
                case 2:
                    View.SetRemovedSerialValidation(isValid);
                    break;
            }
        }

        /// <summary>
        /// The callback stamps the delivery time in UTC and refreshes the actioned information
        /// before checking whether the tag matches the removed container's.
        /// </summary>
        private void OnDeliveredTagChanged(string tag)
        {
            HandleTagChanged(deliveredTagModel, deliveredContainer, tag,
                () =>
                {
                    deliveredContainer.DeliveryDate = DateTime.UtcNow;
                    SetRouteJobActionedInformation();
                    
                    // The warning is only a toast: the matching tag stays recorded and nothing is
                    // blocked.
                    if (!IsValidInput(removedContainer.Tag, deliveredContainer.Tag))
                    {
                        // The two tags are equal at this point, so showing the removed tag in the
                        // message names the delivered tag as well.
                        Toaster.ShowToast(string.Format(SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.ExchangeTagsMatch, removedContainer.Tag));
                    }
                },
                View.SetDeliveredTagHint);
        }

        /// <summary>
        /// Each serial edit stores the value and restamps DeliveryDate before ValidateInventory
        /// runs, so the validation sees the new serial number.
        /// </summary>
        private void OnDeliveredSerialNumberChanged(string serialNumber)
        {
            deliveredContainer.SerialNumber = serialNumber;

            deliveredContainer.DeliveryDate = DateTime.UtcNow;
            
            ValidateInventory(deliveredContainer);
            
            SetRouteJobActionedInformation();
            
            // For example, removed "SN100" and delivered "SN100" make IsValidInput return false
            // and show the toast, while a blank delivered serial returns true and shows nothing.
            if (!IsValidInput(removedContainer.SerialNumber, deliveredContainer.SerialNumber))
            {
                Toaster.ShowToast(string.Format(SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.ExchangeSerialNumbersMatch, removedContainer.SerialNumber));
            }
        }

        private void OnDeliveredContainerNotesChanged(string notes)
        {
            deliveredContainer.Notes = notes;
        }

        /// <summary>
        /// Mirrors the delivered tag handler but uses the removed TagModel and the removed hint
        /// setter, so a tag entered here never touches the delivered container.
        /// </summary>
        private void OnRemovedTagChanged(string tag)
        {
            HandleTagChanged(removedTagModel, removedContainer, tag,
                () =>
                {
                    // The removed container is leaving the site, so its delivery date is cleared
                    // rather than stamped.
                    removedContainer.DeliveryDate = null;
                    SetRouteJobActionedInformation();
                    
                    // This is checked after both edits so that a match is reported whichever
                    // container is entered second.
                    if (!IsValidInput(removedContainer.Tag, deliveredContainer.Tag))
                    {
                        Toaster.ShowToast(string.Format(SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.ExchangeTagsMatch, removedContainer.Tag));
                    }
                },
                View.SetRemovedTagHint);
        }

        /// <summary>
        /// Every serial edit on the removed side clears DeliveryDate again, then validates and runs
        /// the same match check, so a duplicate is caught no matter which serial is entered last.
        /// </summary>
        private void OnRemovedSerialNumberChanged(string serialNumber)
        {
            removedContainer.SerialNumber = serialNumber;

            removedContainer.DeliveryDate = null;
            
            ValidateInventory(removedContainer);
            
            SetRouteJobActionedInformation(); 
            
            if (!IsValidInput(removedContainer.SerialNumber, deliveredContainer.SerialNumber))
            {
                Toaster.ShowToast(string.Format(SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.ExchangeSerialNumbersMatch, removedContainer.SerialNumber));
            }
        }

        /// <summary>
        /// Notes are stored exactly as given, with no trimming or length check.
        /// </summary>
        private void OnRemovedContainerNotesChanged(string notes)
        {
            removedContainer.Notes = notes;
        }

        /// <summary>
        /// Returns true when either value is blank, so a match is only flagged when both are filled
        /// in. The comparison is exact and case sensitive, e.g. "A1" and "a1" do not count as a
        /// match.
        /// </summary>
        private bool IsValidInput(string removed, string delivered)
        {
            // Worked cases: ("B7", "B7") returns false, so a match is reported; (" ", "B7")
            // returns true because the removed value is whitespace; ("B7", "B8") returns true.
            return string.IsNullOrWhiteSpace(removed) || string.IsNullOrWhiteSpace(delivered) || removed != delivered;
        }
    }
