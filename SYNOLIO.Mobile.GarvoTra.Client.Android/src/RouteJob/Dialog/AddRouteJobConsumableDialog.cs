/*
 * Lets the user pick consumables from a list and passes the chosen consumable IDs to the hosting
 * activity. NewInstance copies the entities into the consumables list and four parallel arrays.
 * OnSaveInstanceState writes the arrays and a state bundle, OnCreate reads them back, and GetData
 * rebuilds the list from the arrays when a re-created instance starts empty. Items are shown in
 * the order received. The Close button's handler turns checked positions into IDs before
 * dismissing.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Adapter;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android.Widgets;
using SYNOLIO.Mobile.Entity.Util;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Dialog
{
    [Preserve(AllMembers = true, Conditional = false)]
    public class AddRouteJobConsumableDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
    {
        private const string OkButtonTag = "BUTTON_OK";
        private const string StateKey = "AddJobConsumable_State";
        /// <summary>
        /// Parallel arrays: index i of each describes the same consumable, with one entry per
        /// entity given to SetData. They are what the instance-state Bundle carries.
        /// </summary>
        private int[] Ids;
        private string[] Names;
        private string[] ExpectedQty;
        private bool[] Expected;

        /// <summary>
        /// Casts the hosting activity; throws InvalidCastException if it does not implement
        /// IRouteJobConsumablesContext.
        /// </summary>
        protected IRouteJobConsumablesContext DataContext
        {
            get { return (IRouteJobConsumablesContext)Activity; }
        }

        private ListView list { get; set; }
        private Bundle state = new Bundle();
        private readonly IList<RouteJobConsumable> consumables = new List<RouteJobConsumable>();


        public AddRouteJobConsumableDialog()
        {
        }

        private void SetData(IList<RouteJobConsumable> entities)
        {
            Ids = new int[entities.Count];
            Names = new string[entities.Count];
            ExpectedQty = new string[entities.Count];
            Expected = new bool[entities.Count];
            for (int index = 0; index < entities.Count; index++)
            {
                Ids[index] = entities[index].ConsumableId;
                Names[index] = entities[index].Name;
                // Stored as en-US text so the decimal fits a Bundle string array with a fixed
                // decimal point, e.g. 0.75 is kept as "0.75".
                ExpectedQty[index] = entities[index].ExpectedQuantity.ToString(System.Globalization.CultureInfo.GetCultureInfo("en-US"));
                Expected[index] = entities[index].IsExpected;
                consumables.Add(entities[index]);
            }
        }

        private IList<RouteJobConsumable> GetData()
        {
            // Only a re-created instance reaches this loop, because SetData has already filled the
            // list on a fresh one; the list is rebuilt from the restored arrays once.
            if (consumables.Count == 0)
            {
                for (int index = 0; index < Ids.Length; index++)
                {
                    var item = new RouteJobConsumable
                    {
                        ConsumableId = Ids[index],
                        Name = Names[index],
                        ExpectedQuantity = ExpectedQty[index].ConvertToDecimal(),
                        IsExpected = Expected[index]
                    };
                    consumables.Add(item);
                }
            }
            return consumables;
        }
        public static AddRouteJobConsumableDialog NewInstance(global::Android.App.Activity context, IList<RouteJobConsumable> entities)
        {
            // Any host other than RouteJobInstallationView throws before the fragment is built.
            if (!(context is RouteJobInstallationView)) throw new ArgumentException("context must be RouteJobInstallationView");

            var frag = new AddRouteJobConsumableDialog { Title = context.Resources.GetString(Resource.String.AddRouteJobConsumableTitle) };
            frag.SetData(entities);
            return frag;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutBundle(StateKey, state);
            // OnCreate reads these same keys back on re-creation.
            outState.PutIntArray("Ids", Ids);
            outState.PutStringArray("Names", Names);
            outState.PutStringArray("ExpectedQty", ExpectedQty);
            outState.PutBooleanArray("Expected", Expected);
            base.OnSaveInstanceState(outState);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            if (savedInstanceState != null)
            {
                state = savedInstanceState.GetBundle(StateKey);
                Ids = savedInstanceState.GetIntArray("Ids");
                Names = savedInstanceState.GetStringArray("Names");
                ExpectedQty = savedInstanceState.GetStringArray("ExpectedQty");
                Expected = savedInstanceState.GetBooleanArray("Expected");
            }

            base.OnCreate(savedInstanceState);
        }

        public override global::Android.Views.View OnCreateContentView(global::Android.Views.LayoutInflater inflater, global::Android.Views.ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_consumables_dialog, null, false);

            if (view != null)
            {
                list = view.FindViewById<ListView>(Resource.Id.list);
                // No sorting or filtering is applied, so adapter positions follow the order of the
                // entities given to NewInstance.
                list.Adapter = new AddRouteJobConsumableDialogAdapter(Activity, GetData());
                // The Close button is added only on first creation.
                if (savedInstanceState == null)
                {
                    //Add OK Button
                    AddButton(ParentContext.Resources.GetString(Resource.String.CloseButtonText), OkButtonTag, true);
                }
                Cancelable = true;
            }

            return view;
        }
        protected override MobileDialogFragment.IMobileDialogEventListener DialogEventListener
        {
            get { return this; }
        }
        public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
        {
            if (buttonTag == OkButtonTag)
            {
                // Sparse position-to-flag map; false entries are skipped, so an all-unchecked
                // selection still calls the handler with an empty list.
                var checkedStates = list.CheckedItemPositions;
                if (checkedStates.Size() > 0)
                {
                    var adapter = (AddRouteJobConsumableDialogAdapter)list.Adapter;
                    var consumableIds = new List<int>();
                    for (int i = 0; i < checkedStates.Size(); i++)
                    {
                        if (checkedStates.ValueAt(i))
                        {
                            int key = checkedStates.KeyAt(i);
                            // The position indexes the adapter's list, so the ID is read through
                            // the adapter.
                            consumableIds.Add(adapter[key].ConsumableId);
                        }
                    }
                    // Nothing is called if the host has no handler; the dialog closes either way.
                    DataContext.AddRouteJobConsumables?.Invoke(consumableIds);
                }
                Dismiss();
            }
        }
    }
}
