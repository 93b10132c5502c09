/*
 * OnCreateActivity builds the three tab fragments once, and the tab listener swaps them into one
 * container as the action bar tab changes. The owning code drives the screen through the Set and
 * Activate methods and hears back through the Action properties. Several aliases route the review
 * page's callbacks to the same handlers. SetJob, SetPhotos and SetNoSignatureReasons store state
 * that the pages read back. The lookup getters instead build a new list on each call by
 * broadcasting a request message whose callback fills that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.View;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using ActionBar = AndroidX.AppCompat.App.ActionBar;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    using SetPhotoRequestType = SYNOLIO.Mobile.GarvoTra.Client.View.SetPhotoRequestType;

    /// <summary>
    /// Screen of a collection job: a details tab with the job's pager of steps (the fragment each
    /// job kind creates), an access notes tab and a photos tab. The pages read the job and its
    /// lookups back through ICollectionJobContext.
    /// </summary>
    public abstract class CollectionJobEditorView : MobileActionBarActivity, ICollectionJobEditorView, ICollectionJobContext, ActionBar.ITabListener
    {
        /// <summary>
        /// Created once per OnCreateActivity and reused each time its tab is selected.
        /// </summary>
        private CollectionJobDetailsFragment detailsFragment;
        private CollectionJobAccessNotesFragment accessNotesFragment;
        private CollectionJobImagesFragment imagesFragment;

        private ActionBar.Tab detailsTab;
        private ActionBar.Tab accessNotesTab;
        private ActionBar.Tab imagesTab;

        /// <summary>
        /// Starts empty and is replaced by a copy on each set, so GetNoSignatureReasons never
        /// returns null.
        /// </summary>
        private List<ReasonEntity> noSignatureReasons = new List<ReasonEntity>();

        public CollectionJobEntity CollectionJob { get; private set; }

        /// <summary>
        /// Cleared and refilled by SetPhotos, never replaced, so a caller holding this list sees
        /// the new photos.
        /// </summary>
        public List<ImageFile> Photos { get; } = new List<ImageFile>();

        /// <summary>
        /// Callbacks to the owning code. Cancel is raised by the back button.
        /// </summary>
        public Action Cancel { get; set; }
        public Action Save { get; set; }
        public Action TakePhoto { get; set; }
        public Action CaptureCustomerSignature { get; set; }
        public Action CaptureDriverSignature { get; set; }
        public Action<ReasonEntity> NoCustomerSignatureReasonSelected { get; set; }
        public Action<ReasonEntity> NoDriverSignatureReasonSelected { get; set; }
        public Action<ImageFile> DeletePhoto { get; set; }

        /// <summary>
        /// The review page's Complete is the editor's Save; the no-signature reasons go to the
        /// editor's handlers under their other names.
        /// </summary>
        public Action Complete { get => Save; set => Save = value; }
        /// <summary>
        /// These aliases have no storage of their own. Setting either name replaces the same
        /// handler as the editor's name.
        /// </summary>
        public Action<ReasonEntity> CustomerNoSignatureReasonSelected { get => NoCustomerSignatureReasonSelected; set => NoCustomerSignatureReasonSelected = value; }
        public Action<ReasonEntity> DriverNoSignatureReasonSelected { get => NoDriverSignatureReasonSelected; set => NoDriverSignatureReasonSelected = value; }

        /// <summary>
        /// Raised by the details pager when it moves to another page; the job keeps its page.
        /// </summary>
        public Action<int> PageSelected { get; set; }

        /// <summary>
        /// Each pager page change is written to the current job, so the position travels with the
        /// job object. SetJob must have set CollectionJob before a page changes.
        /// </summary>
        protected CollectionJobEditorView()
        {
            PageSelected = position => CollectionJob.PageIndex = position;
        }

        protected abstract CollectionJobDetailsFragment CreateCollectionJobDetailsFragment();

        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);

            // Supplies the container that the tab fragments are swapped into.
            SetContentView(Resource.Layout.collection_job_editor_view);

            detailsFragment = CreateCollectionJobDetailsFragment();
            accessNotesFragment = new CollectionJobAccessNotesFragment();
            imagesFragment = new CollectionJobImagesFragment();

            SupportActionBar.NavigationMode = ActionBar.NavigationModeTabs;
            detailsTab = AddTab(Resource.Drawable.icon_job);
            accessNotesTab = AddTab(Resource.Drawable.notes_has);
            imagesTab = AddTab(Resource.Drawable.footer_camera);
        }

        /// <summary>
        /// Back does not finish the activity here. The Cancel handler decides what happens, and
        /// with no handler set, back does nothing.
        /// </summary>
        public override void OnBackPressed()
        {
            Cancel?.Invoke();
        }

        private ActionBar.Tab AddTab(int iconId)
        {
            var tab = SupportActionBar.NewTab();
            tab.SetIcon(iconId);
            tab.SetTabListener(this);
            // Tabs are added unselected, so no fragment is shown until a tab is selected, for
            // example by an Activate call.
            SupportActionBar.AddTab(tab, false);
            return tab;
        }

        public void OnTabSelected(ActionBar.Tab tab, FragmentTransaction ft)
        {
            // Each tab replaces the container's content with its own fragment. Reselecting and
            // unselecting need no work, because Replace already removes the previous fragment.
            if (tab == detailsTab)
                ft.Replace(Resource.Id.collection_job_editor_container, detailsFragment);
            else if (tab == accessNotesTab)
                ft.Replace(Resource.Id.collection_job_editor_container, accessNotesFragment);
            else if (tab == imagesTab)
                ft.Replace(Resource.Id.collection_job_editor_container, imagesFragment);
        }

        public void OnTabReselected(ActionBar.Tab tab, FragmentTransaction ft)
        {
        }

        public void OnTabUnselected(ActionBar.Tab tab, FragmentTransaction ft)
        {
        }

        /// <summary>
        /// The signature steps are pages of the details pager, so they open the details tab.
        /// </summary>
        public void ActivateJobPage()
        {
            // Selecting the tab runs the listener above, which swaps in the details fragment.
            RunOnUiThread(() => SupportActionBar.SelectTab(detailsTab));
        }

        public void ActivateImagesPage()
        {
            RunOnUiThread(() => SupportActionBar.SelectTab(imagesTab));
        }

        public void ActivateCustomerSignaturePage()
        {
            RunOnUiThread(() => SupportActionBar.SelectTab(detailsTab));
        }

        public void ActivateDriverSignaturePage()
        {
            RunOnUiThread(() => SupportActionBar.SelectTab(detailsTab));
        }

        public void SetJob(JobEntity job)
        {
            // A job of any other kind leaves CollectionJob null.
            CollectionJob = job as CollectionJobEntity;
            RunOnUiThread(() =>
            {
                // The details fragment is refreshed only while its view exists.
                if (detailsFragment.View != null)
                    detailsFragment.Refresh();
            });
        }

        public void SetPhotos(IList<ImageFile> images, SetPhotoRequestType setPhotoRequestType)
        {
            // The images tab receives the same items that Photos now holds.
            Photos.Clear();
            Photos.AddRange(images);
            imagesFragment.SetPhotos(images);
        }

        public void SetNoSignatureReasons(IList<ReasonEntity> noSignatureReasons)
        {
            // Copied, so later changes to the caller's list do not reach the pages.
            this.noSignatureReasons = noSignatureReasons.ToList();
        }

        public List<ReasonEntity> GetNoSignatureReasons() => noSignatureReasons;

        public List<ContainerTypeEntity> GetContainerTypes()
        {
            var containerTypes = new List<ContainerTypeEntity>();
            // The list holds whatever the message callback added by the time Broadcast returns.
            // Materials and actions are fetched the same way.
            Broadcast(new GetAllEntitiesMessage<ContainerTypeEntity>(all => containerTypes.AddRange(all)));
            return containerTypes;
        }

        public List<MaterialEntity> GetMaterials()
        {
            var materials = new List<MaterialEntity>();
            Broadcast(new GetAllEntitiesMessage<MaterialEntity>(all => materials.AddRange(all)));
            return materials;
        }

        public List<ActionEntity> GetActions()
        {
            var actions = new List<ActionEntity>();
            Broadcast(new GetAllEntitiesMessage<ActionEntity>(all => actions.AddRange(all)));
            return actions;
        }

        public SysUserEntity GetLoggedInUser() => LoggedInUserHelper.GetLoggedInUser(ApplicationManager.Instance);

        /// <summary>
        /// The job's supplier site is the site it disposes at.
        /// </summary>
        public DisposalSupplierSiteEntity GetDisposalSite()
        {
            DisposalSupplierSiteEntity disposalSite = null;
            // Without a supplier site id, null is returned without broadcasting. Null is also
            // returned if the callback never sets the site.
            if (CollectionJob.SupplierSiteId.HasValue)
            {
                Broadcast(new GetEntityByIdMessage<DisposalSupplierSiteEntity>(CollectionJob.SupplierSiteId.Value, false, site => disposalSite = site));
            }

            return disposalSite;
        }
    }
}
