/*
 * Edits a removal job's tip location. It loads tip locations, keeping only those of the job's
 * company outlet when the job has one. It tracks the selection across activations by re-resolving
 * it by id whenever the list is reloaded. It writes the chosen id into the job on save. While the
 * editor is active, it also reloads the list whenever application data is refreshed.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Container.View;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Container
{
    public class RemovalContainerJobEditorController : ContainerJobEditorController<IRemovalContainerJobEditorView>
    {
        /// <summary>
        /// Filled only by RefreshTipLocations and handed to the view after each reload.
        /// </summary>
        protected List<TipLocationEntity> TipLocations { get; private set; }
        /// <summary>
        /// Held by the controller between activations, because the view's selection is read back on
        /// deactivation and save.
        /// </summary>
        protected TipLocationEntity SelectedTipLocation { get; private set; }

        public RemovalContainerJobEditorController(IBroadcastController broadcastController, ITagReadHelper tagReadHelper, IToaster toaster)
            : base(broadcastController, tagReadHelper, toaster)
        {
            TipLocations = [];
        }
        protected override void SetViewTag(string tag)
        {
            View.SetTag(tag);
        }

        protected override void SetViewSerialNumber(string serialNumber)
        {
            // In this editor, the scanned serial number fills the view's removed serial number
            // field.
            View.SetRemovedSerialNumber(serialNumber);
        }

        protected override void OnFirstActivated(object sender, System.EventArgs e)
        {
            base.OnFirstActivated(sender, e);

            RefreshTipLocations();

            // Resolves the job's stored RemovedTipLocationId against TipLocations and leaves the
            // selection null if the list has no entry with that id.
            SelectedTipLocation = TipLocations.FirstOrDefault(tl => tl.TipLocationId == ContainerJob.RemovedTipLocationId);
        }

        protected override void OnActivated(object sender, System.EventArgs e)
        {
            base.OnActivated(sender, e);

            // Subscribed on each activation and unsubscribed on each deactivation, so the handler
            // is attached only while the editor is active.
            ApplicationManager.Instance.AppDataRefreshed += OnAppDataRefreshed;

            RefreshTipLocations();

            View.SetSelectedTipLocation(SelectedTipLocation);
        }

        protected override void OnDeactivated(object sender, System.EventArgs e)
        {
            ApplicationManager.Instance.AppDataRefreshed -= OnAppDataRefreshed;

            // Captured so the next activation can restore the same selection in the view.
            this.SelectedTipLocation = View.GetSelectedTipLocation();

            base.OnDeactivated(sender, e);
        }

        protected override void OnSave()
        {
            this.SelectedTipLocation = View.GetSelectedTipLocation();
            // With no selection, the job keeps whatever RemovedTipLocationId it already had.
            if (this.SelectedTipLocation is not null)
            {
                this.ContainerJob.RemovedTipLocationId = this.SelectedTipLocation.TipLocationId;
            }

            base.OnSave();
        }

        private void OnAppDataRefreshed(object sender, System.EventArgs e)
        {
            RefreshTipLocations();
        }

        private void RefreshTipLocations()
        {
            Broadcast(new GetAllEntitiesMessage<TipLocationEntity>(tipLocations =>
            {
                this.TipLocations.Clear();

                // When the job has an outlet, tip locations without an outlet or with a different
                // one are excluded; without a job outlet, every tip location is listed.
                if (ContainerJob.CompanyOutletId is not null)
                {
                    foreach (var tipLocation in tipLocations)
                    {
                        if (tipLocation.CompanyOutletId is not null
                            && tipLocation.CompanyOutletId.Value == ContainerJob.CompanyOutletId)
                        {
                            this.TipLocations.Add(tipLocation);
                        }
                    }
                }
                else
                {
                    this.TipLocations.AddRange(tipLocations);
                }

                // The selection is looked up again by id in the new list. Example: selected id 7
                // that is no longer listed becomes null, and the view shows no selection.
                if (this.SelectedTipLocation is not null)
                {
                    SelectedTipLocation = TipLocations.FirstOrDefault(tl => tl.TipLocationId == this.SelectedTipLocation.TipLocationId);
                }

                View.SetTipLocations(TipLocations);
                View.SetSelectedTipLocation(SelectedTipLocation);
            }));
        }
    }
}
