/*
 * Editor activity for removal jobs. It swaps in the removal-specific details fragment and keeps
 * the list of tip locations along with the selected one. Tag and serial-number updates are posted
 * to the UI thread and reach the fragment only if it exists. A selection is resolved against the
 * stored list by id, so SetTipLocations must run before SetSelectedTipLocation.
 */
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Fragments;
using SYNOLIO.Mobile.GarvoTra.Entity;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using System;
using SYNOLIO.Mobile.GarvoTra.Client.Container.View;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Container
{
    public class RemovalContainerJobEditorView : ContainerJobEditorView, IRemovalContainerJobEditorView, IRemovalContainerJobContext
    {
        /// <summary>
        /// Null if the details fragment has not been created yet or is of another type.
        /// </summary>
        protected RemovalContainerJobDetailsFragment RemovalContainerJobDetailsFragment => ContainerJobDetailsFragment as RemovalContainerJobDetailsFragment;

        public Action<TipLocationEntity> SelectedTipLocationChanged { get; set; }

        protected List<TipLocationEntity> TipLocations { get; private set; }

        protected TipLocationEntity SelectedTipLocation { get; set; }

        public RemovalContainerJobEditorView()
        {
            TipLocations = new List<TipLocationEntity>();
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
        }

        protected override ContainerJobDetailsFragment CreateContainerJobDetailsFragment(int startAtPage = 0)
        {
            return RemovalContainerJobDetailsFragment.NewRemovalContainerJobDetailsInstance(startAtPage);
        }

        public void SetTag(string tag)
        {
            // The null check runs inside the posted action, so it sees the fragment as it is when
            // the UI thread executes it.
            RunOnUiThread(() =>
            {
                if (RemovalContainerJobDetailsFragment != null)
                {
                    RemovalContainerJobDetailsFragment.SetTag(tag);
                }
            });
        }

        public void SetRemovedSerialNumber(string serialNo)
        {
            RunOnUiThread(() =>
            {
                if (RemovalContainerJobDetailsFragment != null)
                {
                    RemovalContainerJobDetailsFragment.SetSerialNo(serialNo);
                }
            });
        }

        public TipLocationEntity GetSelectedTipLocation()
        {
            return SelectedTipLocation;
        }

        public void SetSelectedTipLocation(TipLocationEntity tipLocation)
        {
            // The stored list entry with the same TipLocationId is kept, not the argument itself.
            // If no entry matches, or the argument is null, the selection becomes null.
            // RemovedTipLocationId then keeps its earlier value and no event is raised.
            SelectedTipLocation = tipLocation == null
                ? null
                : TipLocations.FirstOrDefault(c => c.TipLocationId == tipLocation.TipLocationId);

            if (SelectedTipLocation != null)
            {
                ContainerJob.RemovedTipLocationId = SelectedTipLocation.TipLocationId;

                if (SelectedTipLocationChanged != null)
                {
                    SelectedTipLocationChanged(SelectedTipLocation);
                }
            }
        }

        public void SetTipLocations(IList<TipLocationEntity> tipLocations)
        {
            // Replaces the contents of the existing list but leaves SelectedTipLocation untouched.
            TipLocations.Clear();
            TipLocations.AddRange(tipLocations);
        }

        public IList<TipLocationEntity> GetTipLocations()
        {
            // Returns the live list, so changes made by callers alter the list that selection
            // lookups use.
            return TipLocations;
        }
    }
}
