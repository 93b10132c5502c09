/*
 * Edits an exchange container job, in which one container is removed and another delivered,
 * through an ExchangeContainerJobDetailsFragment. Serial numbers and tags for both sides are read
 * from or written to that fragment, and most writes are posted to the UI thread. The view keeps
 * the tip location list, the reclassify actions and the current selections, and copies each
 * selected id onto ContainerJob. Reclassifying runs in this order: SetReclassifyActions fills the
 * list, ShowReclassify opens the dialog, and CommitReclassify records the chosen action and raises
 * Reclassify.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Dialog;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Fragments;
using SYNOLIO.Mobile.GarvoTra.Client.Container.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Container
{
    public class ExchangeContainerJobEditorView : ContainerJobEditorView, 
        IExchangeContainerJobEditorView, 
        IContainerRemovedView, 
        IReclassifiableJobEditorView, 
        IContainerDeliveredContext,
        ReclassifyDialog.IReclassifyContext
    {
        /// <summary>
        /// The same list instance is kept for the view's lifetime; SetReclassifyActions replaces
        /// its contents, and ShowReclassify and CommitReclassify read from it.
        /// </summary>
        private readonly List<ActionEntity> ReclassifyActions = new(){};
        private ActionEntity SelectedReclassifyAction;

        const string StateKey = "ExchangeContainerJobEditorView_State";
        /// <summary>
        /// Written into the saved instance state under StateKey, and replaced from the saved bundle
        /// in OnCreate.
        /// </summary>
        private Bundle State = new Bundle();
        protected ExchangeContainerJobDetailsFragment ExchangeContainerJobDetailsFragment => ContainerJobDetailsFragment as ExchangeContainerJobDetailsFragment;

        public ExchangeContainerJobEditorView()
        {
            TipLocations = new List<TipLocationEntity>();
        }

        #region implementation of View
        public Action<TipLocationEntity> SelectedTipLocationChanged { get; set; }
        protected List<TipLocationEntity> TipLocations { get; private set; }
        protected TipLocationEntity SelectedTipLocation { get; set; }
        protected override void OnCreate(global::Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
            // On a first launch the bundle is null, so State keeps its empty Bundle.
            if (bundle != null)
            {
                State = bundle.GetBundle(StateKey);
            }
        }
        #endregion

        #region Implementation of ExchangeContainerContext
        protected override ContainerJobDetailsFragment CreateContainerJobDetailsFragment(int startAtPage = 0)
        {
            return ExchangeContainerJobDetailsFragment.NewExchangeContainerJobDetailsInstance(startAtPage);
        }

        /// <summary>
        /// State is stored before the base call, so it sits in outState alongside whatever the base
        /// class saves.
        /// </summary>
        protected override void OnSaveInstanceState(global::Android.OS.Bundle outState)
        {
            outState.PutBundle(StateKey, State);
            base.OnSaveInstanceState(outState);
        }
        #endregion

        #region Implementation of IExchangeContainerJobEditorView
        public string GetDeliveredSerialNo()
        {
            return ExchangeContainerJobDetailsFragment?.GetDeliveredSerial();
        }

        public void SetDeliveredSerialNo(string serialNo)
        {
            RunOnUiThread(() => { ExchangeContainerJobDetailsFragment?.SetDeliveredSerial(serialNo); });
        }

        public string GetRemovedSerialNo()
        {
            return ExchangeContainerJobDetailsFragment?.GetRemovedSerial();
        }

        public void SetRemovedSerialNo(string serialNo)
        {
            RunOnUiThread(() => { ExchangeContainerJobDetailsFragment?.SetRemovedSerial(serialNo); });
        }

        public void SetRemovedExpectedSerialNo(string serialNo)
        {
            ExchangeContainerJobDetailsFragment?.SetRemovedExpectedSerial(serialNo);
        }

        public string GetDeliveredTag()
        {
            return ExchangeContainerJobDetailsFragment?.GetDeliveredTag();
        }

        public void SetDeliveredTag(string tag)
        {
            RunOnUiThread(() => { ExchangeContainerJobDetailsFragment?.SetDeliveredTag(tag); });
        }

        public string GetRemovedTag()
        {
            return ExchangeContainerJobDetailsFragment?.GetRemovedTag();
        }

        public void SetRemovedTag(string tag)
        {
            RunOnUiThread(() => { ExchangeContainerJobDetailsFragment?.SetRemovedTag(tag); });
        }

        public void SetRemovedExpectedTag(string tag)
        {
            RunOnUiThread(() => { ExchangeContainerJobDetailsFragment?.SetRemovedExpectedTag(tag); });
        }
        /// <summary>
        /// Returns false when the fragment is missing or is not the exchange type.
        /// </summary>
        public bool IsWizardOnRemoveScanPage()
        {
            return ExchangeContainerJobDetailsFragment != null && ExchangeContainerJobDetailsFragment.IsWizardOnRemoveScanPage();
        }

        public bool IsWizardOnDeliverScanPage()
        {
            return ExchangeContainerJobDetailsFragment != null && ExchangeContainerJobDetailsFragment.IsWizardOnDeliverScanPage();
        }

        /// <summary>
        /// Replaces the list contents; a null argument would make AddRange throw after the list had
        /// already been cleared.
        /// </summary>
        public void SetReclassifyActions(IList<ActionEntity> actions)
        {
            ReclassifyActions.Clear();
            ReclassifyActions.AddRange(actions);
        }

        public ActionEntity GetReclassifyAction()
        {
            return SelectedReclassifyAction;
        }

        public TipLocationEntity GetSelectedTipLocation()
        {
            return SelectedTipLocation;
        }

        /// <summary>
        /// The selection is the matching entry from TipLocations, not the passed object. With
        /// locations 3 and 7 loaded, passing id 7 selects that entry, sets RemovedTipLocationId to
        /// 7 and raises SelectedTipLocationChanged. Passing id 9, or null, clears the selection,
        /// leaves RemovedTipLocationId unchanged and raises nothing.
        /// </summary>
        public void SetSelectedTipLocation(TipLocationEntity tipLocation)
        {
            SelectedTipLocation = tipLocation == null ? null : TipLocations.FirstOrDefault(c => c.TipLocationId == tipLocation.TipLocationId);

            if (SelectedTipLocation != null)
            {
                ContainerJob.RemovedTipLocationId = SelectedTipLocation.TipLocationId;

                SelectedTipLocationChanged?.Invoke(SelectedTipLocation);
            }
        }

        /// <summary>
        /// Replaces the list contents without re-checking SelectedTipLocation against the new
        /// entries.
        /// </summary>
        public void SetTipLocations(IList<TipLocationEntity> tipLocations)
        {
            TipLocations.Clear();
            TipLocations.AddRange(tipLocations);
        }

        /// <summary>
        /// The view itself is passed as the dialog's IReclassifyContext; the dialog reaches
        /// CommitReclassify through it.
        /// </summary>
        public void ShowReclassify()
        {
            var fragment = ReclassifyDialog.NewInstance(this, ReclassifyActions);
            fragment.Show(SupportFragmentManager, "RECLASSIFY_DIALOG");
        }

        /// <summary>
        /// Returns the live list, so callers see any later SetTipLocations changes.
        /// </summary>
        public IList<TipLocationEntity> GetTipLocations()
        {
            return TipLocations;
        }

        /// <summary>
        /// If no action has this id, SelectedReclassifyAction becomes null, yet Reclassify is still
        /// raised; handlers read the result through GetReclassifyAction.
        /// </summary>
        public void CommitReclassify(int actionId)
        {
            SelectedReclassifyAction = ReclassifyActions.FirstOrDefault(a => a.ActionId == actionId);
            Reclassify?.Invoke();
        }
        public ContainerTypeEntity GetSelectedDeliveredContainerType()
        {
            return SelectedDeliveredContainerType;
        }

        IList<ContainerTypeEntity> IContainerDeliveredContext.GetContainerTypes()
        {
            return GetContainerTypes();
        }

        /// <summary>
        /// As with tip locations, a null type clears the selection but keeps the previous
        /// DeliveredContainerTypeId on the job.
        /// </summary>
        public void SetSelectedDeliveredContainerType(ContainerTypeEntity type)
        {
            SelectedDeliveredContainerType = type;
            if (SelectedDeliveredContainerType != null)
                ContainerJob.DeliveredContainerTypeId = SelectedDeliveredContainerType.ContainerTypeId;
        }
        /// <summary>
        /// Raised only by CommitReclassify, after SelectedReclassifyAction has been set.
        /// </summary>
        public System.Action Reclassify { get; set; }
        protected ContainerTypeEntity SelectedDeliveredContainerType { get; set; }
        #endregion
    }
}
