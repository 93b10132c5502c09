/*
 * Shows the base reason selector with a remarks field and a photo area added, and ties both to one
 * job. Typed remarks are copied into the job given through SetJob, and the photo button and
 * gallery deletions are passed on to the TakePhoto and DeletePhoto delegates. The photo pager gets
 * its adapter on the first resume, built from the current list; SetPhotos and each resume then
 * push the list into that adapter and rewire its delete event to DeleteItem, which asks for
 * confirmation before deleting. Photos set before the adapter exists are only stored, and they
 * reach the pager when it is created.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Controller;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android.Util;
using SYNOLIO.Mobile.Client.Android.Widgets.Image;
using SYNOLIO.Mobile.Client.Images;
using SYNOLIO.Mobile.Client.IO;
using AndroidX.ViewPager.Widget;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    /// <summary>
    /// Rejection reason screen that also records free-text notes and photos for the job.
    /// </summary>
    public class JobReasonSelectorView : ReasonSelectorView, IJobReasonSelectorView
    {
        #region Private Fields

        /// <summary>
        /// The job that receives the typed rejection notes; it stays null until SetJob is called.
        /// </summary>
        private JobEntity job;

        #endregion Private Fields

        #region Public Properties

        public IList<ImageFile> photos { get; set; }
        /// <summary>
        /// Both delegates are null until assigned, and the photo button and the delete handler do
        /// nothing while they are null.
        /// </summary>
        public Action TakePhoto { get; set; }
        public Action<ImageFile> DeletePhoto { get; set; }

        /// <summary>
        /// Looked up on each access rather than cached.
        /// </summary>
        private ViewPager ImagePager => this.FindViewById<ViewPager>(Resource.Id.imageGalleryPager);

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// The request type is not used; every call just replaces the list and refreshes the pager.
        /// </summary>
        public void SetPhotos(IList<ImageFile> photos, SetPhotoRequestType setPhotoRequestType)
        {
            // If the pager has no adapter yet, this refresh does nothing, and the list is picked
            // up when OnResume creates the adapter.
            this.photos = photos;
            this.RefreshImagePager();
        }

        public void SetJob(JobEntity job)
        {
            this.job = job;
        }

        public void DeleteItem(object sender, ImageGalleryItemDeletedEventArgs e)
        {
            // Without a DeletePhoto delegate, a deletion event from the gallery is ignored and no
            // dialog appears.
            if (this.DeletePhoto != null)
            {
                this.RunOnUiThread(() =>
                {
                    var confirmDialog = new AlertDialog.Builder(this);
                    confirmDialog.SetIcon(global::Android.Resource.Drawable.IcMenuDelete);
                    confirmDialog.SetTitle(Resources.GetString(Resource.String.PhotoGallery_DeleteTitle));
                    confirmDialog.SetMessage(Resources.GetString(Resource.String.PhotoGallery_DeleteMessage));
                    confirmDialog.SetPositiveButton(Resource.String.login_button_yes, delegate
                    {
                        this.RunOnUiThread(() =>
                        {
                            var dlg = confirmDialog.Create();
                            //if index is greater than photos count, some sync package might have cleared the gallery.
                            if (e.Position + 1 <= this.photos.Count)
                            {
                                // For example, deleting position 2 with three photos passes 3 <= 3
                                // and deletes photos[2]; if only two photos remain, 3 <= 2 fails
                                // and nothing is deleted.
                                this.DeletePhoto(this.photos[e.Position]);
                            }
                            dlg.Dismiss();
                        });
                    });

                    // The No button has an empty handler, so the dialog closes without deleting
                    // anything.
                    confirmDialog.SetNegativeButton(Resource.String.PhotoGalleryNo, delegate {});
                    var showDlg = confirmDialog.Create();
                    // A freshly created dialog is never already showing, so this always calls
                    // Show.
                    if (!showDlg.IsShowing)
                    {
                        showDlg.Show();
                    }
                });
            }
        }

        #endregion Public Methods

        #region Override Methods

        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);

            this.ShowControls();

            // Fires on every edit and copies the full current text, so the job always holds the
            // latest notes.
            this.FindViewById<EditText>(Resource.Id.job_reason_remarks_txt).TextChanged += (s, rejectedReasonAdditionalNotesChangedEventArgs) =>
            {
                // SetJob must be called before the user types, otherwise job is null here.
                this.job.RejectedReasonAdditionalNotes = rejectedReasonAdditionalNotesChangedEventArgs.Text.ToString();
            };

            this.FindViewById<ImageView>(Resource.Id.job_reason_take_photo_btn).Click += delegate
            {
                if (this.TakePhoto != null)
                {
                    this.TakePhoto();
                }
            };
        }

        protected override void OnResume()
        {
            base.OnResume();

            // The adapter is created once, on the first resume, and later resumes only refresh its
            // photos.
            this.SetPagerAdapter();
            this.RefreshImagePager();
        }

        protected override void UpdateStatus(string message)
        {
            this.FindViewById<TextView>(Resource.Id.reason_container_status_txt).Text = message;
        }

        #endregion Override Methods

        #region Private Methods

        private void SetPagerAdapter()
        {
            if (this.ImagePager != null && this.ImagePager.Adapter == null)
            {
                // Runs only when no adapter is set yet, so the adapter is built once, from
                // whatever list photos holds at that moment, which may still be null.
                this.ImagePager.Adapter = new ImageGalleryPagerAdapter(this, this.photos, this.Resources.GetString(Resource.String.photos_no_photos), false);
            }
        }

        private void RefreshImagePager()
        {
            if (this.photos != null)
            {
                // The cast yields null before the adapter exists or when another adapter type is
                // set, and then nothing is refreshed.
                var adapter = this.ImagePager.Adapter as ImageGalleryPagerAdapter;
                if (adapter != null)
                {
                    this.RunOnUiThread(() =>
                    {
                        adapter.SetPhotos(this.photos);
                        // Unsubscribe first so repeated refreshes leave exactly one ItemDeleted
                        // handler.
                        adapter.ItemDeleted -= this.DeleteItem;
                        adapter.ItemDeleted += this.DeleteItem;
                    });
                }
            }       
        }

        private void ShowControls()
        {
            // Makes the photo area and the remarks field visible; OnCreateActivity calls this
            // right after the base setup.
            var layJobReasonPhoto = this.FindViewById<LinearLayout>(Resource.Id.layJobReasonPhoto);
            layJobReasonPhoto.Visibility = ViewStates.Visible;

            var entJobReasonRemarks = this.FindViewById<EditText>(Resource.Id.job_reason_remarks_txt);
            entJobReasonRemarks.Visibility = ViewStates.Visible;
        }

        #endregion Private Methods
    }
}
