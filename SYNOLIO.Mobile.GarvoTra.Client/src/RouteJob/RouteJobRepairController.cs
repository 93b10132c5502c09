/*
 * Runs the repair step of a route job. It edits the repaired-container work item and keeps a list
 * of repair parts for the view. On activation, and whenever a container type is chosen,
 * `RefreshParts` asks over the broadcast channel for every container part. It keeps the parts that
 * fit the repaired container's type and merges them into `RouteJob.ContainerRepairParts`: existing
 * entries are reused and missing ones are added at zero. The sorted list then goes to the view.
 * Consumable edits set `Actual` on matching entries and refresh the list. On completion, entries
 * with nothing planned or used are dropped.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Models;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob
{
    public class RouteJobRepairController : RouteJobController<IRouteJobRepairView>
    {
        /// <summary>
        /// Rebuilt from scratch inside the `RefreshParts` callback. Each entry is the same object
        /// stored in `RouteJob.ContainerRepairParts`, so view edits reach the job.
        /// </summary>
        private List<IConsumable> parts;
        private ContainerWorkEntity repairedContainer;
        private readonly TagModel repairedTagModel = new TagModel();

        public RouteJobRepairController(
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

        public override void AttachView(IRouteJobRepairView viewType)
        {
            base.AttachView(viewType);

            viewType.RepairedTagChanged += OnRepairedTagChanged;
            viewType.RepairedSerialNumberChanged += OnRepairedSerialNumberChanged;
            viewType.RepairedContainerNotesChanged += OnRepairedContainerNotesChanged;
            viewType.WarrantyChanged += OnWarrantyChanged;
            viewType.UpdateConsumable += OnUpdateConsumables;
        }

        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);

            repairedContainer = RouteJob.GetContainerWorkItem(ContainerWorkEntity.ContainerWorkType.RepairedContainer);
            // Refreshes after the work item is set, so the part filter uses the current container
            // type.
            RefreshParts();
        }

        protected override void OnContainerTypeSelected(ContainerTypeEntity containerType)
        {
            // A new container type changes which parts apply, so the list is filtered again.
            base.OnContainerTypeSelected(containerType);

            RefreshParts();
        }

        protected override void OnComplete()
        {
            // Removes entries not planned and not used, with a null `Actual` counted as zero. For
            // example, `Planned` 0 with `Actual` null is removed, while `Planned` 0 with `Actual`
            // 2 is kept. A null list is skipped.
            RouteJob.ContainerRepairParts?.RemoveAll(cp => cp.Planned <= decimal.Zero && cp.Actual.GetValueOrDefault() <= decimal.Zero);

            base.OnComplete();
        }

        private void OnRepairedTagChanged(string tag)
        {
            // Unlike the removal screen, a tag change here only refreshes the actioned information
            // and leaves the delivery date alone.
            HandleTagChanged(repairedTagModel, repairedContainer, tag, SetRouteJobActionedInformation, View.SetRepairedTagHint);
        }

        private void OnRepairedSerialNumberChanged(string serialNumber)
        {
            repairedContainer.SerialNumber = serialNumber;

            // Validates after storing, so the new serial number is checked.
            ValidateInventory(repairedContainer);

            SetRouteJobActionedInformation();
        }

        private void OnRepairedContainerNotesChanged(string notes)
        {
            repairedContainer.Notes = notes;
        }

        private void OnWarrantyChanged(bool isInWarranty)
        {
            repairedContainer.IsInWarranty = isInWarranty;
        }

        private void OnUpdateConsumables(int Id, decimal? Actual)
        {
            // Every entry with this ID gets the new value, and null is stored as given. The
            // refresh afterwards re-sorts and resends the list.
            foreach (var part in RouteJob.ContainerRepairParts.Where(x => x.GetId() == Id))
            {
                part.Actual = Actual;
            }
            RefreshParts();
        }

        protected override void SetTag(string tag)
        {
            ApplyScannerTag(repairedTagModel, repairedContainer, tag, View.SetRepairedTag, View.SetRepairedTagHint);
        }

        protected override void SetSerialNumber(string serialNumber)
        {
            View.SetRepairedSerialNumber(serialNumber);
        }

        protected override void SetSerialValidation(bool isValid)
        {
            View.SetRepairedSerialValidation(isValid);
        }

        private void RefreshParts()
        {
            Broadcast(new GetAllEntitiesMessage<ContainerPartEntity>(containerParts =>
            {
                // If no parts come back, `parts` and the view keep their previous contents.
                if (containerParts is { Count: > 0 })
                {
                    parts = [];

                    // The work item is looked up again instead of using `repairedContainer`. A
                    // missing item or a null type ID gives 0 for the filter.
                    var containerTypeId = RouteJob.GetContainerWorkItem(ContainerWorkEntity.ContainerWorkType.RepairedContainer)?.ContainerTypeId ?? 0;

                    foreach (var repairPart in containerParts.Where(cp => cp.ContainerTypeIds.Contains(containerTypeId)))
                    {
                        // Parts are matched to job entries by `GetId()`. A match only has its
                        // description refreshed, so its planned and used amounts are kept.
                        var partItem = RouteJob.ContainerRepairParts.FirstOrDefault(x => x.GetId() == repairPart.GetId());

                        if (partItem != null)
                        {
                            partItem.Description = repairPart.Name;

                            parts.Add(partItem);
                        }
                        else
                        {
                            // New entries start at zero planned and zero used, so `OnComplete`
                            // drops them unless a used amount is entered.
                            var containerPart = new ContainerRepairPart()
                            {
                                ContainerPartId = repairPart.ContainerPartId,
                                Description = repairPart.Name,
                                Actual = 0,
                                Planned = 0
                            };

                            RouteJob.ContainerRepairParts.Add(containerPart);
                            parts.Add(containerPart);
                        }
                    }

                    // Planned parts come first, with ties sorted by name. For example, (0,
                    // "Bolt"), (3, "Hinge"), (0, "Axle") is shown as Hinge, Axle, Bolt.
                    View.SetParts(parts.OrderByDescending(x => x.Planned).ThenBy(x => x.Description).ToList());
                }
            }));
        }
    }
}
