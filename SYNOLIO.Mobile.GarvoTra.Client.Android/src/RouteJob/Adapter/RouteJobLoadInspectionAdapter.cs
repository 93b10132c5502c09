/*
 * Edits a load inspection, a list of material compositions, each a whole-number percentage, and
 * shows their total in a separate text view. The adapter keeps the caller's list and edits its
 * items directly, so MaterialCompositions hands back the same list with the user's changes. Each
 * row has a name, an editable value and minus and plus buttons. The buttons change the item and
 * then write the value into the text field. Writing to the text field fires AfterTextChanged,
 * which parses the text, stores it on the item and recomputes the total. Rows are recycled, with
 * handlers kept in a view holder stored in the row's Tag.
 */
using System.Collections.Generic;
using Android.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter;
using SYNOLIO.Mobile.Entity;
using Java.Lang;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Adapter
{
    using View = global::Android.Views.View;
    public class RouteJobLoadInspectionAdapter : BaseAdapter<MaterialComposition>
    {
        private readonly Activity activity;
        /// <summary>
        /// The same list the caller passed in; edits made in the rows change these objects
        /// directly.
        /// </summary>
        private readonly List<MaterialComposition> materialCompositions;
        private readonly TextView totalView;

        public RouteJobLoadInspectionAdapter(Activity activity, List<MaterialComposition> materialCompositions, TextView totalView)
        {
            this.activity = activity;
            this.materialCompositions = materialCompositions;
            this.totalView = totalView;
            // Sets the total once at construction, before any row is drawn.
            UpdateTotal();
        }

        public override MaterialComposition this[int position] => MaterialCompositions[position];

        public override int Count => MaterialCompositions.Count;

        /// <summary>
        /// Exposes the list the adapter edits, so the caller can read the entered percentages.
        /// </summary>
        public List<MaterialComposition> MaterialCompositions => materialCompositions;

        public override long GetItemId(int position)
        {
            return MaterialCompositions[position].Id;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            MaterialCompositionViewHolder viewHolder = null;

            // A new row gets a view holder stored in its Tag; a recycled row reuses the holder
            // from its Tag.
            if (convertView == null)
            {
                convertView = LayoutInflater.From(activity).Inflate(Resource.Layout.list_item_routejob_load_inspection, parent, false);
                viewHolder = new MaterialCompositionViewHolder
                {
                    TxtName = convertView.FindViewById<TextView>(Resource.Id.LoadInspectionTextViewName),
                    TxtValue = convertView.FindViewById<EditText>(Resource.Id.LoadInspectionTextViewValue),
                    BtnMinus = convertView.FindViewById<Button>(Resource.Id.LoadinspectionButtonMinus),
                    BtnPlus = convertView.FindViewById<Button>(Resource.Id.LoadinspectionButtonPlus),

                };

                convertView.Tag = viewHolder;
            }
            else
            {
                viewHolder = (MaterialCompositionViewHolder)convertView.Tag;
            }

            // The old handlers come off before the text is set. Otherwise the previous item's
            // AfterTextChanged handler would run on the new text and overwrite that item's value
            // with this one's.
            viewHolder.BtnMinus.Click -= viewHolder.MinusClick;
            viewHolder.BtnPlus.Click -= viewHolder.PlusClick;
            viewHolder.TxtValue.AfterTextChanged -= viewHolder.TextChanged;

            var item = MaterialCompositions[position];

            viewHolder.TxtName.Text = item.Name + " (%)";
            // This runs while no text handler is attached, so drawing a row does not recompute the
            // total.
            viewHolder.TxtValue.Text = item.Compostition.ToString();

            // Stops at zero: at 0, minus leaves the value at 0 and only rewrites the text.
            viewHolder.MinusClick = (s, e) =>
            {
                if (item.Compostition > 0)
                {
                    item.Compostition--;
                }

                viewHolder.TxtValue.Text = item.Compostition.ToString();
            };

            // No upper bound, so one material can go past 100 and the total can too.
            viewHolder.PlusClick = (s, e) =>
            {
                item.Compostition++;
                viewHolder.TxtValue.Text = item.Compostition.ToString();
            };

            // Text that is not a number, including empty text, leaves the item and the total as
            // they were; the button handlers reach this handler through the Text they set.
            viewHolder.TextChanged = (s, e) =>
            {
                if (int.TryParse(viewHolder.TxtValue.Text, out int val))
                {
                    item.Compostition = val;
                    UpdateTotal();
                }
            };

            // The handlers are stored in the holder so the next bind of this recycled row can
            // remove exactly these delegates.
            viewHolder.BtnMinus.Click += viewHolder.MinusClick;
            viewHolder.BtnPlus.Click += viewHolder.PlusClick;
            viewHolder.TxtValue.AfterTextChanged += viewHolder.TextChanged;
            // Return the View
            return convertView;
        }

        /// <summary>
        /// Sums every item, shown or not; for example 40, 35 and 25 give "Inspection Total: 100%".
        /// </summary>
        private void UpdateTotal()
        {
            var total = 0;

            foreach (var materialComposition in MaterialCompositions)
            {
                total += materialComposition.Compostition;
            }

            totalView.Text = $"Inspection Total: {total}%";
        }
    }
}
