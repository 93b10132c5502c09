/*
 * Base adapter that fills each row from two selector functions and wires up the row's clear
 * button. Subclasses pass the row layout, the view ids and a tag key. GetView stores the row
 * position under that key so the click handler can find the item. It routes every click to the
 * context, which must implement View.IOnClickListener or the cast throws.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Adapter
{
    using View = global::Android.Views.View;
    /// <summary>
    /// Lists the job's recorded charges or consumables with their actual quantity; each clear button carries its
    /// row position and sends its clicks to the hosting context.
    /// </summary>
    public abstract class RouteJobItemAdapter<T> : BaseAdapter<T> where T : SYNOLIO.Mobile.Entity.MobileEntity
    {
        private List<T> items = new List<T>();

        protected Context context;

        /// <summary>
        /// Resource ids for the row layout, the name, quantity and clear views, and the tag key
        /// that holds the row position.
        /// </summary>
        private readonly int layout, nameId, quantityId, clearId, positionKey;

        private readonly Func<T, string> name;

        private readonly Func<T, string> quantity;

        public bool IsReadOnly { get; set; }

        protected RouteJobItemAdapter(Context context, int layout, int nameId, int quantityId, int clearId, int positionKey, Func<T, string> name, Func<T, string> quantity) : base()
        {
            this.context = context;
            this.layout = layout;
            this.nameId = nameId;
            this.quantityId = quantityId;
            this.clearId = clearId;
            this.positionKey = positionKey;
            this.name = name;
            this.quantity = quantity;
        }

        public override T this[int position] => items[position];

        public override int Count => items.Count;

        /// <summary>
        /// The id comes from each entity's GetId, so it stays tied to the item rather than to its
        /// position.
        /// </summary>
        public override long GetItemId(int position) => items[position].GetId();

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = LayoutInflater.From(context).Inflate(layout, null);
            }

            var item = items[position];
            convertView.FindViewById<TextView>(nameId).Text = name(item);
            convertView.FindViewById<TextView>(quantityId).Text = quantity(item);

            var clearButton = convertView.FindViewById<Button>(clearId);
            // IsReadOnly is read only when a row is drawn, so a change reaches visible rows after
            // the next NotifyDataSetChanged.
            clearButton.Enabled = !IsReadOnly;
            // Set on every bind, because a recycled row would otherwise carry the position of the
            // item it showed before.
            clearButton.SetTag(positionKey, position);
            clearButton.SetOnClickListener((View.IOnClickListener)context);

            return convertView;
        }

        public void SetItems(List<T> items)
        {
            // Copies the list, so the caller's later edits do not change what is shown until the
            // next SetItems.
            this.items = new List<T>(items);
            NotifyDataSetChanged();
        }
    }
}
