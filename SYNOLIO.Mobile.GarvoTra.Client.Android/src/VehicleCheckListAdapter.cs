/*
 * Binds a list of vehicle check records to ListView rows, showing each CheckDetails entry's date,
 * owner, owner id and check type.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Collection.Fragments;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    public class VehicleCheckListAdapter : BaseAdapter<CheckDetails>
    {
        protected IList<CheckDetails> items;
        protected global::Android.App.Activity context;


        public VehicleCheckListAdapter(global::Android.App.Activity context,
            IList<CheckDetails> vehicleChecks)
        {
            this.context = context;
            items = vehicleChecks;
        }

        /// <summary>
        /// The row id is the position itself, so an item's id changes when it moves in the list.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Returns null instead of throwing when the adapter was given no list. A position out of
        /// range still fails in the underlying list.
        /// </summary>
        public override CheckDetails this[int position]
        {
            get
            {
                if (items != null)
                {
                    return items[position];
                }
                return null;
            }
        }

        /// <summary>
        /// A null list reports zero rows, so the ListView never asks GetView for a row in that
        /// case.
        /// </summary>
        public override int Count
        {
            get
            {
                if (items != null)
                {
                    return items.Count;

                }
                return 0;

            }
        }


        /// <summary>
        /// Reuses a recycled row when one is passed in. All four text fields are overwritten on
        /// each call, so no text from the earlier record remains; CheckOwnerID is shown through
        /// ToString.
        /// </summary>
        public override global::Android.Views.View GetView(int position, global::Android.Views.View convertView, global::Android.Views.ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = global::Android.Views.LayoutInflater.From(context).
                    Inflate(Resource.Layout.VehicleCheckListItemView, parent, false);
            }

            CheckDetails detail = items[position];
            var checkDate = convertView.FindViewById<global::Android.Widget.TextView>(Resource.Id.checkDate);
            var checkOwner = convertView.FindViewById<global::Android.Widget.TextView>(Resource.Id.checkOwner);
            var checkOwnerId = convertView.FindViewById<global::Android.Widget.TextView>(Resource.Id.checkOwnerId);
            var checkType = convertView.FindViewById<global::Android.Widget.TextView>(Resource.Id.checkType);

            checkDate.Text = detail.CheckTimestamp;
            checkOwner.Text = detail.CheckOwner;
            checkOwnerId.Text = detail.CheckOwnerID.ToString();
            checkType.Text = detail.CheckType;


            return convertView;
        }
    }
}
