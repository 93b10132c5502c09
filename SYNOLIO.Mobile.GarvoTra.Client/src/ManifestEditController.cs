/*
 * Edits one manifest label's container type, unit of measure and tracking quantity, and can copy
 * those values to matching labels. On activation it requests container types, manifest container
 * types and the weight and volume units through the broadcast controller and passes each list to
 * the view, then restores the label held in ManifestLabel. Deactivation reads the label back from
 * the view into ManifestLabel so it survives a later reactivation. Save either stores the single
 * label or updates every stored label that shares its job, material profile and container type,
 * and both paths then close the screen.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.UnitOfMeasure;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public class ManifestEditController : GarvoTraBaseController<IManifestEditView>
    {
        public ManifestEditController(IBroadcastController broadcastController, IToaster toaster) : base(broadcastController, toaster)
        {
        }

        /// <summary>
        /// The broadcast callbacks below replace these fields outright, and the view is given
        /// whatever each field holds once its Broadcast call returns.
        /// </summary>
        IList<ManifestContainerTypeEntity> manifestContainerTypes = new List<ManifestContainerTypeEntity>();
        IList<ContainerTypeEntity> containerTypes = new List<ContainerTypeEntity>();
        List<UnitOfMeasurement> unitsOfMeasure = new List<UnitOfMeasurement>();

        public override void AttachView(IManifestEditView viewType)
        {
            View.Cancel += OnCancel;
            View.Save += OnSave;
        }

        public ManifestLabelEntity ManifestLabel { get; set; }

        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);
            LoadContainerTypes();
            View.SetContainerTypes(containerTypes);
            LoadManifestContainerTypes();
            View.SetManifestContainerTypes(manifestContainerTypes);
            LoadUnitsOfMeasure();
            View.SetUnitsOfMeasure(unitsOfMeasure);
            // ManifestLabel is set by the caller before the first activation or by OnDeactivated;
            // while it is null the view is given no label.
            if (ManifestLabel != null) View.SetLabel(ManifestLabel);
        }

        protected override void OnDeactivated(object sender, EventArgs e)
        {
            ManifestLabel = View.GetLabel();
            base.OnDeactivated(sender, e);
        }

        void OnCancel()
        {
            Close();
        }

        void OnSave(ManifestLabelEntity manifestLabel, bool applyAll)
        {
            if (applyAll)
            {
                // Every stored label that matches the edited one on JobId,
                // ManifestMaterialProfileId and ContainerTypeId takes its four editable values and
                // is saved separately; in this branch the passed object is saved only through a
                // stored label it matches.
                Broadcast(new GetAllEntitiesMessage<ManifestLabelEntity>(true, (manifestLabels) =>
                {
                    foreach (var label in manifestLabels.Where(x => x.JobId == manifestLabel.JobId && x.ManifestMaterialProfileId == manifestLabel.ManifestMaterialProfileId && x.ContainerTypeId == manifestLabel.ContainerTypeId))
                    {
                        label.ManifestContainerTypeId = manifestLabel.ManifestContainerTypeId;
                        label.ManifestContainerTypeCode = manifestLabel.ManifestContainerTypeCode;
                        label.UnitOfMeasurement = manifestLabel.UnitOfMeasurement;
                        label.TrackingQuantity = manifestLabel.TrackingQuantity;
                        SaveLabel(label);
                    }
                }));
            }
            else
            {
                SaveLabel(manifestLabel);
            }
            // Close runs once the broadcast has returned, in both branches.
            Close();
        }

        void SaveLabel(ManifestLabelEntity label)
        {
            // EditedDate is stamped in UTC at each save, so every label updated by an apply-all
            // save gets its own timestamp.
            label.EditedDate = DateTime.UtcNow;
            Broadcast(new SaveEntityMessage<ManifestLabelEntity>(label, null));
        }

        void LoadManifestContainerTypes()
        {
            Broadcast(new GetAllEntitiesMessage<ManifestContainerTypeEntity>(true, (manifestContainerTypes) =>
            {
                this.manifestContainerTypes = manifestContainerTypes;
            }));
        }

        void LoadContainerTypes()
        {
            Broadcast(new GetAllEntitiesMessage<ContainerTypeEntity>(true, (containerTypes) =>
            {
                this.containerTypes = containerTypes;
            }));
        }

        void LoadUnitsOfMeasure()
        {
            // Only weight and volume units are offered, merged and then sorted by Description, and
            // the field is replaced by the sorted copy.
            unitsOfMeasure.Clear();

            unitsOfMeasure.AddRange(UnitOfMeasureHelper.UOMs.Where(x => x.Category == UnitOfMeasureCategory.Weight));
            unitsOfMeasure.AddRange(UnitOfMeasureHelper.UOMs.Where(x => x.Category == UnitOfMeasureCategory.Volume));
            unitsOfMeasure = unitsOfMeasure.OrderBy(x => x.Description).ToList();
        }
    }
}
