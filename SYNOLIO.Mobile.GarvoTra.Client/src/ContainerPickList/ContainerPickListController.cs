/*
 * Controller for a screen that lists the containers needed for a route. The caller sets Route and
 * StartRoute, and must call SetShowStartRouteButton before the first activation, because the
 * button's visibility is pushed to the view only then. Each activation fetches the route's jobs,
 * all materials and all container types through nested broadcast callbacks, builds the list with
 * ContainerPickListHelper, and saves any route material missing from the cached materials.
 * Confirming the start runs StartRoute and closes the screen with a true result.
 */
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.ContainerPickList.View;
using SYNOLIO.Mobile.GarvoTra.Client.Controller;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.ContainerPickList
{
    public class ContainerPickListController : GarvoTraBaseController<IContainerPickListView>
    {
        /// <summary>
        /// The button is shown unless the caller turns it off.
        /// </summary>
        private bool showStartRouteButton = true;

        public ContainerPickListController(
            IBroadcastController broadcastController,
            IToaster toaster)
            : base(broadcastController, toaster)
        {
        }

        public System.Action StartRoute { get; set; }
        public CollectionRouteEntity Route { get; set; }

        public void SetShowStartRouteButton(bool show)
        {
            showStartRouteButton = show;
        }

        public override void AttachView(IContainerPickListView viewType)
        {
            base.AttachView(viewType);
            viewType.StartRouteConfirmed = OnStartRouteConfirmed;
        }

        protected override void OnFirstActivated(object sender, System.EventArgs e)
        {
            base.OnFirstActivated(sender, e);
            View.SetStartRouteButtonVisible(showStartRouteButton);
        }

        protected override void OnActivated(object sender, System.EventArgs e)
        {
            base.OnActivated(sender, e);
            LoadContainerPickList();
        }

        private void LoadContainerPickList()
        {
            // Without a route the view gets an empty list instead of keeping old content.
            if (Route == null)
            {
                View.SetPickList(new List<ContainerPickListItem>());
                return;
            }

            // Each fetch starts inside the previous callback, so the list is built only once jobs,
            // materials and container types are all available.
            Broadcast(new GetEntitiesByParentTemplateMessage<RouteJobEntity>(Route, jobs =>
            {
                Broadcast(new GetAllEntitiesMessage<MaterialEntity>(materials =>
                {
                    Broadcast(new GetAllEntitiesMessage<ContainerTypeEntity>(containerTypes =>
                    {
                        View.SetPickList(ContainerPickListHelper.CreateContainerPickList(jobs, materials, containerTypes));
                        SaveNewMaterialsIfMissing(jobs, materials);
                    }));
                }));
            }));
        }

        private void SaveNewMaterialsIfMissing(IList<RouteJobEntity> jobs, IList<MaterialEntity> cachedMaterials)
        {
            if (jobs == null || jobs.Count == 0)
            {
                return;
            }

            // A null cached list or null entries count as no known materials.
            var existingMaterialIds = new HashSet<int>(cachedMaterials?.Where(m => m != null)
                                                                     .Select(m => m.MaterialId)
                                                       ?? Enumerable.Empty<int>());

            var routeMaterials = ContainerPickListHelper.GetMaterials(jobs);
            foreach (var material in routeMaterials)
            {
                if (!existingMaterialIds.Contains(material.MaterialId))
                {
                    Broadcast(new SaveEntityMessage<MaterialEntity>(material));
                    // Recording the id right after saving keeps a material used by several jobs
                    // from being saved twice.
                    existingMaterialIds.Add(material.MaterialId);
                }
            }
        }

        private void OnStartRouteConfirmed()
        {
            // StartRoute is optional; the screen closes with a true result either way.
            StartRoute?.Invoke();
            CloseResult = true;
            Close();
        }
    }
}
