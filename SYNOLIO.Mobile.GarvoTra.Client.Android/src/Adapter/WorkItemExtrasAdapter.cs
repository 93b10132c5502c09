/*
 * Lists extra charges for a work item as rows where the quantity to charge can be changed with
 * minus and plus buttons or typed in. Every edit writes straight into ChargesTobeCreatedCount on
 * the entity at the row's position, in the list held by the adapter, which the constructor takes
 * by reference and GetItems hands back. Items priced "Per Volume" accept decimals with up to two
 * places; all others accept whole numbers only. Typed text is checked on each change and corrected
 * on focus loss, and the shared quantityLength field remembers the text length after the last
 * change to tell typing from deleting.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;
using GalaSoft.MvvmLight.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter
{
    using View = global::Android.Views.View;
    class WorkItemExtrasAdapter : BaseAdapter<WorkItemExtraEntity>
    {
        List<WorkItemExtraEntity> workItemExtras;
        protected Context context;
        /// <summary>
        /// Length of the quantity text after the last handled change in any row; reset to 0 when a
        /// quantity field loses focus.
        /// </summary>
        private int quantityLength;
        /// <summary>
        /// Digits optionally followed by a point and one or two digits: "12", "1.5" and "1.25"
        /// match, but "1." and "1.255" do not; the empty string matches too.
        /// </summary>
        private const string DECIMALPOINTEX = @"^[0-9]*(\.[0-9]{1,2})?$";
        /// <summary>
        /// Digits only; the empty string matches as well.
        /// </summary>
        private const string NUMBEREX = @"^[0-9]*$";

        public WorkItemExtrasAdapter(Context context, List<WorkItemExtraEntity> workItemExtras)
        {
            this.context = context;
            this.workItemExtras = workItemExtras;
        }
        /// <summary>
        /// Rows cannot be selected as list items; their buttons and text field still take input.
        /// </summary>
        public override bool IsEnabled(int position)
        {
            return false;
        }

        public override WorkItemExtraEntity this[int position] => workItemExtras[position];

        public override int Count => workItemExtras.Count;

        public override long GetItemId(int position)
        {
            return workItemExtras[position].WorkItemExtraId;

        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Each call inflates a new row instead of reusing convertView, so the handlers below
            // are wired to that new row's controls.
            convertView = LayoutInflater.From(context).Inflate(Resource.Layout.WorkItemExtraRow, parent, false);
            WorkItemExtraEntity workItemExtra = workItemExtras.ElementAt(position);
            TextView description = convertView.FindViewById<TextView>(Resource.Id.wie_description_txt);
            EditText quantity = convertView.FindViewById<EditText>(Resource.Id.wie_quantity_text);
            quantity.Text = workItemExtra.ChargesTobeCreatedCount.ToString();
            // Minus starts disabled at zero or below so the count cannot be lowered further.
            if (workItemExtra.ChargesTobeCreatedCount <= 0)
            {
                convertView.FindViewById<Button>(Resource.Id.wie_minus_btn).Enabled = false;

            }
            else
            {
                convertView.FindViewById<Button>(Resource.Id.wie_minus_btn).Enabled = true;

            }
            description.Text = workItemExtra.Description;
            convertView.FindViewById<TextView>(Resource.Id.wie_unit_txt).Text = workItemExtra.PricingBasis;
            if (!convertView.FindViewById<Button>(Resource.Id.wie_minus_btn).HasOnClickListeners)
            {
                convertView.FindViewById<Button>(Resource.Id.wie_minus_btn).Click += (s, e) =>
                {
                    // Lowers the count by one only when it is above zero, then disables minus
                    // below 1; e.g. 1.5 becomes 0.5 and minus is disabled. Setting the text raises
                    // TextChanged, which checks and stores it again.
                    workItemExtras.ElementAt(position).ChargesTobeCreatedCount = workItemExtras.ElementAt(position).ChargesTobeCreatedCount > 0 ? workItemExtras.ElementAt(position).ChargesTobeCreatedCount - 1 : workItemExtras.ElementAt(position).ChargesTobeCreatedCount;
                    if (workItemExtras.ElementAt(position).ChargesTobeCreatedCount < 1)
                    {
                        convertView.FindViewById<Button>(Resource.Id.wie_minus_btn).Enabled = false;
                    }
                    quantity.Text = workItemExtras.ElementAt(position).ChargesTobeCreatedCount.ToString();
                    quantity.SetSelection(quantity.Text.Length, quantity.Text.Length);
                };
            }

            if (!convertView.FindViewById<Button>(Resource.Id.wie_plus_btn).HasOnClickListeners)
            {
                convertView.FindViewById<Button>(Resource.Id.wie_plus_btn).Click += (s, e) =>
                {
                    // Raises the count by one and re-enables minus.
                    workItemExtras.ElementAt(position).ChargesTobeCreatedCount += 1;
                    convertView.FindViewById<Button>(Resource.Id.wie_minus_btn).Enabled = true;
                    quantity.Text = workItemExtras.ElementAt(position).ChargesTobeCreatedCount.ToString();
                    quantity.SetSelection(quantity.Text.Length, quantity.Text.Length);

                };
            }

            if (!quantity.HasOnClickListeners)
            {
                quantity.TextChanged += (s, e) =>
                {
                    // The pattern depends on the pricing basis, compared as the exact text "Per
                    // Volume".
                    string expression = workItemExtras.ElementAt(position).PricingBasis == "Per Volume" ? DECIMALPOINTEX : NUMBEREX;
                    // A lone point becomes "0." so the value has a leading digit.
                    if (quantity.Text == ".")
                    {
                        quantity.Text = "0.";
                    }
                    var regex = new Regex(expression);
                    if (regex.Match(quantity.Text).Success)
                    {
                        // Valid text is parsed with en-US rules so the point is the decimal
                        // separator; an empty field fails to parse and stores 0.
                        decimal.TryParse(quantity.Text, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out decimal _quantity);
                        workItemExtras.ElementAt(position).ChargesTobeCreatedCount = _quantity;
                    }
                    else
                    {
                        bool volumeTextHandled = false;
                        // Text that fails the pattern but ends in a point or comma is taken as a
                        // decimal still being typed for a "Per Volume" item, e.g. typing "." after
                        // "2" gives "2.".
                        if (quantity.Text.EndsWith('.') || quantity.Text.EndsWith(','))
                        {
                            if (workItemExtras.ElementAt(position).PricingBasis == "Per Volume")
                            {
                                if (quantity.Text.Length > quantityLength)
                                {
                                    var t = quantity.Text;
                                    t.Remove(quantity.Text.Length - 1);
                                } else
                                {
                                    quantity.Text.Remove(quantity.Text.Length - 1);
                                }
                                // The parsed value is stored, and the text is rewritten from it
                                // only when it is shorter than after the previous change, that is
                                // after a deletion. So "2.", at length 2 after 1, is left for the
                                // user to finish.
                                decimal.TryParse(quantity.Text, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out decimal _quantity);
                                workItemExtras.ElementAt(position).ChargesTobeCreatedCount = _quantity;
                                if (quantity.Text.Length < quantityLength)
                                {
                                    quantity.Text = $"{_quantity}";
                                }
                                volumeTextHandled = true;
                            }
                        }
                        // Any other invalid text is replaced by the last stored count; e.g. "3."
                        // on a whole-number item reverts to "3".
                        if (!volumeTextHandled)
                        {
                            quantity.Text = workItemExtras.ElementAt(position).ChargesTobeCreatedCount.ToString(CultureInfo.GetCultureInfo("en-US"));
                        }
                        // Rewriting the text moves the cursor, so it is put back at the end.
                        quantity.SetSelection(quantity.Text.Length, quantity.Text.Length);
                    }
                    // Runs after every change so minus follows the stored count, enabled from 1
                    // upward.
                    EnableOrDisableMinusButton(position, convertView);
                    quantityLength = quantity.Text.Length;
                };
                quantity.FocusChange += (sender, e) =>
                {
                    // On leaving the field, a trailing point or comma on a "Per Volume" item is
                    // resolved by storing the parsed value and rewriting the text from it, and a
                    // blank field is shown as "0".
                    if (!e.HasFocus)
                    {
                        if (quantity.Text.EndsWith('.') || quantity.Text.EndsWith(','))
                        {
                            if (workItemExtras.ElementAt(position).PricingBasis == "Per Volume")
                            {
                                quantity.Text.Remove(quantity.Text.Length - 1);
                                decimal.TryParse(quantity.Text, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out decimal _quantity);
                                workItemExtras.ElementAt(position).ChargesTobeCreatedCount = _quantity;
                                quantity.Text = $"{_quantity}";
                            }
                        }

                        if (string.IsNullOrWhiteSpace(quantity.Text))
                        {
                            quantity.Text = "0";
                        }
                        EnableOrDisableMinusButton(position, convertView);
                        // Resets the shared length so the next field edited starts its deletion
                        // check from zero.
                        quantityLength = 0;
                    }
                    else
                    {
                        // On entering the field the cursor goes to the end.
                        quantity.SetSelection(quantity.Text.Length, quantity.Text.Length);
                    }
                };
            }
            return convertView;

        }

        /// <summary>
        /// Replaces the held list with a copy of the given one. The rows are not redrawn here, and
        /// handlers of existing rows look up entities by position in the new list.
        /// </summary>
        public void SetItems(List<WorkItemExtraEntity> refreshedWorkItemExtras)
        {
            workItemExtras = new List<WorkItemExtraEntity>();
            workItemExtras.AddRange(refreshedWorkItemExtras);
        }

        /// <summary>
        /// Returns the held list itself, so callers read the quantities edited in the rows.
        /// </summary>
        public List<WorkItemExtraEntity> GetItems()
        {
            return workItemExtras;
        }

        /// <summary>
        /// Enables minus for counts of 1 or more, e.g. 1 or 2.5, and disables it below 1, e.g. 0.5.
        /// </summary>
        private void EnableOrDisableMinusButton(int position,View convertView)
        {
            if (workItemExtras.ElementAt(position).ChargesTobeCreatedCount >= 1)
            {
                convertView.FindViewById<Button>(Resource.Id.wie_minus_btn).Enabled = true;

            }
            else
            {
                convertView.FindViewById<Button>(Resource.Id.wie_minus_btn).Enabled = false;
            }
        }
    }
}
