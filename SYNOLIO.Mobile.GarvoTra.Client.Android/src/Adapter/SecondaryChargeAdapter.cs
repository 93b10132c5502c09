/*
 * Lists the secondary charges (job prices) a driver can add. Each row shows a description, a
 * pricing basis label and a checked or unchecked icon, and rows with PricingBasisId 4 also get an
 * increase and decrease quantity calculator. Row actions write straight into the JobPriceEntity
 * objects in secondaryJobs, which GetItems returns, so the caller reads the driver's choices from
 * that same list. Check state and quantity stay in step through the quantity field: every write to
 * its text fires TextChanged, which sets IsChecked to whether the number is above zero and stores
 * the number in Qunatity.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter
{
    using View = global::Android.Views.View;
    public class SecondaryChargeAdapter : BaseAdapter<JobPriceEntity>
    {
        /// <summary>
        /// Not readonly because SetItems swaps in a new list; the handlers capture the position
        /// rather than the entity, so they act on whichever list is current when they fire.
        /// </summary>
        private List<JobPriceEntity> secondaryJobs;

        protected Context context;

        public SecondaryChargeAdapter(Context context, List<JobPriceEntity> secondaryJobs)
        {
            this.context = context;
            this.secondaryJobs = secondaryJobs;
        }

        public override JobPriceEntity this[int position] => secondaryJobs[position];

        public override int Count => secondaryJobs.Count;

        /// <summary>
        /// Uses PriceId as the row id.
        /// </summary>
        public override long GetItemId(int position) => secondaryJobs[position].PriceId;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A new row is inflated on every call and convertView is not reused, so each bind gets
            // fresh views and fresh handlers, and the HasOnClickListeners checks below always see
            // a view with no listeners yet.
            convertView = LayoutInflater.From(context).Inflate(Resource.Layout.SecondaryChargeListRow, parent, false);

            var itemDescription = convertView.FindViewById<TextView>(Resource.Id.secondaryChargeListRow_txt_description);
            itemDescription.Text = secondaryJobs.ElementAt(position).Description;
            var quantity = convertView.FindViewById<EditText>(Resource.Id.secondaryChargeListRow_txt_qty);
            quantity.InputType = global::Android.Text.InputTypes.ClassNumber;
            // Typed quantities drive the check state: a valid non-negative number marks the charge
            // checked when it is above zero and unchecked at zero, and the calculator buttons are
            // enabled to match. Text that does not parse, such as an empty field, changes nothing.
            quantity.TextChanged += (sender, e) =>
            {
                if (int.TryParse(quantity.Text, out int number) && number >= 0)
                {
                    // Chained assignment: both IsChecked and checkState receive number > 0, so
                    // typing 3 checks the row and typing 0 unchecks it.
                    var checkState = secondaryJobs.ElementAt(position).IsChecked = number > 0;
                    PlaceCheckOrUncheckIcon(secondaryJobs.ElementAt(position), convertView);
                    secondaryJobs.ElementAt(position).Qunatity = number;
                    convertView.FindViewById<Button>(Resource.Id.secondaryChargeListRow_btn_decrease).Enabled = checkState;
                    convertView.FindViewById<Button>(Resource.Id.secondaryChargeListRow_btn_increase).Enabled = checkState;
                }
            };

            // Shows the icon for the entity's stored state before any handler runs, so rebinding a
            // row reflects its earlier selection.
            PlaceCheckOrUncheckIcon(secondaryJobs.ElementAt(position), convertView);

            var pricingBasisDescription = convertView.FindViewById<TextView>(Resource.Id.secondaryChargeListRow_txt_PricingBasis);
            // Maps PricingBasisId to its info string; any id outside 1 to 8 leaves the label
            // empty.
            switch (secondaryJobs.ElementAt(position).PricingBasisId)
            {
                case 6:
                    pricingBasisDescription.Text = convertView.Resources.GetString(Resource.String.PricingBasisInfoPerDailyService);
                    break;
                case 7:
                    pricingBasisDescription.Text = convertView.Resources.GetString(Resource.String.PricingBasisInfoPerEntry);
                    break;
                case 1:
                    pricingBasisDescription.Text = convertView.Resources.GetString(Resource.String.PricingBasisInfoPerTonne);
                    break;
                case 2:
                    pricingBasisDescription.Text = convertView.Resources.GetString(Resource.String.PricingBasisInfoPerVehicle);
                    break;
                case 5:
                    pricingBasisDescription.Text = convertView.Resources.GetString(Resource.String.PricingBasisInfoPerWeekDay);
                    break;
                case 8:
                    pricingBasisDescription.Text = convertView.Resources.GetString(Resource.String.PricingBasisInfoPerWeekEndDay);
                    break;
                case 3:
                    pricingBasisDescription.Text = convertView.Resources.GetString(Resource.String.PricingBasisInfoPerVaryingContainerMaterial);
                    break;
                case 4:
                    pricingBasisDescription.Text = convertView.Resources.GetString(Resource.String.PricingBasisInfoPerUnits);
                    break;
                default:
                    pricingBasisDescription.Text = string.Empty;
                    break;
            }

            // The selected icon and the unselected icon both toggle the charge, so tapping
            // whichever one is visible flips IsChecked.
            if (!convertView.FindViewById<TextView>(Resource.Id.secondaryChargeListRow_img_selected).HasOnClickListeners)
            {
                convertView.FindViewById<TextView>(Resource.Id.secondaryChargeListRow_img_selected).Click += (sender, e) =>
                {
                    OnCheckedOrUnchecked(position, convertView, quantity);
                };
            }

            if (!convertView.FindViewById<TextView>(Resource.Id.secondaryChargeListRow_img_unselected).HasOnClickListeners)
            {
                convertView.FindViewById<TextView>(Resource.Id.secondaryChargeListRow_img_unselected).Click += (sender, e) =>
                {
                    OnCheckedOrUnchecked(position, convertView, quantity);
                };
            }

            if (secondaryJobs.ElementAt(position).PricingBasisId == 4) // Apply Units quantity changes
            {
                // Runs before the calculator is shown, so a checked charge with no quantity starts
                // at 1 and an unchecked one is forced to 0, and the field text is written to
                // match.
                ManipulateQuantity(position, convertView, quantity);
                convertView.FindViewById<LinearLayout>(Resource.Id.secondaryChargeListRow_layout_calculator).Visibility = ViewStates.Visible;

                if (!convertView.FindViewById<Button>(Resource.Id.secondaryChargeListRow_btn_decrease).HasOnClickListeners)
                {
                    convertView.FindViewById<Button>(Resource.Id.secondaryChargeListRow_btn_decrease).Click += (s, e) =>
                    {
                        // Decrease stops at zero. From 2 it drops to 1 and only updates the text;
                        // from 1 it drops to 0 and toggles the charge through
                        // OnCheckedOrUnchecked, which unchecks a checked row and writes 0 to the
                        // field.
                        var qty = secondaryJobs.ElementAt(position).Qunatity;
                        secondaryJobs.ElementAt(position).Qunatity =  qty > 0 ? qty - 1 : 0 ;
                        if (secondaryJobs.ElementAt(position).Qunatity <= 0) // uncheck when qty = 0
                        {
                            OnCheckedOrUnchecked(position, convertView, quantity);
                        }
                        else
                        {
                            quantity.Text = secondaryJobs.ElementAt(position).Qunatity.ToString();
                        }
                    };
                }

                if (!convertView.FindViewById<Button>(Resource.Id.secondaryChargeListRow_btn_increase).HasOnClickListeners)
                {
                    convertView.FindViewById<Button>(Resource.Id.secondaryChargeListRow_btn_increase).Click += (s, e) =>
                    {                        
                        // Increase has no upper bound; writing the new text fires TextChanged,
                        // which marks the charge checked because the quantity is now at least 1.
                        secondaryJobs.ElementAt(position).Qunatity += 1;
                        convertView.FindViewById<Button>(Resource.Id.secondaryChargeListRow_btn_decrease).Enabled = true;
                        quantity.Text = secondaryJobs.ElementAt(position).Qunatity.ToString();
                    };
                }

                // Writes the stored quantity into the field and disables decrease at zero; this
                // write fires TextChanged, which derives IsChecked again from the quantity.
                quantity.Text = secondaryJobs.ElementAt(position).Qunatity.ToString();
                convertView.FindViewById<Button>(Resource.Id.secondaryChargeListRow_btn_decrease).Enabled = secondaryJobs.ElementAt(position).Qunatity > 0;
            }
            else
            {
                // For every other pricing basis the calculator is Invisible, so its space is kept,
                // and the stored quantity is left unchanged.
                convertView.FindViewById<LinearLayout>(Resource.Id.secondaryChargeListRow_layout_calculator).Visibility = ViewStates.Invisible;
            }

            return convertView;
        }

        /// <summary>
        /// Flips both IsChecked and IsChangedByDriver, so toggling twice puts IsChangedByDriver
        /// back to its starting value. For the units basis the quantity is then adjusted; a row
        /// that becomes checked with quantity 0 gets 1.
        /// </summary>
        private void OnCheckedOrUnchecked(int position, View convertView, TextView quantity)
        {
            secondaryJobs.ElementAt(position).IsChecked = !secondaryJobs.ElementAt(position).IsChecked;
            PlaceCheckOrUncheckIcon(secondaryJobs.ElementAt(position), convertView);
            secondaryJobs.ElementAt(position).IsChangedByDriver = !secondaryJobs.ElementAt(position).IsChangedByDriver;
            if (secondaryJobs.ElementAt(position).PricingBasisId == 4)
            {
                ManipulateQuantity(position, convertView, quantity);
            }
        }

        /// <summary>
        /// Copies the given items into a new list, so later changes to the caller's list are not
        /// seen here; this method does not call NotifyDataSetChanged.
        /// </summary>
        public void SetItems(List<JobPriceEntity> refreshedWorkItemExtras)
        {
            secondaryJobs = new List<JobPriceEntity>();
            secondaryJobs.AddRange(refreshedWorkItemExtras);
        }

        /// <summary>
        /// Returns the live list, including the IsChecked, Qunatity and IsChangedByDriver values
        /// the rows have written.
        /// </summary>
        public List<JobPriceEntity> GetItems()
        {
            return secondaryJobs;
        }

        /// <summary>
        /// Sets the selected icon's visibility from IsChecked and the unselected icon's from its
        /// negation, both through ToVisibility.
        /// </summary>
        private void PlaceCheckOrUncheckIcon(JobPriceEntity jobPrice, View convertView)
        {
            convertView.FindViewById<TextView>(Resource.Id.secondaryChargeListRow_img_selected).Visibility = jobPrice.IsChecked.ToVisibility();
            convertView.FindViewById<TextView>(Resource.Id.secondaryChargeListRow_img_unselected).Visibility = (!jobPrice.IsChecked).ToVisibility();
        }

        /// <summary>
        /// Keeps the quantity in line with the check state: a checked row with 0 or less becomes 1,
        /// an unchecked row becomes 0, and a checked row with a positive quantity is left alone.
        /// Both calculator buttons follow IsChecked, and the result is written to the field, which
        /// fires TextChanged.
        /// </summary>
        private void ManipulateQuantity(int position, View convertView, TextView quantity)
        {
            if (secondaryJobs.ElementAt(position).IsChecked && secondaryJobs.ElementAt(position).Qunatity <= 0) // check
            {
                secondaryJobs.ElementAt(position).Qunatity = 1;
            }
            else if (!secondaryJobs[position].IsChecked)
            {
                secondaryJobs.ElementAt(position).Qunatity = 0;
            }
            bool enableCalcualtor = secondaryJobs.ElementAt(position).IsChecked;
            convertView.FindViewById<Button>(Resource.Id.secondaryChargeListRow_btn_decrease).Enabled = enableCalcualtor ? true : false;
            convertView.FindViewById<Button>(Resource.Id.secondaryChargeListRow_btn_increase).Enabled = enableCalcualtor ? true : false;
            quantity.Text = secondaryJobs.ElementAt(position).Qunatity.ToString();
        }
    }
}
