/*
 * Binds manifest labels to list rows: label id, material profile, material and a container
 * summary, with a background that marks whether the label has been scanned. Four views per row
 * carry the label's ManifestLabelId as a tag and send clicks to the hosting activity, so a click
 * handler can read which label the tapped view belongs to. SetLabels replaces the list and redraws
 * at once.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Text;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;
using AndroidX.Core.Content;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
	public class ManifestLabelListAdapter : BaseAdapter<ManifestLabelEntity>
    {
        private IList<ManifestLabelEntity> labels;
        protected Activity _context;

        public ManifestLabelListAdapter(Activity context, IList<ManifestLabelEntity> labels)
        {
            _context = context;
            this.labels = labels;
        }

        /// <summary>
        /// Takes the new list by reference without clearing the old one, then triggers a redraw.
        /// </summary>
        public void SetLabels(IList<ManifestLabelEntity> labels)
        {
            this.labels = labels;
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Ids are positions, not label ids.
        /// </summary>
        public override long GetItemId(int position) { return position; }

        public override ManifestLabelEntity this[int position] { get { return labels[position]; } }
        public override int Count => labels.Count;

        public override global::Android.Views.View GetView(int position, global::Android.Views.View convertView, global::Android.Views.ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = global::Android.Views.LayoutInflater.From(_context).Inflate(Resource.Layout.ItemManifest, parent, false);
            }

            // No bounds check comes first, so a position at or past Count throws here.
            ManifestLabelEntity label = labels[position];

            var tvLabelId = convertView.FindViewById<TextView>(Resource.Id.IMtvLabelId);
            tvLabelId.Text = label.LabelId;

            var tvManifestContainerTypeCode = convertView.FindViewById<TextView>(Resource.Id.IMtvManifestContainerTypeCode);
            tvManifestContainerTypeCode.Text = label.ManifestMaterialProfile;

            var tvMaterial = convertView.FindViewById<TextView>(Resource.Id.IMtvMaterial);
            tvMaterial.Text = label.Material;

            var tvContainerSummary = convertView.FindViewById<TextView>(Resource.Id.IMtvContainerSummary);
            // Fields are joined by two spaces, and a missing unit of measurement leaves an empty
            // last part. For example, type A, code B, quantity 3 and no unit give "A  B  3  ".
            tvContainerSummary.Text = string.Format("{0}  {1}  {2}  {3}",
                                            label.ContainerType,
                                            label.ManifestContainerTypeCode,
                                            label.TrackingQuantity.ToString(),
                                            label.UnitOfMeasurement != null ? label.UnitOfMeasurement.Description : string.Empty);

			// Looks the three text views up again to turn on marquee scrolling. Selecting a
			// TextView is what lets its marquee run.
			var textView = convertView.FindViewById<TextView>(Resource.Id.IMtvManifestContainerTypeCode);
			textView.Selected = true;
			convertView.FindViewById<TextView>(Resource.Id.IMtvManifestContainerTypeCode).Ellipsize = TextUtils.TruncateAt.Marquee;
			var tvMaterialId = convertView.FindViewById<TextView>(Resource.Id.IMtvMaterial);
			tvMaterialId.Selected = true;
			convertView.FindViewById<TextView>(Resource.Id.IMtvMaterial).Ellipsize = TextUtils.TruncateAt.Marquee;
			var imtvContainerSummary = convertView.FindViewById<TextView>(Resource.Id.IMtvContainerSummary);
			imtvContainerSummary.Selected = true;
			convertView.FindViewById<TextView>(Resource.Id.IMtvContainerSummary).Ellipsize = TextUtils.TruncateAt.Marquee;

            // Both branches set a background, so a recycled row never keeps the previous label's
            // scanned look.
            if (label.HasBeenScanned)
            {
                convertView.Background = ContextCompat.GetDrawable(_context, Resource.Drawable.listItemBackgroundScanned);
            }
            else
            {
                convertView.Background = ContextCompat.GetDrawable(_context, Resource.Drawable.listItemBackgroundNotScanned);
            }

            // The clickable area, the left margin and the edit and delete buttons all get the
            // label id under the same tag key. Each takes the activity, cast to
            // View.IOnClickListener, as its listener; the cast yields null if the activity does
            // not implement that interface.
            var viewClickable = convertView.FindViewById<global::Android.Views.View>(Resource.Id.IMViewClickable);
            viewClickable.SetTag(2131362757, labels[position].ManifestLabelId);
            viewClickable.SetOnClickListener(_context as global::Android.Views.View.IOnClickListener);
            var viewLeftMargin = convertView.FindViewById<global::Android.Views.View>(Resource.Id.IMViewLeftMargin);
            viewLeftMargin.SetTag(2131362757, labels[position].ManifestLabelId);
            viewLeftMargin.SetOnClickListener(_context as global::Android.Views.View.IOnClickListener);
            foreach (var rowButton in new[] { convertView.FindViewById<global::Android.Views.View>(Resource.Id.joe_row_edit), convertView.FindViewById<global::Android.Views.View>(Resource.Id.joe_row_delete) })
            {
                rowButton.SetTag(2131362757, labels[position].ManifestLabelId);
                rowButton.SetOnClickListener(_context as global::Android.Views.View.IOnClickListener);
            }

            return convertView;
        }
    }
}
