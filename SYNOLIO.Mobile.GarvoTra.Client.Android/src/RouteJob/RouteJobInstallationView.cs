/*
 * Drives the installation route job screen and serves as the shared context for its charge,
 * consumable and payment lists and dialogs. Incoming lists pass through the Set methods, which
 * rebuild the stored lists and then raise the matching Changed callback; the Get methods return
 * those stored lists, which stay null until the first Set call. Clicks on a row's clear button
 * read a tag from the clicked view and forward it to the matching Remove callback. All callbacks
 * are public properties assigned from outside and invoked with ?., so an unassigned one is a
 * no-op.
 */
using Android.OS;
using Android.Views;
using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Dialog;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using System;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob
{
    /// <summary>
    /// Implementing the context interfaces lets this activity pass itself to dialogs such as
    /// EditRouteJobChargeDialog.
    /// </summary>
    public class RouteJobInstallationView : RouteJobView, IRouteJobInstallationView, IRouteJobChargeContext, IRouteJobConsumablesContext, IRouteJobPaymentsContext, global::Android.Views.View.IOnClickListener
    {
        public Action ChargesChanged { get; set; }
        public Action<int, decimal?> UpdateRouteJobCharge { get; set; }
        public Action<List<int>> AddRouteJobCharges { get; set; }
        public Action<int> RemoveRouteJobCharge { get; set; }

        public Action ConsumablesChanged { get; set; }
        public Action<int, decimal?> UpdateRouteJobConsumable { get; set; }
        public Action<List<int>> AddRouteJobConsumables { get; set; }
        public Action<int> RemoveRouteJobConsumable { get; set; }
        public Action CalculateCosts { get; set; }

        public Action PaymentsChanged { get; set; }
        public Action<RouteJobPayment> UpdateRouteJobPayment { get; set; }
        public Action<Guid> RemoveRouteJobPayment { get; set; }

        protected List<RouteJobCharge> RouteJobCharges { get; set; }
        protected List<RouteJobCharge> ExtraCharges { get; set; }

        protected List<RouteJobConsumable> Consumables { get; set; }
        protected List<RouteJobConsumable> ExtraConsumables { get; set; }

        protected List<RouteJobPayment> Payments { get; set; }

        protected override Fragments.RouteJobDetailsFragment CreateRouteJobDetailsFragment()
        {
            return new SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments.RouteJobInstallationFragment();
        }

        /// <summary>
        /// Each clear button must carry its tag, because unboxing a null tag to int throws.
        /// </summary>
        public void OnClick(global::Android.Views.View v)
        {
            switch (v.Id)
            {
                case Resource.Id.btnClearRjCharges:
                    var index = (int)v.GetTag(Resource.Id.tag_array_element_position);
                    RemoveRouteJobCharge?.Invoke(index);
                    break;
                case Resource.Id.btnClearConsumables:
                    var idx = (int)v.GetTag(2131363226);
                    RemoveRouteJobConsumable?.Invoke(idx);
                    break;
                case Resource.Id.btnClearPayment:
                    // The payment tag must be a GUID string, since the Guid constructor throws
                    // FormatException otherwise.
                    var uuid = new Guid((string)v.GetTag(2131363270));
                    RemoveRouteJobPayment?.Invoke(uuid);
                    break;
            }
        }

        /// <summary>
        /// Both lists are replaced on every call. A charge goes to RouteJobCharges when
        /// ActualQuantity has a value, even zero, and to ExtraCharges otherwise. For quantities 2,
        /// null and 0, the 2 and 0 charges are regular and the null one is extra. A null argument
        /// throws in the foreach.
        /// </summary>
        public void SetCharges(List<RouteJobCharge> charges)
        {
            RouteJobCharges = new();
            ExtraCharges = new();

            foreach (var charge in charges)
            {
                if (charge.ActualQuantity.HasValue)
                {
                    RouteJobCharges.Add(charge);
                }
                else
                {
                    ExtraCharges.Add(charge);
                }
            }

            // The callback runs only after both lists are rebuilt, so listeners that call the
            // getters see a consistent split.
            ChargesChanged?.Invoke();
        }

        /// <summary>
        /// Returns the stored list itself, so changes a caller makes affect this view's state.
        /// </summary>
        public List<RouteJobCharge> GetRouteJobCharges() => RouteJobCharges;

        public List<RouteJobCharge> GetExtraCharges() => ExtraCharges;

        /// <summary>
        /// Splits the list by the same ActualQuantity rule as SetCharges.
        /// </summary>
        public void SetConsumables(List<RouteJobConsumable> consumables)
        {
            Consumables = new ();
            ExtraConsumables = new ();
            
            foreach (var consumable in consumables)
            {
                if (consumable.ActualQuantity.HasValue)
                {
                    Consumables.Add(consumable);
                }
                else
                {
                    ExtraConsumables.Add(consumable);
                }
            }
            
            ConsumablesChanged?.Invoke();
        }

        public List<RouteJobConsumable> GetConsumables() => Consumables;
        public List<RouteJobConsumable> GetExtraConsumables() => ExtraConsumables;

        public void SetPayments(List<RouteJobPayment> payments)
        {
            // A new list is filled, so later changes to the caller's list do not reach Payments.
            Payments = new List<RouteJobPayment>();
            Payments.AddRange(payments);
            PaymentsChanged?.Invoke();
        }

        public List<RouteJobPayment> GetPayments() => Payments;

        public void ShowEditChargeDialog(RouteJobCharge charge)
        {
            // Passes this view as the dialog's charge context.
            var dialog = EditRouteJobChargeDialog.NewInstance(this, charge);
            dialog.Show(SupportFragmentManager, "EditCharge");
        }
    }
}
