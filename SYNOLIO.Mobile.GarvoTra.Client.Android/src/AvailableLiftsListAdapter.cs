/*
 * Binds a list of lift events to list rows, showing each event's collection time in local time and
 * its net weight as endlessly scrolling single-line text. The adapter reads the list it was given
 * by reference. SetItems swaps that list, and the caller must then notify the list view itself.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Widget;
using System.Linq;
using Android.Text;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.Android;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
	public class AvailableLiftsListAdapter : BaseAdapter<LiftEventEntity>
    {
        private IList<LiftEventEntity> _items;
        protected Context _context;

        public AvailableLiftsListAdapter(Context context, IList<LiftEventEntity> items)
        {
            _context = context;
            _items = items;
        }

        /// <summary>
        /// The old list, unless it is the same instance, is cleared before it is replaced, so a caller still holding that list sees
        /// it emptied. This method does not call NotifyDataSetChanged.
        /// </summary>
        public void SetItems(IList<LiftEventEntity> items)
        {
            if (!ReferenceEquals(_items, items))
                _items.Clear();
            _items = items;
        }

        /// <summary>
        /// Ids are the row positions, so an id does not stay attached to an event when the list
        /// changes.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Returns -1 when the item is not in the current list.
        /// </summary>
        public int GetItemPosition(LiftEventEntity item)
        {
            return _items.IndexOf(item);
        }

        public override LiftEventEntity this[int position] { get { return _items[position]; } }
        public override int Count => _items.Count; 

        public override global::Android.Views.View GetView(int position, global::Android.Views.View convertView, global::Android.Views.ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = global::Android.Views.LayoutInflater.From(_context).Inflate(Resource.Layout.ItemLiftEntryListAvailable, parent, false);
            }

            // A position at or past the end returns the row as it is, and a recycled row may still
            // show another item's text.
            if (_items.Count <= position)
            {
                return convertView;
            }

            LiftEventEntity liftDetail = _items[position];
			TextView tvEndTime = convertView.FindViewById<TextView>(Resource.Id.ILELALLtvEndTime);
			// Assumes CollectionTimeStamp has a value; the Value access throws on a null
			// timestamp.
			tvEndTime.Text = liftDetail.CollectionTimeStamp.Value.ToLocalTime().ToString();
			tvEndTime.Ellipsize = TextUtils.TruncateAt.Marquee;
            tvEndTime.SetMarqueeRepeatLimit(-1);
            tvEndTime.SetSingleLine(true);
            tvEndTime.SetHorizontallyScrolling(true);
            // Marquee text only scrolls while the view is selected. A repeat limit of -1 loops it
            // forever, and single-line with horizontal scrolling keeps the text on one line so it
            // can scroll.
            tvEndTime.Selected = true;

			TextView tvWeight = convertView.FindViewById<TextView>(Resource.Id.ILELALLtvWeight);
            tvWeight.Text = liftDetail.NetWeight.ToString();
            tvWeight.Ellipsize = TextUtils.TruncateAt.Marquee;
            tvWeight.SetMarqueeRepeatLimit(-1);
            tvWeight.SetSingleLine(true);
            tvWeight.SetHorizontallyScrolling(true);
            tvWeight.Selected = true;

			return convertView;
        }
    }
}
