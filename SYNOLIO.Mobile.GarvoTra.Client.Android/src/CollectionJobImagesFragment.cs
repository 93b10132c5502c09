/*
 * Shows the job's captured photos in a pager gallery and passes take-photo and delete requests to
 * callbacks on the editor activity. The photos list is shared with the gallery adapter through
 * Refresh, which runs on resume, and through SetPhotos when the list shrinks. Deleting goes
 * through a yes/no dialog before the editor's DeletePhoto callback gets the chosen photo.
 */
using System.Collections.Generic;
using Android.App;
using Android.OS;
using AndroidX.Fragment.App;
using System;
using System.Linq;
using System.Text;
using Android.Content;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.Client.Android.Widgets.Image;
using SYNOLIO.Mobile.Client.Images;
using SYNOLIO.Mobile.Client.IO;
using AndroidX.ViewPager.Widget;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
	using View = global::Android.Views.View;

	public class CollectionJobImagesFragment : AndroidX.Fragment.App.Fragment
	{
		protected CollectionJobEditorView EditorActivity => Activity as CollectionJobEditorView;

		private ViewPager ImagePager { get; set; }

		/// <summary>
		/// Starts empty so the Count comparison in SetPhotos works before the first call.
		/// </summary>
		private IList<ImageFile> photos = new List<ImageFile>();

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			View view = inflater.Inflate(Resource.Layout.CollectionJob_ImagesCaptured, container, false);
			if (EditorActivity != null)
			{
				ViewPager imageViewPager = view.FindViewById<ViewPager>(Resource.Id.CollectionJob_ImageGallery_Images);
				Button photoButton = view.FindViewById<Button>(Resource.Id.CollectionJob_ViewImages_TakePhotoButton);

				if (photoButton != null)
				{
					photoButton.Click += (s, e) =>
					{
						Activity.RunOnUiThread(() =>
						{
							EditorActivity.TakePhoto?.Invoke();
						});
					};
				}

				if (imageViewPager != null)
				{
					ImagePager = imageViewPager;
					ImagePager.Adapter = new ImageGalleryPagerAdapter(Context, photos, Resources.GetString(Resource.String.CollectionPage_ImagesViewPage_Title), false);
				}
			}

			return view;
		}

		public override void OnResume()
		{
			base.OnResume();
			Refresh();
		}

		public void SetPhotos(IList<ImageFile> photos)
		{
			var shouldRefresh = false;
			// Refreshes at once only when the new list is shorter. Example: 3 to 2 photos
			// refreshes now, while 2 to 3 stores the list for the next OnResume.
			if (this.photos.Count > photos.Count)
			{
				shouldRefresh = true;
			}

			this.photos = photos;

			if (shouldRefresh)
			{
				Refresh();
			}
		}

		private void Refresh()
		{
			// Relies on OnCreateView having set ImagePager. Removing DeleteItem before adding it
			// keeps exactly one subscription across repeated refreshes.
			Activity?.RunOnUiThread(() =>
			{
				((ImageGalleryPagerAdapter)ImagePager.Adapter).SetPhotos(photos);
				((ImageGalleryPagerAdapter)ImagePager.Adapter).ItemDeleted -= DeleteItem;
				((ImageGalleryPagerAdapter)ImagePager.Adapter).ItemDeleted += DeleteItem;
			});
		}

		private void DeleteItem(object sender, ImageGalleryItemDeletedEventArgs e)
		{
			if (EditorActivity != null)
			{
				var confirmDialog = new AlertDialog.Builder(Context);

				confirmDialog.SetIcon(global::Android.Resource.Drawable.IcMenuDelete);
				confirmDialog.SetTitle(Resources.GetString(Resource.String.Image_DeleteDialog_Title));
				confirmDialog.SetMessage(Resources.GetString(Resource.String.Image_DeleteDialog_Message));
				confirmDialog.SetPositiveButton(Resource.String.Yes, (a, b) =>
				{
					AlertDialog dialog = confirmDialog.Create();
					// Same as Position < Count. With 3 photos, only positions 0 to 2 reach
					// DeletePhoto.
					if (e.Position + 1 <= photos.Count)
					{
						EditorActivity.DeletePhoto?.Invoke(photos[e.Position]);
					}
					dialog.Dismiss();
				});
				// "No" closes the dialog and leaves the photo alone.
				confirmDialog.SetNegativeButton(Resource.String.No, (a, b) => { });

				AlertDialog confirm = confirmDialog.Create();

				if (!confirm.IsShowing)
				{
					confirm.Show();
				}
			}
		}
	}
}
