/*
 * Ties a drop-container job editor to its DropContainerJobDetailsFragment. Getters read the serial
 * number and tag straight from the fragment, while setters post their writes to the UI thread. The
 * chosen delivered container type is held on the view, and its id is copied onto ContainerJob
 * whenever a non-null type is set.
 */
using System.Collections.Generic;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Fragments;
using SYNOLIO.Mobile.GarvoTra.Client.Container.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Container
{
    public class DropContainerJobEditorView : ContainerJobEditorView, IDropContainerJobEditorView, IContainerDeliveredContext
    {
        /// <summary>
        /// Null when the base fragment is missing or is not a DropContainerJobDetailsFragment;
        /// every getter below then returns null and every setter does nothing.
        /// </summary>
        protected DropContainerJobDetailsFragment DropContainerJobDetailsFragment => ContainerJobDetailsFragment as DropContainerJobDetailsFragment;
        protected ContainerTypeEntity SelectedDeliveredContainerType { get; set; }

        #region implementation of View
        protected override void OnCreate(global::Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);  
        }

        #endregion

        #region Implementation of ContainerJobEditorView
        /// <summary>
        /// The base editor calls this to build its details fragment; startAtPage is passed through
        /// unchanged.
        /// </summary>
        protected override ContainerJobDetailsFragment CreateContainerJobDetailsFragment(int startAtPage = 0)
        {
            return DropContainerJobDetailsFragment.NewDropContainerJobDetailsInstance(startAtPage);
        }
        #endregion

        #region Implementation of IDropContainerJobEditorView
        public string GetDeliveredSerialNo()
        {
            return DropContainerJobDetailsFragment?.GetSerialNo();
        }

        /// <summary>
        /// The write is queued on the UI thread, and the fragment is read again inside the lambda,
        /// so it is the fragment present when the lambda runs that gets the value.
        /// </summary>
        public void SetDeliveredSerialNo(string serialNo)
        {
            RunOnUiThread(() =>
            {
                DropContainerJobDetailsFragment?.SetSerialNo(serialNo);
            });
        }

        public void SetExpectedSerialNo(string serialNo)
        {
            RunOnUiThread(() =>
            {
                DropContainerJobDetailsFragment?.SetExpectedSerialNo(serialNo);
            });
        }

        public string GetDeliveredTag()
        {
            return DropContainerJobDetailsFragment?.GetTag();
        }

        public void SetExpectedTag(string tag)
        {
            RunOnUiThread(() =>
            {
                DropContainerJobDetailsFragment?.SetExpectedTag(tag);
            });
        }

        public void SetDeliveredTag(string tag)
        {
            RunOnUiThread(() =>
            {
                DropContainerJobDetailsFragment?.SetTag(tag);
            });
        }

        public ContainerTypeEntity GetSelectedDeliveredContainerType()
        {
            return SelectedDeliveredContainerType;
        }

        /// <summary>
        /// Explicit interface member that forwards to the inherited GetContainerTypes, so the
        /// interface and the base class share one list.
        /// </summary>
        IList<ContainerTypeEntity> IContainerDeliveredContext.GetContainerTypes()
        {
            return GetContainerTypes();
        }

        /// <summary>
        /// A null type clears the stored selection but leaves ContainerJob.DeliveredContainerTypeId
        /// at its previous value.
        /// </summary>
        public void SetSelectedDeliveredContainerType(ContainerTypeEntity type)
        {
            SelectedDeliveredContainerType = type;
            if(SelectedDeliveredContainerType != null)
                ContainerJob.DeliveredContainerTypeId = SelectedDeliveredContainerType.ContainerTypeId;
        }
        #endregion
    }
}
