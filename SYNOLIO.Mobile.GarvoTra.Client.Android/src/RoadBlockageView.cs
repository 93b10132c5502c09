/*
 * Edits a road blockage event in place. The description field writes into the entity held as
 * TimedEvent, and the photo button only raises TakePhoto. The captured bytes come back later
 * through SetPhoto. SetRoadBlockage must be called first, because text typed before that is
 * dropped.
 */
using System;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    /// <summary>
    /// Timed road blockage event with a description and one photo.
    /// </summary>
    public class RoadBlockageView : TimedEventsViewBase, IRoadBlockageView
    {
        public Action TakePhoto { get; set; }

        private RoadBlockageEntity RoadBlockage => TimedEvent as RoadBlockageEntity;

        public void SetRoadBlockage(RoadBlockageEntity roadBlockageEntity)
        {
            if (roadBlockageEntity == null)
                return;

            TimedEvent = roadBlockageEntity;
        }

        public void SetPhoto(byte[] photoBytes)
        {
            RunOnUiThread(() =>
            {
                // Null bytes clear the image. Other bytes are decoded on the UI thread, and bytes
                // that cannot be decoded yield a null bitmap, which also leaves the view empty.
                FindViewById<ImageView>(Resource.Id.roadBlockagePhoto).SetImageBitmap(photoBytes == null ? null : BitmapFactory.DecodeByteArray(photoBytes, 0, photoBytes.Length));
            });
        }

        public override void OnBackPressed()
        {
            Cancel?.Invoke();
        }

        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);

            SetContentView(Resource.Layout.road_blockage_view);

            Title = Resources.GetString(Resource.String.road_blockage_title);

            FindViewById<EditText>(Resource.Id.roadBlockageDescription).TextChanged += (s, e) =>
            {
                // Each keystroke stores the whole text, so while an event is set its description
                // matches the field.
                if (RoadBlockage != null)
                    RoadBlockage.Description = string.Concat(e.Text);
            };

            FindViewById<Button>(Resource.Id.roadBlockageTakePhotoButton).Click += (s, e) => TakePhoto?.Invoke();

            SetCommonUI();
        }
    }
}
