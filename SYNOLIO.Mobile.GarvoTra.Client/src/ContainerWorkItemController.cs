/*
 * Lets a user edit one container work item belonging to a route job. The handlers wired in
 * AttachView write each view edit straight into Item or RouteJob, so those entities hold the
 * changes themselves. On first activation, two broadcasts request all container types and all tip
 * locations, and their callbacks refill the two private lists. Each activation then hands the view
 * RouteJob, Item and those same list instances. RouteJob must be set before the tip-location
 * callback runs, because that callback reads RouteJob.CompanyOutletId.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public class ContainerWorkItemController
        : GarvoTraBaseController<IContainerWorkItemView>
    {
        #region public members

        public RouteJobEntity RouteJob { get; set; }
        public ContainerWorkEntity Item { get; set; }

        #endregion

        #region private data

        /// <summary>
        /// Filled only by the LoadContainerTypes callback, which clears the list first so that
        /// repeated loads don't duplicate entries.
        /// </summary>
        private readonly List<ContainerTypeEntity> containerTypes = new List<ContainerTypeEntity>();
        /// <summary>
        /// Tip locations offered as return locations. The list stays empty if the broadcast returns
        /// null; otherwise it begins with a placeholder entry.
        /// </summary>
        private readonly List<TipLocationEntity> returnLocations = new List<TipLocationEntity>();

        #endregion

        public ContainerWorkItemController(IBroadcastController broadcastController, IToaster toaster)
            : base(broadcastController, toaster)
        {
        }

        public override void AttachView(IContainerWorkItemView viewType)
        {
            viewType.TagChanged += OnTagChanged;
            viewType.SerialChanged += OnSerialChanged;
            viewType.ContainerNotesChanged += OnContainerNotesChanged;
            viewType.ContainerTypeChanged += OnContainerTypeChanged;
            viewType.ReturnLocationChanged += OnReturnLocationChanged;
        }

        /// <summary>
        /// The lookup lists are requested here, not in OnActivated. OnActivated passes the view
        /// whatever the lists hold when it runs.
        /// </summary>
        protected override void OnFirstActivated(object sender, EventArgs e)
        {
            base.OnFirstActivated(sender, e);

            LoadContainerTypes();
            LoadReturnLocations();
        }

        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);

            this.View.SetRouteJob(this.RouteJob);
            this.View.SetContainerWorkItem(this.Item);
            this.View.SetContainerTypes(this.containerTypes);
            this.View.SetReturnLocations(this.returnLocations);
        }

        private void OnTagChanged(string tag)
        {
            this.Item.Tag = tag;
        }

        private void OnSerialChanged(string serial)
        {
            this.Item.SerialNumber = serial;
        }

        private void OnContainerNotesChanged(string notes)
        {
            this.Item.Notes = notes;
        }

        /// <summary>
        /// Copies both the id and the description of the chosen type onto Item. A null selection
        /// would throw.
        /// </summary>
        private void OnContainerTypeChanged(ContainerTypeEntity containerType)
        {
            this.Item.ContainerTypeId = containerType.ContainerTypeId;
            this.Item.Description = containerType.Description;
        }

        private void OnReturnLocationChanged(TipLocationEntity returnLocation)
        {
            // Only a null selection clears the store id. The placeholder entry is not null, so
            // choosing it stores its TipLocationId of 0.
            if (returnLocation != null)
            {
                this.RouteJob.InventoryStoreId = returnLocation.TipLocationId;
            }
            else
            {
                this.RouteJob.InventoryStoreId = null;
            }
        }

        #region private methods

        private void LoadContainerTypes()
        {
            this.Broadcast(new GetAllEntitiesMessage<ContainerTypeEntity>(containerTypes =>
            {
                this.containerTypes.Clear();

                // With the configuration flag on, a type must also have ServiceIsCollection set.
                // Hidden types are excluded either way.
                if (GarvoTraConfigurationCollection.Instance.ContainerTypeServiceTypeFiltersEnabled)
                {
                    this.containerTypes.AddRange(containerTypes.Where(ct => !ct.HideFromTopLevel && ct.ServiceIsCollection));
                }
                else
                {
                    this.containerTypes.AddRange(containerTypes.Where(ct => !ct.HideFromTopLevel));
                }
            }));
        }

        private void LoadReturnLocations()
        {
            this.Broadcast(new GetAllEntitiesMessage<TipLocationEntity>(inventoryStores =>
            {
                returnLocations.Clear();

                // A null result leaves the list empty, with no placeholder.
                if (inventoryStores is not null)
                {
                    TipLocationEntity item = new TipLocationEntity { TipLocationId = 0, Description = strings.PleaseSelect };
                    // The list was just cleared, so index 0 puts the placeholder first, ahead of
                    // the fetched locations.
                    returnLocations.Insert(0, item);

                    // When the route job has an outlet, only locations of that outlet are offered.
                    // For example, outlet 7 keeps locations with CompanyOutletId 7 and drops those
                    // with another value or none. Without an outlet, every location is added.
                    if (RouteJob.CompanyOutletId.HasValue)
                    {
                        returnLocations.AddRange(inventoryStores.Where(x => x.CompanyOutletId == RouteJob.CompanyOutletId && x.CompanyOutletId.HasValue));
                    }
                    else
                    {
                        returnLocations.AddRange(inventoryStores);
                    }
                }
            }));
        }
    }
}
        #endregion
