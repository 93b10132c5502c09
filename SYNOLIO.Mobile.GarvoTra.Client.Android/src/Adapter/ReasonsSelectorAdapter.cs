/*
 * Shows selectable reasons as one description per row, with item ids taken from each reason's
 * GetId. The constructor keeps the caller's list itself. SetItems swaps in a fresh copy, so later
 * changes to the list passed there do not reach the adapter.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter
{
    using View = global::Android.Views.View;
    public class ReasonsSelectorAdapter : BaseAdapter<ReasonEntity>
    {
        private List<ReasonEntity> reasons;
        protected Context context;

        public ReasonsSelectorAdapter(Context context, List<ReasonEntity> reasons)
        {
            this.context = context;
            this.reasons = reasons;
        }

        public override int Count
        {
            get { return reasons.Count; }
        }

        public override ReasonEntity this[int position]
        {
            get { return reasons[position]; }
        }

        public override long GetItemId(int position)
        {
            // The id comes from the entity rather than the position.
            return reasons[position].GetId();
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = LayoutInflater.From(context).Inflate(Resource.Layout.ReasonSelector_ListItem, parent, false);
            }

            //Bind Reasons's data
            var reason = reasons[position];
            convertView.FindViewById<TextView>(Resource.Id.ReasonName).Text = reason.Description;

            return convertView;
        }

        /// <summary>
        /// Builds a new list rather than clearing the old one, so the constructor's list is left
        /// untouched. Observers are not notified here.
        /// </summary>
        public void SetItems(List<ReasonEntity> reasons)
        {
            this.reasons = new List<ReasonEntity>();
            this.reasons.AddRange(reasons);
        }
    }
}
