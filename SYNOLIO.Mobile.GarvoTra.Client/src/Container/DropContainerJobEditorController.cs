/*
 * Runs the editor for dropping a container on a job. It narrows the offered materials and
 * container types to those covered by the customer site's valid collection orders, and keeps the
 * job's site order id in step with the chosen pair. Materials load first. A material change clears
 * the container type and site order, reloads container types filtered by the new material, then
 * looks the site order up again. A container type change only repeats that lookup. With no
 * CustomerSite, no site-order filtering applies and the lookup leaves the site order id alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.Container.View;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;

namespace SYNOLIO.Mobile.GarvoTra.Client.Container
{
    public class DropContainerJobEditorController : ContainerJobEditorController<IDropContainerJobEditorView>
    {
        /// <summary>
        /// When set, limits the materials and container types to its valid collection site orders;
        /// null means no limit.
        /// </summary>
        public CustomerSiteAuditEntity CustomerSite { get; set; }

        public DropContainerJobEditorController(IBroadcastController broadcastController, ITagReadHelper tagReadHelper, IToaster toaster)
            : base(broadcastController, tagReadHelper, toaster)
        {
        }

        protected override void SetViewTag(string tag)
        {
            // For this editor the read tag goes into the delivered field.
            View.SetDeliveredTag(tag);
        }

        public override void AttachView(IDropContainerJobEditorView viewType)
        {
            base.AttachView(viewType);

            // These handlers feed the view's picks back into the container type filtering and the
            // site order lookup below.
            viewType.SelectedMaterialChanged += SelectedMaterialChanged;
            viewType.SelectedContainerTypeChanged += SelectedContainerTypeChanged;
        }

        protected override void SetViewSerialNumber(string serialNumber)
        {
            View.SetDeliveredSerialNo(serialNumber);
        }

        protected override void RefreshMaterials()
        {
            MaterialHelper.GetMaterials(this, false, false, materials =>
            {
                if (CustomerSite != null)
                {
                    // Keeps a material only if some valid collection order on the site has its
                    // MaterialId; e.g. orders for materials 3 and 5 cut a loaded list of 1, 3, 5
                    // down to 3 and 5.
                    materials = materials.Where(p => CustomerSite.SiteOrders.Any(x => x.IsValidCollection && x.MaterialId == p.MaterialId)).ToList();
                }

                Materials.Clear();
                Materials.AddRange(materials);
                View.SetMaterials(materials);

                // By default select the material that is already contains on container job
                if (Job != null && Job.MaterialId != null)
                {
                    // If the job's material was filtered out, this yields null and no material is
                    // shown as selected.
                    SelectedMaterial = Materials.Where(material => material.MaterialId == Job.MaterialId).FirstOrDefault();
                }
                // By default select first material if not set by parameters
                else
                {
                    SelectedMaterial = Materials.FirstOrDefault();
                }

                if (SelectedMaterial != null)
                {
                    View.SetSelectedMaterial(SelectedMaterial);
                }
            });
        }

        protected override void RefreshContainerTypes()
        {
            Broadcast(new GetAllEntitiesMessage<ContainerTypeEntity>(containerTypes =>
            {
                ContainerTypes.Clear();

                // In both branches hidden top-level types and types with no matching site order
                // item are dropped; with the flag on, the type's service must also be a
                // collection.
                if (GarvoTraConfigurationCollection.Instance.ContainerTypeServiceTypeFiltersEnabled)
                {
                    ContainerTypes.AddRange(containerTypes.Where(ct => !ct.HideFromTopLevel && ct.ServiceIsCollection && IsContainerAssociatedWithSiteOrder(ct)));
                }
                else
                {
                    ContainerTypes.AddRange(containerTypes.Where(ct => !ct.HideFromTopLevel && IsContainerAssociatedWithSiteOrder(ct)));
                }

                View.SetContainerTypes(ContainerTypes);

                // By default select the container type that is already contains on container job
                if (Job != null && ContainerTypes?.Count > 0)
                {
                    // Falls back to the first listed type when the job's own type is not among the
                    // filtered ones.
                    SelectedContainerType = ContainerTypes.Where(container => container.ContainerTypeId == Job.ContainerTypeId).FirstOrDefault() ?? ContainerTypes.FirstOrDefault();
                }
                else
                {
                    SelectedContainerType = ContainerTypes?.FirstOrDefault();
                }

                if (SelectedContainerType != null)
                {
                    View.SetSelectedContainerType(SelectedContainerType);
                }
            }));
        }

        private bool IsContainerAssociatedWithSiteOrder(ContainerTypeEntity containerTypeEntity)
        {
            // The match needs SelectedMaterial, so with a site set and no material chosen every
            // type is rejected; materials must be selected before types are refreshed.
            return CustomerSite == null || CustomerSite.SiteOrders.Any(p => p.IsValidCollection && p.SiteOrderItems.Any(t =>
                       t.ContainerTypeId == containerTypeEntity.ContainerTypeId && SelectedMaterial != null && t.MaterialId == SelectedMaterial.MaterialId));
        }

        private void SelectedMaterialChanged(MaterialEntity material)
        {
            // Comparing ids makes reselecting the same material, or null after null, a no-op.
            if (SelectedMaterial?.MaterialId != material?.MaterialId)
            {
                SelectedMaterial = material;
                SelectedContainerType = null;
                // Cleared so an order matched for the old material does not remain when the new
                // pair has no match.
                Job.SiteOrderId = null;
                RefreshContainerTypes();
                UpdateJobSiteOrderId();
            }
        }

        private void SelectedContainerTypeChanged(ContainerTypeEntity containerType)
        {
            SelectedContainerType = containerType;
            UpdateJobSiteOrderId();
        }

        private void UpdateJobSiteOrderId()
        {
            if (CustomerSite != null && SelectedMaterial != null && SelectedContainerType != null)
            {
                // Takes the lowest SiteOrderId among valid collection orders with an item matching
                // both picks; e.g. matching orders 12 and 7 give 7.
                var siteOrderAudit = CustomerSite.SiteOrders.Where(p => p.IsValidCollection &&
                                                                        p.SiteOrderItems.Any(t =>
                                                                                     t.MaterialId ==
                                                                                     SelectedMaterial.MaterialId && t.ContainerTypeId ==
                                                                                     SelectedContainerType.ContainerTypeId)).OrderBy(s => s.SiteOrderId).FirstOrDefault();
                // With no match the job's site order id becomes null.
                Job.SiteOrderId = siteOrderAudit?.SiteOrderId;
            }
        }
    }
}
