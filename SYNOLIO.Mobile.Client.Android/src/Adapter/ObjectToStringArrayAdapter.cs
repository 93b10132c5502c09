using Android.Content;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.Client.Android.Adapter
{
    using View = global::Android.Views.View;
    /// <summary>
    /// This array adapter is used to convert object into string for display in the dialog.
    /// E.g List&lt;User&gt; => [ValueDisplayText1, ValueDisplayText2, ValueDisplayText3, ValueDisplayText4].
    /// </summary>
    public class ObjectToStringArrayAdapter<T> : ArrayAdapter<String>
    {
        readonly IList<T> businessObjects;
        readonly Func<T, string> toStringFunction;
        readonly string emptyRowText;
        /// <summary>
        /// When set, this removes the standard left padding of each item view.
        /// </summary>
        readonly bool removeLeftPadding;

        // Used to protect the recursion in NotifyDataSetChanged below.
        private bool isChanging = false;

        public ObjectToStringArrayAdapter(Context context, int textViewResourceId):
            base(context, textViewResourceId){}

        public ObjectToStringArrayAdapter(IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        /// <summary>
        /// Construct using a specific layout
        /// </summary>
        /// <param name="context">Context to use</param>
        /// <param name="resourceLayoutId">the layout to use for each item</param>
        /// <param name="items">the items to show and convert</param>
        public ObjectToStringArrayAdapter(Context context, int resourceLayoutId, IList<T> items, Func<T, string> getDisplayedString, bool emptyItem)
            : this(context, resourceLayoutId, items, getDisplayedString, emptyItem ? " " : null)
        {
        }

        public ObjectToStringArrayAdapter(Context context, int resourceLayoutId, IList<T> items, Func<T, string> getDisplayedString, string emptyRowText = null, bool removeLeftPadding = false)
            : base(context, resourceLayoutId, new List<string>())
        {
            this.toStringFunction = getDisplayedString;
            this.businessObjects = items;
            this.emptyRowText = emptyRowText;
            this.removeLeftPadding = removeLeftPadding;

            // The item list is filled straight away so the adapter shows data as soon as it is
            // created.
            this.NotifyDataSetChanged();
        }

        /// <summary>
        /// Get a view that displays the data at the specified position in the data set. 
        /// </summary>
        /// <param name="position"></param>
        /// <param name="convertView">The item view to reuse</param>
        /// <param name="parent">The parent view group</param>
        /// <returns></returns>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = base.GetView(position, convertView, parent);

            if (removeLeftPadding)
            {
                // Get rid of the standard spinner left padding for each item.
                view.SetPadding(0, view.PaddingTop, view.PaddingRight, view.PaddingBottom);
            }

            return view;
        }

        /// <summary>
        /// This is the custom implementation of ViewModel Droid Adapter. It will refresh the underlying array adaper with the latest converted string items from the source.
        /// </summary>
        public override void NotifyDataSetChanged()
        {
            // Clear and Add inside this method call NotifyDataSetChanged again; this flag ignores
            // the nested calls.
            if (isChanging)
                return;

            this.isChanging = true;

            if (this.Count > 0)
            {
                this.Clear();
            }

            // Add an empty row if the component requires an empty row text.
            if(!string.IsNullOrEmpty(emptyRowText))
                this.Add(emptyRowText);

            // The strings are built once here, so later changes to the source list appear only
            // after another call.
            foreach (var item in businessObjects)
            {
                this.Add(this.toStringFunction(item));
            }

            base.NotifyDataSetChanged();
            this.isChanging = false;
        }
    }
}
