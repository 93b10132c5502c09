/*
 * Adds tip location and reclassify handling to the container job editor for exchange jobs. Scanned
 * tags and serial numbers go to the removed or delivered fields, depending on the wizard page. On
 * activation it reloads tip locations filtered to the job's company outlet and loads
 * business-specific actions, each through a broadcast message whose callback fills a list and the
 * view. On deactivation it stores the view's tip location choice, and OnSave writes that choice
 * into the job before the base save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Container.View;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Container{
	public class ExchangeContainerJobEditorController : ContainerJobEditorController<IExchangeContainerJobEditorView>{
		protected List<TipLocationEntity> TipLocations { get; private set; }

		protected TipLocationEntity SelectedTipLocation { get; private set; }

		protected List<ActionEntity> ReclassifyActions { get; private set; }

		protected ActionEntity SelectedReclassifyAction { get; private set; }

		public ExchangeContainerJobEditorController(IBroadcastController broadcastController, ITagReadHelper tagReadHelper, IToaster toaster) : base(broadcastController, tagReadHelper, toaster){
			TipLocations = new List<TipLocationEntity>();
			ReclassifyActions = new List<ActionEntity>();
		}

		public override void AttachView(IExchangeContainerJobEditorView viewType){
			base.AttachView(viewType);

			viewType.Reclassify += OnReclassify;
		}

		protected override void SetViewTag(string tag){
			// A tag scanned on any other wizard page is dropped.
			if(View.IsWizardOnRemoveScanPage()){
				View.SetRemovedTag(tag);
			} else if(View.IsWizardOnDeliverScanPage()){
				View.SetDeliveredTag(tag);
			}
		}

		protected override void SetViewSerialNumber(string serialNumber){
			if(View.IsWizardOnRemoveScanPage()){
				View.SetRemovedSerialNo(serialNumber);
			} else if(View.IsWizardOnDeliverScanPage()){
				View.SetDeliveredSerialNo(serialNumber);
			}
		}

		protected override void OnFirstActivated(object sender, EventArgs e){
			base.OnFirstActivated(sender, e);

			RefreshTipLocations();

			// Matches the job's stored removed tip location id against the filtered list, so the
			// selection is null if that location is absent.
			SelectedTipLocation = TipLocations.FirstOrDefault(tl => tl.TipLocationId == ContainerJob.RemovedTipLocationId);
		}

		protected override void OnActivated(object sender, EventArgs e){
			base.OnActivated(sender, e);

			// Subscribed on each activation and removed in OnDeactivated, so handlers do not pile
			// up across activations.
			ApplicationManager.Instance.AppDataRefreshed += OnAppDataRefreshed;

			RefreshTipLocations();

			View.SetSelectedTipLocation(SelectedTipLocation);

			RefreshReclassifyActions();
		}

		protected override void OnDeactivated(object sender, EventArgs e){
			ApplicationManager.Instance.AppDataRefreshed -= OnAppDataRefreshed;

			// Keeps the view's choice so that OnSave and the next activation can use it.
			SelectedTipLocation = View.GetSelectedTipLocation();

			base.OnDeactivated(sender, e);
		}

		protected override void OnSave(){
			// A null selection leaves the job's existing id unchanged rather than clearing it.
			if(SelectedTipLocation != null){
				ContainerJob.RemovedTipLocationId = SelectedTipLocation.TipLocationId;
			}

			base.OnSave();
		}

		private void OnAppDataRefreshed(object sender, EventArgs e){
			RefreshTipLocations();
		}

		private void OnReclassify(){
			var actionEntity = View.GetReclassifyAction();

			// Without a chosen action, an error dialog is shown and the job is not reclassified.
			if(actionEntity == null){
				Broadcast(new ShowMessageDialogMessage(this, Resources.strings.Error, Resources.strings.PleaseSelectReclassifyAction));
				return;
			}

			ReclassifyHelper.ReclassifyJob(this, ContainerJob, actionEntity);
		}

		private void RefreshTipLocations(){
			Broadcast(new GetAllEntitiesMessage<TipLocationEntity>(tipLocations =>{
				TipLocations.Clear();

				// With an outlet set, only locations with that same outlet id are kept, and
				// locations with no outlet are excluded. Without an outlet, every location is
				// kept.
				if(ContainerJob.CompanyOutletId != null){
					foreach(var tipLocation in tipLocations){
						if(tipLocation.CompanyOutletId != null && tipLocation.CompanyOutletId.Value == ContainerJob.CompanyOutletId.Value){
							TipLocations.Add(tipLocation);
						}
					}
				} else{
					TipLocations.AddRange(tipLocations);
				}

				if(SelectedTipLocation != null){
					// Re-matches by id against the new list, so the selection becomes null if it
					// was filtered out.
					SelectedTipLocation = TipLocations.FirstOrDefault(tl => tl.TipLocationId == SelectedTipLocation.TipLocationId);
				}

				View.SetTipLocations(TipLocations);
				View.SetSelectedTipLocation(SelectedTipLocation);
			}));
		}

		private void RefreshReclassifyActions(){
			Broadcast(new GetAllEntitiesMessage<ActionEntity>(actions =>{
				// Only business-specific actions are offered, sorted by description.
				var filteredActions = actions.Where(action => action.ActionType == ActionEntity.ActionTypeEnum.BusinessSpecific).OrderBy(a => a.Description);

				ReclassifyActions.Clear();
				ReclassifyActions.AddRange(filteredActions);

				View.SetReclassifyActions(ReclassifyActions);
			}));
		}
	}
}
