/*
 * Shows an array of entities as one- or two-line rows and maps the list's checked positions back
 * to those entities. SetItems stores the array and builds a private adapter over that same array,
 * so row positions and indexes into entities line up. Every lookup by position relies on that
 * match: SelectedEntity, SelectedEntities and the ItemChecked event. The adapter reads each row's
 * text from a named property by reflection and formats it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Android
{
    using View = global::Android.Views.View;

    /// <summary>
    /// List of entities shown by property name in one or two lines, whose checked rows are read
    /// and set as entities. Multiple choice unless the layout or the owner says otherwise.
    /// </summary>
    public class CheckableEntityListView : ListView
    {
        public class CheckableEntityCheckedChangeEventArgs : EventArgs
        {
            public IMobileEntity Entity { get; set; }

            public bool IsChecked { get; set; }
        }

        /// <summary>
        /// Starts empty so SelectedEntity and SelectedEntities work before SetItems; SetItems
        /// replaces this reference with the caller's array.
        /// </summary>
        private IMobileEntity[] entities = new IMobileEntity[0];

        /// <summary>
        /// Raised on each row click with the clicked entity and the check state the list holds for
        /// that row after the click.
        /// </summary>
        public event EventHandler<CheckableEntityCheckedChangeEventArgs> ItemChecked;

        public CheckableEntityListView(Context context) : this(context, null)
        {
        }

        public CheckableEntityListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // Keeps a choice mode set in the layout XML; only the default None is turned into
            // Multiple.
            if (ChoiceMode == ChoiceMode.None)
            {
                ChoiceMode = ChoiceMode.Multiple;
            }

            // Indexes entities by the clicked position, which matches the adapter's order because
            // both come from the same array in SetItems.
            ItemClick += (s, e) => ItemChecked?.Invoke(this, new CheckableEntityCheckedChangeEventArgs { Entity = entities[e.Position], IsChecked = IsItemChecked(e.Position) });
        }

        protected CheckableEntityListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public IMobileEntity SelectedEntity
        {
            get
            {
                // CheckedItemPosition is meant for single choice; in other modes it is not a valid
                // row, and the range check then returns null.
                var position = CheckedItemPosition;
                return position >= 0 && position < entities.Length ? entities[position] : null;
            }
        }

        public IMobileEntity[] SelectedEntities
        {
            // The Where overload with an index passes each entity's position, so entity i is kept
            // exactly when row i is checked.
            get { return entities.Where((e, i) => IsItemChecked(i)).ToArray(); }
            set
            {
                // Clears first so only the given entities end up checked; entities not in the
                // current array are skipped without error.
                ClearChoices();
                foreach (var entity in value)
                {
                    var position = GetPositionOf(entity);
                    if (position != null)
                    {
                        SetItemChecked((int)position, true);
                    }
                }
            }
        }

        public int? GetPositionOf(IMobileEntity entity)
        {
            // Array.IndexOf compares with Equals, so an equal but different instance also matches,
            // and with duplicates the first position wins.
            var position = Array.IndexOf(entities, entity);
            return position < 0 ? (int?)null : position;
        }

        public void SetItems(Context context, IMobileEntity[] items, string text1Property, string text2Property = null, string text1Format = null, string text2Format = null, bool clearChoices = false)
        {
            // Choices are kept by default, so checked positions stay on the same indexes even
            // though the new array may hold other entities there.
            if (clearChoices)
            {
                ClearChoices();
            }

            entities = items;
            // A new adapter on each call makes the list draw from the new array.
            Adapter = new EntityAdapter(context, items, text1Property, text2Property, text1Format, text2Format);
        }

        private class EntityAdapter : BaseAdapter<IMobileEntity>
        {
            private readonly Context context;
            private readonly IMobileEntity[] items;
            private readonly string text1Property;
            private readonly string text2Property;
            private readonly string text1Format;
            private readonly string text2Format;

            public EntityAdapter(Context context, IMobileEntity[] items, string text1Property, string text2Property, string text1Format, string text2Format)
            {
                this.context = context;
                this.items = items;
                this.text1Property = text1Property;
                this.text2Property = text2Property;
                this.text1Format = text1Format;
                this.text2Format = text2Format;
            }

            public override IMobileEntity this[int position] => items[position];

            public override int Count => items.Length;

            /// <summary>
            /// Item ids are just positions, so an id names a different entity after SetItems
            /// changes the order.
            /// </summary>
            public override long GetItemId(int position) => position;

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                // Reuses a recycled row when one is given; otherwise inflates the platform's
                // two-line list item layout.
                var view = convertView ?? LayoutInflater.From(context).Inflate(global::Android.Resource.Layout.SimpleListItem2, parent, false);
                view.FindViewById<TextView>(global::Android.Resource.Id.Text1).Text = GetText(items[position], text1Property, text1Format);
                var text2 = view.FindViewById<TextView>(global::Android.Resource.Id.Text2);
                text2.Text = GetText(items[position], text2Property, text2Format);
                // Hides the second line when no property is given, so such rows show one line.
                text2.Visibility = text2Property == null ? ViewStates.Gone : ViewStates.Visible;
                return view;
            }

            private static string GetText(IMobileEntity entity, string property, string format)
            {
                if (property == null)
                {
                    return string.Empty;
                }

                // Looks up a public property by name on the runtime type; an unknown name yields
                // null, which formats to an empty string.
                var value = entity.GetType().GetProperty(property)?.GetValue(entity);
                // Example: format "{0:N2}" with value 3.5 gives "3.50" under an English culture;
                // with no format the value's ToString is shown.
                return string.Format(format ?? "{0}", value);
            }
        }
    }
}
