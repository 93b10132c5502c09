using Android.Content;
using Android.Widget;

using Android.App;
using Android.Views;
using SYNOLIO.Mobile.Client.Sync;
using SYNOLIO.Mobile.Entity;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.Client.Android.Adapter
{
    using View = global::Android.Views.View;
    /// <summary>
    /// SimpleListItem2Adapter
    /// Adapter for dialog simple list item with 2 rows in each item.
    /// i.e. Line 1: Item code or descritpion
    /// i.e. Line 2: value of the description
    /// </summary>
    public class SimpleListItem2Adapter : ArrayAdapter<System.Tuple<string, string>>
    {
        private readonly Activity context;

        public SimpleListItem2Adapter(Activity context, IList<System.Tuple<string, string>> objects)
            : base(context, global::Android.Resource.Id.Text1, objects)
        {
            this.context = context;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A new view is inflated for every row and convertView is never reused.
            var view = context.LayoutInflater.Inflate(global::Android.Resource.Layout.SimpleListItem2, null);
            var item = GetItem(position);

            // Item1 goes on the first line and Item2 on the second.
            view.FindViewById<TextView>(global::Android.Resource.Id.Text1).Text = item.Item1;
            view.FindViewById<TextView>(global::Android.Resource.Id.Text2).Text = item.Item2;
            return view;
        }
    }
}
