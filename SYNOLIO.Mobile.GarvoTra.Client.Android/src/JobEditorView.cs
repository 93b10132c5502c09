/*
 * Job editor activity that shows one action-bar tab at a time in fragmentContainer: job details,
 * photos, customer signature and driver signature. The activity holds the job, the photo list and
 * the no-signature reasons. The controller sets these through SetJob, SetPhotos and
 * SetNoSignatureReasons, and each setter refreshes every page on the UI thread. The page fragments
 * read the activity's state in Refresh and report user actions through the activity's delegates.
 * The selected tab's name is remembered and selected again in OnResume. Subclasses add tabs by
 * overriding AddTabs, SetCurrentTab and OnTabSelected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Client.Android.Widgets.Image;
using SYNOLIO.Mobile.Client.IO;
using AndroidX.ViewPager.Widget;
using ActionBar = AndroidX.AppCompat.App.ActionBar;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    using View = global::Android.Views.View;

    /// <summary>
    /// Job editor with one action-bar tab per page: details, photos, customer signature and driver
    /// signature. Subclasses add their own tabs through AddTabs and OnTabSelected.
    /// </summary>
    public abstract class JobEditorView : MobileActionBarActivity, IJobEditorView, ActionBar.ITabListener
    {
        /// <summary>
        /// Tab names used by SetCurrentTab and stored in _currentTabName; they are keys, not
        /// display text.
        /// </summary>
        protected const string TABNAME_DETAILS = "Details";
        protected const string TABNAME_IMAGES = "Images";
        protected const string TABNAME_CUSTOMERSIGNATURE = "CustomerSignature";
        protected const string TABNAME_DRIVERSIGNATURE = "DriverSignature";

        /// <summary>
        /// Last tab shown; OnResume selects it again, so the editor starts on the details tab.
        /// </summary>
        protected string _currentTabName = TABNAME_DETAILS;

        /// <summary>
        /// Compared by reference in OnTabSelected to decide which fragment to show.
        /// </summary>
        protected ActionBar.Tab _detailsTab;
        protected ActionBar.Tab _imagesTab;
        protected ActionBar.Tab _customerSignatureTab;
        protected ActionBar.Tab _driverSignatureTab;

        /// <summary>
        /// Created once in OnCreateActivity and reused each time their tab is chosen, so
        /// RefreshPages can reach them whether or not they are on screen.
        /// </summary>
        private JobDetailsFragment detailsFragment;
        private JobImagesFragment imagesFragment;
        private JobSignatureFragment customerSignatureFragment;
        private JobSignatureFragment driverSignatureFragment;

        /// <summary>
        /// The setters turn null into an empty list, so the pages can always enumerate these.
        /// </summary>
        private IList<ImageFile> photos = new List<ImageFile>();
        private IList<ReasonEntity> noSignatureReasons = new List<ReasonEntity>();

        public JobEntity Job { get; set; }

        public Action Cancel { get; set; }
        public Action Save { get; set; }
        public Action TakePhoto { get; set; }
        public Action CaptureCustomerSignature { get; set; }
        public Action CaptureDriverSignature { get; set; }
        public Action<ReasonEntity> NoCustomerSignatureReasonSelected { get; set; }
        public Action<ReasonEntity> NoDriverSignatureReasonSelected { get; set; }
        public Action<ImageFile> DeletePhoto { get; set; }

        /// <summary>
        /// Page of the job editor; its layout is chosen by the subclass.
        /// </summary>
        public abstract class JobFragment : AndroidX.Fragment.App.Fragment
        {
            /// <summary>
            /// The second constructor is the JNI form that Xamarin.Android uses when it builds a
            /// managed wrapper for an existing Java object.
            /// </summary>
            protected JobFragment()
            {
            }

            protected JobFragment(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            protected abstract int GetLayoutResourceId();

            /// <summary>
            /// Null when the fragment is not attached to a JobEditorView.
            /// </summary>
            protected JobEditorView JobEditor => Activity as JobEditorView;

            public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
            {
                // Only the inflated layout is used; the base result is discarded.
                base.OnCreateView(inflater, container, savedInstanceState);
                return inflater.Inflate(GetLayoutResourceId(), container, false);
            }

            public override void OnResume()
            {
                base.OnResume();
                // Each time the page is shown, it redraws from the activity's current state.
                Refresh();
            }

            public virtual void Refresh()
            {
            }
        }

        private class JobDetailsFragment : JobFragment
        {
            protected override int GetLayoutResourceId() => Resource.Layout.job_editor_details;

            public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
            {
                var view = base.OnCreateView(inflater, container, savedInstanceState);
                // Each edit writes through to the job at once. string.Concat joins the changed
                // text's characters into a string, and null text clears the notes.
                view.FindViewById<EditText>(Resource.Id.jobEditorDriverNotes).TextChanged += (s, e) =>
                {
                    if (JobEditor?.Job != null)
                        JobEditor.Job.DriverNotes = e.Text == null ? null : string.Concat(e.Text);
                };
                return view;
            }

            public override void Refresh()
            {
                if (View == null || JobEditor?.Job == null)
                    return;

                View.FindViewById<TextView>(Resource.Id.jobEditorDetails).Text = JobEditor.Job.Details;
                var notes = View.FindViewById<EditText>(Resource.Id.jobEditorDriverNotes);
                // Sets the text only when it differs, treating null notes as empty. Setting it
                // would fire TextChanged and move the cursor, so an unchanged value is left alone.
                // Example: null notes and an empty box compare equal, so nothing is set.
                if (notes.Text != (JobEditor.Job.DriverNotes ?? string.Empty))
                    notes.Text = JobEditor.Job.DriverNotes;
            }
        }

        private class JobImagesFragment : JobFragment
        {
            protected override int GetLayoutResourceId() => Resource.Layout.job_editor_images;

            public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
            {
                var view = base.OnCreateView(inflater, container, savedInstanceState);
                view.FindViewById<Button>(Resource.Id.jobEditorTakePhotoButton).Click += (s, e) => JobEditor?.TakePhoto?.Invoke();
                // The adapter starts with the photo list the activity held when the view was made;
                // Refresh hands it later lists.
                var adapter = new ImageGalleryPagerAdapter(Context, JobEditor.photos, Resources.GetString(Resource.String.CollectionPage_ImagesViewPage_Title), false);
                adapter.ItemDeleted += (s, e) =>
                {
                    // The position is checked against the current list before indexing. This page
                    // does not remove the photo itself; the list changes only when SetPhotos is
                    // called.
                    if (e.Position < JobEditor.photos.Count)
                        JobEditor.DeletePhoto?.Invoke(JobEditor.photos[e.Position]);
                };
                view.FindViewById<ViewPager>(Resource.Id.jobEditorImages).Adapter = adapter;
                return view;
            }

            public override void Refresh()
            {
                if (View == null)
                    return;

                ((ImageGalleryPagerAdapter)View.FindViewById<ViewPager>(Resource.Id.jobEditorImages).Adapter).SetPhotos(JobEditor.photos);
            }
        }

        private class JobSignatureFragment : JobFragment
        {
            /// <summary>
            /// Set before the fragment is shown; chooses between the customer and driver title, job
            /// fields and delegates.
            /// </summary>
            public bool IsCustomer { get; set; }

            protected override int GetLayoutResourceId() => Resource.Layout.job_editor_signature;

            public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
            {
                var view = base.OnCreateView(inflater, container, savedInstanceState);
                view.FindViewById<TextView>(Resource.Id.jobEditorSignatureTitle).SetText(IsCustomer ? Resource.String.CustomerSignature : Resource.String.DriverSignature);
                view.FindViewById<Button>(Resource.Id.jobEditorCaptureSignatureButton).Click += (s, e) =>
                {
                    if (IsCustomer)
                        JobEditor?.CaptureCustomerSignature?.Invoke();
                    else
                        JobEditor?.CaptureDriverSignature?.Invoke();
                };
                view.FindViewById<Spinner>(Resource.Id.jobEditorNoSignatureReason).ItemSelected += (s, e) =>
                {
                    // ElementAtOrDefault gives null for a position beyond the list instead of
                    // throwing.
                    var reason = JobEditor.noSignatureReasons.ElementAtOrDefault(e.Position);
                    // The first entry is the "select reason" placeholder, not a reason.
                    if (reason == null || reason.ReasonId < 0)
                        return;

                    if (IsCustomer)
                        JobEditor.NoCustomerSignatureReasonSelected?.Invoke(reason);
                    else
                        JobEditor.NoDriverSignatureReasonSelected?.Invoke(reason);
                };
                return view;
            }

            public override void Refresh()
            {
                if (View == null || JobEditor?.Job == null)
                    return;

                var job = JobEditor.Job;
                var signature = IsCustomer ? job.CustomerSignature : job.DriverSignature;
                var image = View.FindViewById<ImageView>(Resource.Id.jobEditorSignatureImage);
                // Null signature bytes clear the image.
                image.SetImageBitmap(signature == null ? null : BitmapFactory.DecodeByteArray(signature, 0, signature.Length));

                var reasons = JobEditor.noSignatureReasons;
                var spinner = View.FindViewById<Spinner>(Resource.Id.jobEditorNoSignatureReason);
                // The adapter is rebuilt on each refresh so spinner positions line up with indexes
                // in the current reason list.
                spinner.Adapter = new ArrayAdapter<string>(Activity, global::Android.Resource.Layout.SimpleSpinnerItem, reasons.Select(r => r.Description).ToArray());
                var reasonId = IsCustomer ? job.CustomerSignatureNotCapturedReasonId : job.DriverSignatureNotCapturedReasonId;
                // Gives -1 when no reason matches the stored id, and the spinner then keeps its
                // default position.
                var position = reasons.ToList().FindIndex(r => r.GetId() == reasonId);
                if (position >= 0)
                    spinner.SetSelection(position);
            }
        }

        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);

            SetContentView(Resource.Layout.activity_job_editor);

            // Both signature pages share one fragment class and differ only by IsCustomer.
            detailsFragment = new JobDetailsFragment();
            imagesFragment = new JobImagesFragment();
            customerSignatureFragment = new JobSignatureFragment { IsCustomer = true };
            driverSignatureFragment = new JobSignatureFragment { IsCustomer = false };

            // Switches the action bar to tab navigation so the tabs from AddTabs show.
            SupportActionBar.NavigationMode = ActionBar.NavigationModeTabs;
            AddTabs();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Selects the remembered tab again; on the first resume this is details.
            SetCurrentTab(_currentTabName);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.save_clear_menu, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.menu_save)
            {
                // Returns true so the save item counts as handled and is not passed to the base.
                Save?.Invoke();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed()
        {
            // Skips the base call, so back alone does not finish the activity; Cancel decides what
            // happens.
            Cancel?.Invoke();
        }

        /// <summary>
        /// Adds tabs in the order details, images, customer signature, driver signature, so details
        /// sits at index 0 unless a subclass override changes that.
        /// </summary>
        protected virtual void AddTabs()
        {
            _detailsTab = AddTab(Resource.Drawable.icon_job);
            _imagesTab = AddTab(Resource.Drawable.footer_camera);
            _customerSignatureTab = AddTab(Resource.Drawable.ic_action_assignment_ind);
            _driverSignatureTab = AddTab(Resource.Drawable.ic_action_assignment_turned_in);
        }

        private ActionBar.Tab AddTab(int iconId)
        {
            var tab = SupportActionBar.NewTab();
            tab.SetIcon(iconId);
            tab.SetTabListener(this);
            // Added unselected; no tab is chosen until SetCurrentTab runs in OnResume.
            SupportActionBar.AddTab(tab, false);
            return tab;
        }

        /// <summary>
        /// Unknown names select nothing; subclasses override this to handle their own tab names.
        /// </summary>
        protected virtual void SetCurrentTab(string tabName)
        {
            switch (tabName)
            {
                case TABNAME_DETAILS:
                    // The job page is the first tab; a subclass may replace the generic one there.
                    SupportActionBar.SelectTab(SupportActionBar.GetTabAt(0));
                    break;
                case TABNAME_IMAGES:
                    SupportActionBar.SelectTab(_imagesTab);
                    break;
                case TABNAME_CUSTOMERSIGNATURE:
                    SupportActionBar.SelectTab(_customerSignatureTab);
                    break;
                case TABNAME_DRIVERSIGNATURE:
                    SupportActionBar.SelectTab(_driverSignatureTab);
                    break;
            }
        }

        /// <summary>
        /// Replaces the content with the tab's fragment and records the name so OnResume can return
        /// to it. Tabs not listed here change nothing, and subclasses handle their own tabs in an
        /// override.
        /// </summary>
        public virtual void OnTabSelected(ActionBar.Tab tab, FragmentTransaction ft)
        {
            if (tab == _detailsTab)
            {
                ft.Replace(Resource.Id.fragmentContainer, detailsFragment);
                _currentTabName = TABNAME_DETAILS;
            }
            else if (tab == _imagesTab)
            {
                ft.Replace(Resource.Id.fragmentContainer, imagesFragment);
                _currentTabName = TABNAME_IMAGES;
            }
            else if (tab == _customerSignatureTab)
            {
                ft.Replace(Resource.Id.fragmentContainer, customerSignatureFragment);
                _currentTabName = TABNAME_CUSTOMERSIGNATURE;
            }
            else if (tab == _driverSignatureTab)
            {
                ft.Replace(Resource.Id.fragmentContainer, driverSignatureFragment);
                _currentTabName = TABNAME_DRIVERSIGNATURE;
            }
        }

        public virtual void OnTabReselected(ActionBar.Tab tab, FragmentTransaction ft)
        {
            // Shows the tab's page again, also when it was selected before its fragment existed.
            OnTabSelected(tab, ft);
        }

        public virtual void OnTabUnselected(ActionBar.Tab tab, FragmentTransaction ft)
        {
        }

        /// <summary>
        /// Tab changes are posted to the UI thread, so the controller may call these Activate
        /// methods from any thread.
        /// </summary>
        public void ActivateJobPage()
        {
            RunOnUiThread(() => SetCurrentTab(TABNAME_DETAILS));
        }

        public void ActivateImagesPage()
        {
            RunOnUiThread(() => SetCurrentTab(TABNAME_IMAGES));
        }

        public void ActivateCustomerSignaturePage()
        {
            RunOnUiThread(() => SetCurrentTab(TABNAME_CUSTOMERSIGNATURE));
        }

        public void ActivateDriverSignaturePage()
        {
            RunOnUiThread(() => SetCurrentTab(TABNAME_DRIVERSIGNATURE));
        }

        /// <summary>
        /// Job is set at once, but the pages redraw only when the UI thread runs RefreshPages.
        /// </summary>
        public virtual void SetJob(JobEntity job)
        {
            Job = job;
            RunOnUiThread(RefreshPages);
        }

        public void SetPhotos(IList<ImageFile> images, SetPhotoRequestType setPhotoRequestType)
        {
            photos = images ?? new List<ImageFile>();
            RunOnUiThread(RefreshPages);
        }

        public void SetNoSignatureReasons(IList<ReasonEntity> noSignatureReasons)
        {
            this.noSignatureReasons = noSignatureReasons ?? new List<ReasonEntity>();
            RunOnUiThread(RefreshPages);
        }

        /// <summary>
        /// Each Refresh returns early when its page has no view, so only pages on screen redraw;
        /// the others catch up in their OnResume.
        /// </summary>
        private void RefreshPages()
        {
            detailsFragment?.Refresh();
            imagesFragment?.Refresh();
            customerSignatureFragment?.Refresh();
            driverSignatureFragment?.Refresh();
        }
    }
}
