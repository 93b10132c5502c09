/*
 * Shows a container work item on a reason-selection screen: its reference, description, group and
 * material rows, a notes field that writes straight into the item's RejectNotes, and a swipeable
 * photo gallery. Photos arrive from outside through SetPhotos. Adding and removing them is handed
 * back through the TakePhoto and DeletePhoto callbacks, after the user taps the add image or
 * confirms a delete. SetContainerWorkItem must be called before the user types notes, because the
 * notes handler writes to the item without a null check. Each resume refills the detail rows,
 * creates the gallery adapter once, then pushes the current photo list into it.
 */
using System;
using System.Collections.Generic;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Client.Android.Widgets.Image;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.Images;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using Activity = Android.App.Activity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    public class ContainerWorkItemReasonSelectorView : ReasonSelectorView, IContainerWorkItemReasonSelectorView
    {
        /// <summary>
        /// Run when the add-photo image is tapped; while null, the tap does nothing.
        /// </summary>
        public System.Action TakePhoto { get; set; }
        /// <summary>
        /// Receives the photo at the deleted gallery position once the user confirms; while null,
        /// DeleteItem shows no dialog at all.
        /// </summary>
        public System.Action<ImageFile> DeletePhoto { get; set; }
        /// <summary>
        /// Current photo list, replaced as a whole by SetPhotos and handed to the gallery adapter;
        /// while it is null the pager is not refreshed.
        /// </summary>
        public IList<ImageFile> photos { get; set; }

        /// <summary>
        /// Item whose details fill the rows and whose RejectNotes the notes field overwrites.
        /// </summary>
        public ContainerWorkEntity ContainerItem;

        /// <summary>
        /// Looked up on every access, so it reflects the current content view and is null if the
        /// layout has no ImagePager.
        /// </summary>
        private ViewPager ImagePager
        {
            get { return FindViewById<ViewPager>(Resource.Id.ImagePager); }
        }

        /// <summary>
        /// Posts to the UI thread so callers on any thread can supply photos; the list is stored
        /// before the refresh so RefreshImagePager reads the new one.
        /// </summary>
        public void SetPhotos(IList<ImageFile> photos, SetPhotoRequestType setPhotoRequestType)
        {
            RunOnUiThread(() =>
            {
                this.photos = photos;
                RefreshImagePager();
            });
        }

        public void SetContainerWorkItem(ContainerWorkEntity containerItem)
        {
            this.ContainerItem = containerItem;
        }

        /// <summary>
        /// Handler for the gallery's ItemDeleted event: it asks for confirmation and on yes passes
        /// the photo to DeletePhoto. It does not change photos itself, so the gallery only changes
        /// when a new list arrives through SetPhotos.
        /// </summary>
        public void DeleteItem(object sender, ImageGalleryItemDeletedEventArgs e)
        {
            if (DeletePhoto != null)
            {
                RunOnUiThread(() =>
                {

                    //Set Confirm
                    var confirmDialog = new AlertDialog.Builder(this);
                    confirmDialog.SetIcon(global::Android.Resource.Drawable.IcDialogAlert);
                    confirmDialog.SetTitle(Resources.GetString(Resource.String.confirm_delete_container_photo_title));
                    confirmDialog.SetMessage(Resources.GetString(Resource.String.confirl_delete_container_photo));
                    confirmDialog.SetPositiveButton(Resource.String.yes, (a, b) =>
                    {
                        RunOnUiThread(() =>
                        {
                            AlertDialog createdDialog = confirmDialog.Create();
                            // Position is checked against the list at the moment of confirmation:
                            // with 3 photos, position 2 gives 3 <= 3 and passes photos[2] on,
                            // while position 3 gives 4 > 3 and nothing is passed.
                            if (e.Position + 1 <= photos.Count)
                            {
                                this.DeletePhoto(photos[e.Position]);
                            }
                            createdDialog.Dismiss();
                        });
                    });

                    // No just lets the dialog close and leaves the photo untouched.
                    confirmDialog.SetNegativeButton(Resource.String.no, (a, b) => { return; });
                    AlertDialog dialog = confirmDialog.Create();

                    if (!dialog.IsShowing)
                    {
                        dialog.Show();
                    }
                });
            }
        }

        /// <summary>
        /// Base setup runs first, then the reason section and notes field are made visible, and the
        /// notes and add-photo handlers are attached.
        /// </summary>
        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);

            ShowControls();

            var rejectReasonAdditionalNotes = FindViewById<EditText>(Resource.Id.txtRejectReasonAdditionalNotes);

            if (rejectReasonAdditionalNotes != null)
            {
                rejectReasonAdditionalNotes.TextChanged += (s, rejectReasonAdditionalNotesChangedEventArgs) =>
                {
                    // Every keystroke replaces RejectNotes with the whole current text, so the
                    // item holds exactly what is on screen.
                    ContainerItem.RejectNotes = rejectReasonAdditionalNotesChangedEventArgs.Text.ToString();
                };
            }

            var addPhotoButton = FindViewById<ImageView>(Resource.Id.imgAddPhoto);

            if (addPhotoButton != null)
            {
                addPhotoButton.Click += (sender, e) =>
                {
                    if (TakePhoto != null)
                    {
                        TakePhoto.Invoke();
                    }
                };
            }
        }

        /// <summary>
        /// Order matters: the adapter must exist before RefreshImagePager, which only updates an
        /// ImageGalleryPagerAdapter already set on the pager.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            RefreshContainerWorkItemDetails();
            SetPagerAdapter();
            RefreshImagePager();
        }

        /// <summary>
        /// Each row is revealed only when its value is non-empty and is never hidden again here, so
        /// a row keeps whatever visibility the layout or an earlier call gave it.
        /// </summary>
        private void RefreshContainerWorkItemDetails()
        {
            if (ContainerItem != null)
            {
                if (ContainerItem.ReferenceNumber != null && !String.IsNullOrEmpty(ContainerItem.ReferenceNumber))
                {
                    LinearLayout idLayout = FindViewById<LinearLayout>(Resource.Id.llContainerParentId);
                    TextView idText = FindViewById<TextView>(Resource.Id.txtContainerParentId);
                    idText.Text = ContainerItem.ReferenceNumber;
                    idLayout.Visibility = global::Android.Views.ViewStates.Visible;
                }

                if (ContainerItem.Description != null && !String.IsNullOrEmpty(ContainerItem.Description))
                {
                    LinearLayout descriptionLayout = FindViewById<LinearLayout>(Resource.Id.llContainerDescription);
                    TextView descriptionText = FindViewById<TextView>(Resource.Id.txtContainerDescription);
                    descriptionText.Text = ContainerItem.Description;
                    descriptionLayout.Visibility = global::Android.Views.ViewStates.Visible;
                }

                if (ContainerItem.GroupName != null && !String.IsNullOrEmpty(ContainerItem.GroupName))
                {
                    LinearLayout groupNameLayout = FindViewById<LinearLayout>(Resource.Id.llContainerGroupName);
                    TextView groupNameText = FindViewById<TextView>(Resource.Id.txtContainerGroupName);
                    groupNameText.Text = ContainerItem.GroupName;
                    groupNameLayout.Visibility = global::Android.Views.ViewStates.Visible;
                }

                if (ContainerItem.MaterialDescription != null && !string.IsNullOrEmpty(ContainerItem.MaterialDescription))
                {
                    LinearLayout materialLayout = FindViewById<LinearLayout>(Resource.Id.llContainerMaterialDescription);
                    TextView materialDescription = FindViewById<TextView>(Resource.Id.txtContainerMaterialDescription);
                    materialDescription.Text = ContainerItem.MaterialDescription;
                    materialLayout.Visibility = global::Android.Views.ViewStates.Visible;
                }

                // The outer container is made visible when at least one child row is visible; with
                // none visible it keeps its layout-defined visibility.
                var containerLayout = FindViewById<LinearLayout>(Resource.Id.llContainer);
                
                if (containerLayout != null)
                {
                    for (var i = 0; i < containerLayout.ChildCount; i++)
                    {
                        global::Android.Views.View v = containerLayout.GetChildAt(i);

                        if (v.Visibility == global::Android.Views.ViewStates.Visible)
                        {
                            containerLayout.Visibility = global::Android.Views.ViewStates.Visible;
                        }
                    }
                    
                }
            }
        }

        /// <summary>
        /// Writes the status text only when the layout has a lblStatus label.
        /// </summary>
        protected override void UpdateStatus(string message)
        {
            var status = FindViewById<TextView>(Resource.Id.lblStatus);
            if (status != null)
            {
                status.Text = message;
            }
        }

        /// <summary>
        /// Creates the gallery adapter only once per pager, with the photo list known at that time;
        /// later lists reach it through RefreshImagePager.
        /// </summary>
        private void SetPagerAdapter()
        {
            if (ImagePager != null && ImagePager.Adapter == null)
            {
                ImagePager.Adapter = new ImageGalleryPagerAdapter(this, photos, this.Resources.GetString(Resource.String.photo_description), false);
            }
        }

        /// <summary>
        /// Pushes photos into the existing adapter and wires deletes; skipped when the pager has no
        /// gallery adapter yet or no photos have been supplied.
        /// </summary>
        private void RefreshImagePager()
        {
            var adapterRaw = ImagePager.Adapter;
            var adapter = adapterRaw as ImageGalleryPagerAdapter;

            if (adapter != null && photos != null)
            {
                RunOnUiThread(() =>
                {
                    adapter.SetPhotos(photos);
                    // Unsubscribing first keeps a single DeleteItem subscription however often
                    // this runs (every resume and every SetPhotos), so one delete tap opens one
                    // dialog rather than one per refresh.
                    adapter.ItemDeleted -= DeleteItem;
                    adapter.ItemDeleted += DeleteItem;
                });
            }
        }

        /// <summary>
        /// Both views are looked up and shown without null checks, so the layout must contain
        /// ReasonSection and txtRejectReasonAdditionalNotes.
        /// </summary>
        private void ShowControls()
        {
            FindViewById<LinearLayout>(Resource.Id.ReasonSection).Visibility = global::Android.Views.ViewStates.Visible;
            FindViewById<EditText>(Resource.Id.txtRejectReasonAdditionalNotes).Visibility = global::Android.Views.ViewStates.Visible;
        }
    }
}
