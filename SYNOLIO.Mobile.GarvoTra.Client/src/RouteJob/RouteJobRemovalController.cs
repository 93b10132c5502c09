/*
 * Runs the removal step of a route job. It copies tag, serial number, notes and container type
 * edits from the view into the route job's removed-container work item, which is fetched on every
 * activation. All handlers write through `removedContainer`, so they expect `OnActivated` to have
 * run first. Scanner input reaches the same `TagModel` and work item through the inherited
 * `SetTag` hook. The serial hooks route the base class's serial output to the removal-specific
 * view setters.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Models;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob
{
    public class RouteJobRemovalController : RouteJobController<IRouteJobRemovalView>
    {
        /// <summary>
        /// Work item that every handler edits; it is replaced on each activation.
        /// </summary>
        private ContainerWorkEntity removedContainer;
        /// <summary>
        /// Tag state shared by the scanner path (`SetTag`) and the typed path
        /// (`OnRemovedTagChanged`), so both hand the inherited helpers the same model.
        /// </summary>
        private readonly TagModel removedTagModel = new TagModel();

        public RouteJobRemovalController(
            SYNOLIO.Broadcast.IBroadcastController broadcastController,
            SYNOLIO.Mobile.Client.IApplicationManager applicationManager,
            Services.IMobileConfiguration mobileConfiguration,
            Services.IBluetoothConfiguration bluetoothConfiguration,
            Client.Util.ITagReadHelper tagReadHelper,
            SYNOLIO.Mobile.Client.Broadcast.IAsyncBroadcaster asyncBroadcaster,
            Settings.ISystemConfigurationProvider systemConfigurationProvider,
            SYNOLIO.Mobile.Client.IToaster toaster,
            Services.ISettingsService settingsService
        ) : base(broadcastController, applicationManager, mobileConfiguration, bluetoothConfiguration, tagReadHelper, asyncBroadcaster, systemConfigurationProvider, toaster, settingsService)
        {

        }

        /// <summary>
        /// The base attaches first. The four removal events then feed the handlers below.
        /// </summary>
        public override void AttachView(IRouteJobRemovalView viewType)
        {
            base.AttachView(viewType);

            viewType.RemovedTagChanged += OnRemovedTagChanged;
            viewType.RemovedSerialNumberChanged += OnRemovedSerialNumberChanged;
            viewType.RemovedContainerNotesChanged += OnRemovedContainerNotesChanged;
            viewType.RemovedContainerTypeChanged += OnRemovedContainerTypeChanged;
        }

        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);

            // Read again on each activation, so edits always land on the removed-container item of
            // whatever `RouteJob` is current.
            removedContainer = RouteJob.GetContainerWorkItem(ContainerWorkEntity.ContainerWorkType.RemovedContainer);
        }

        protected override void SetTag(string tag)
        {
            // Scanner input goes to the shared helper along with this screen's model, work item
            // and the two view callbacks for the tag and its hint.
            ApplyScannerTag(removedTagModel, removedContainer, tag, View.SetRemovedTag, View.SetRemovedTagHint);
        }

        protected override void SetSerialNumber(string serialNumber)
        {
            View.SetRemovedSerialNumber(serialNumber);
        }

        protected override void SetSerialValidation(bool isValid)
        {
            View.SetRemovedSerialValidation(isValid);
        }

        private void OnRemovedTagChanged(string tag)
        {
            // The lambda runs as the change action of `HandleTagChanged`: a new tag clears the
            // removed item's delivery date and refreshes the actioned information.
            HandleTagChanged(removedTagModel, removedContainer, tag, () =>
            {
                removedContainer.DeliveryDate = null;
                SetRouteJobActionedInformation();
            }, View.SetRemovedTagHint);
        }

        private void OnRemovedSerialNumberChanged(string serialNumber)
        {
            removedContainer.SerialNumber = serialNumber;
            // A serial number change clears the delivery date, just as a tag change does.
            removedContainer.DeliveryDate = null;

            // Runs after the serial number is stored, so the validation sees the new value.
            ValidateInventory(removedContainer);

            SetRouteJobActionedInformation();
        }

        private void OnRemovedContainerNotesChanged(string notes)
        {
            removedContainer.Notes = notes;
        }

        private void OnRemovedContainerTypeChanged(ContainerTypeEntity containerType)
        {
            // Only a real change is applied. A null type, a missing job or work item, or the same
            // type ID leaves the item untouched.
            if (containerType != null && RouteJob != null && removedContainer != null
                && removedContainer.ContainerTypeId != containerType.GetId())
            {
                removedContainer.ContainerTypeId = containerType.GetId();
                removedContainer.Description = containerType.Description;
            }
        }
    }
}
