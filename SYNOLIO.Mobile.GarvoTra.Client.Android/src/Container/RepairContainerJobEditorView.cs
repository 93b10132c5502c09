/*
 * Runs the Android editor screen for a repair container job on top of the shared container job
 * editor. Tag and serial number updates go to the repair details fragment on the UI thread. Parts
 * and reclassify options are kept locally. Changes are announced through the ContainerTypeChanged,
 * PartsChanged and Reclassify callbacks. In the reclassify flow, SetReclassifyActions fills the
 * options and ShowReclassify opens a dialog over them. CommitReclassify then records the chosen
 * action, which GetReclassifyAction returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Fragments;
using SYNOLIO.Mobile.GarvoTra.Client.Container.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using ReclassifyDialog = SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Dialog.ReclassifyDialog;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Container
{
    public class RepairContainerJobEditorView : ContainerJobEditorView, IRepairContainerJobEditorView, IRepairContainerJobContext, ReclassifyDialog.IReclassifyContext
    {
        /// <summary>
        /// Filled by SetReclassifyActions; it is both the dialog's option list and the lookup
        /// source for CommitReclassify.
        /// </summary>
        private List<ActionEntity> ReclassifyActions = new List<ActionEntity>();
        private ActionEntity SelectedReclassifyAction;
        /// <summary>
        /// A missing key reads back as false through Bundle.GetBoolean, so IsReclassifyInProgress
        /// starts false.
        /// </summary>
        private Bundle State = new Bundle();
        public Action ContainerTypeChanged { get; set; }
        public Action PartsChanged { get; set; }
        public Action IsWarrantyCheckedChanged { get; set; }

        /// <summary>
        /// Null when the base fragment is not the repair subtype or not created yet, hence the null
        /// checks before use.
        /// </summary>
        protected RepairContainerJobDetailsFragment RepairContainerJobDetailsFragment =>
            ContainerJobDetailsFragment as RepairContainerJobDetailsFragment;

        protected List<ContainerJobDetailEntity> Parts { get; set; }
        public Action Reclassify { get; set; }

        private bool IsReclassifyInProgress
        {
            get => State.GetBoolean("IsReclassifyInProgress");
            set => State.PutBoolean("IsReclassifyInProgress", value);
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            RepairReasons = new List<ReasonEntity>();
            // Parts only exists after OnCreate, so SetParts, GetParts and SetPart rely on the
            // activity having been created.
            Parts = new List<ContainerJobDetailEntity>();
        }

        protected override ContainerJobDetailsFragment CreateContainerJobDetailsFragment(int startAtPage = 0)
        {
            return RepairContainerJobDetailsFragment.NewRepairContainerJobDetailsInstance(startAtPage);
        }

        public void SetTag(string tag)
        {
            // Fragment views must be touched on the UI thread, so callers on other threads are
            // marshalled here.
            RunOnUiThread(() =>
            {
                if(RepairContainerJobDetailsFragment != null)
                    RepairContainerJobDetailsFragment.SetTag(tag);
            });
        }

        public void SetSerialNumber(string serialNumber)
        {
            RunOnUiThread(() =>
            {
                if (RepairContainerJobDetailsFragment != null)
                    RepairContainerJobDetailsFragment.SetSerialNo(serialNumber);
            });
        }

        public void SetParts(IList<ContainerJobDetailEntity> jobParts)
        {
            // Contents are replaced in place, so a list previously returned by GetParts stays the
            // same object and sees the new parts.
            Parts.Clear();
            Parts.AddRange(jobParts);

            if (PartsChanged != null)
            {
                PartsChanged();
            }
        }

        public void SetReclassifyActions(IList<ActionEntity> actions)
        {
            ReclassifyActions.Clear();
            ReclassifyActions.AddRange(actions);
        }

        public ActionEntity GetReclassifyAction()
        {
            return SelectedReclassifyAction;
        }

        public IList<ContainerJobDetailEntity> GetParts()
        {
            return Parts;
        }

        public void SetPart(ContainerJobDetailEntity part)
        {
            // Only the first part with the same ContainerTypeId is updated, and only its Quantity.
            // For example, with parts of type 3 and 5, a part of type 5 with quantity 2 sets the
            // type-5 part's quantity to 2.
            var existingPart = Parts.FirstOrDefault(p => p.ContainerTypeId == part.ContainerTypeId);

            if (existingPart != null)
            {
                existingPart.Quantity = part.Quantity;
            }
            else
            {
                throw new ArgumentOutOfRangeException("No Part matches part provided in SetPart. This should never be the case.");
            }
        }

        public override void SetSelectedContainerType(ContainerTypeEntity containerType)
        {
            base.SetSelectedContainerType(containerType);

            if (ContainerTypeChanged != null)
            {
                ContainerTypeChanged();
            }
        }

        public void ShowReclassify()
        {
            var dialog = ReclassifyDialog.NewInstance(this, ReclassifyActions);
            
            dialog.Show(SupportFragmentManager, "RECLASSIFY_DIALOG");
        }

        public void CommitReclassify(int actionId)
        {
            // An unknown actionId leaves the selection null, yet Reclassify is still raised.
            SelectedReclassifyAction = ReclassifyActions.FirstOrDefault(a => a.ActionId == actionId);

            if (Reclassify != null)
            {
                Reclassify();
            }
        }

        public void CancelReclassify()
        {
            IsReclassifyInProgress = false;
        }
    }
}
