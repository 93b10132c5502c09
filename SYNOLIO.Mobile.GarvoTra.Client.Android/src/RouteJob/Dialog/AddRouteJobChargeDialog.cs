/*
 * Lets the user pick charges from a searchable list and passes the chosen charge IDs to the
 * hosting activity. NewInstance fills both the charges list and four parallel arrays.
 * OnSaveInstanceState writes those arrays and a state bundle holding the search text, OnCreate
 * reads them back, and GetData rebuilds the list from the arrays after re-creation.
 * OnCreateContentView shows the charges sorted by name and refilters them on each search change.
 * The Close button's handler maps checked positions in the adapter's current list to IDs and hands
 * them to AddRouteJobCharges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    public class AddRouteJobChargeDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
    {
        private const string OkButtonTag = "BUTTON_OK";
        private const string StateKey = "AddJobCharge_State";
        /// <summary>
        /// Ids, Names, ExpectedQty and Expected are parallel arrays: index i of each describes the
        /// same charge, and all have the length of the list given to SetData. They are the form in
        /// which the charges are written to the instance-state Bundle.
        /// </summary>
        private int[] Ids;
        private string[] Names;
        private string[] ExpectedQty;
        private bool[] Expected;

        /// <summary>
        /// Casts the hosting activity, so it throws InvalidCastException if that activity does not
        /// implement IRouteJobChargeContext.
        /// </summary>
        protected IRouteJobChargeContext DataContext
        {
            get { return (IRouteJobChargeContext)Activity; }
        }

        private Bundle state = new Bundle();
        /// <summary>
        /// Lower-cased search text, kept inside the state bundle so it is saved with it under
        /// StateKey; null until a query has been typed or restored.
        /// </summary>
        protected string FilteredText
        {
            get { return state.GetString("FilteredText"); }
            set { state.PutString("FilteredText", value); }
        }
        /// <summary>
        /// Full charge list; every search filters from this, not from the previous filtered result.
        /// </summary>
        private readonly IList<RouteJobCharge> charges = new List<RouteJobCharge>();
        /// <summary>
        /// Result of the latest search, replaced on each query change.
        /// </summary>
        private IList<RouteJobCharge> filteredCharges = new List<RouteJobCharge>();
        private ListView list { get; set; }

        public AddRouteJobChargeDialog()
        {
        }

        private void SetData(IList<RouteJobCharge> entities)
        {
            Ids = new int[entities.Count];
            Names = new string[entities.Count];
            ExpectedQty = new string[entities.Count];
            Expected = new bool[entities.Count];
            for (int index = 0; index < entities.Count; index++)
            {
                Ids[index] = entities[index].ChargeId;
                Names[index] = entities[index].Name;
                // Stored as en-US text so the decimal fits a Bundle string array with a fixed
                // decimal point, e.g. 2.5 becomes "2.5" even where the device culture writes
                // "2,5".
                ExpectedQty[index] = entities[index].ExpectedQuantity.ToString(System.Globalization.CultureInfo.GetCultureInfo("en-US"));
                Expected[index] = entities[index].IsExpected;
                charges.Add(entities[index]);
            }
        }

        private IList<RouteJobCharge> GetData()
        {
            // A re-created instance starts with an empty list but restored arrays, so the list is
            // rebuilt from them once; on a fresh instance SetData has already filled it and the
            // arrays are not read.
            if (charges.Count == 0)
            {
                for (int index = 0; index < Ids.Length; index++)
                {
                    var item = new RouteJobCharge
                    {
                        ChargeId = Ids[index],
                        Name = Names[index],
                        ExpectedQuantity = ExpectedQty[index].ConvertToDecimal(),
                        IsExpected = Expected[index]
                    };
                    charges.Add(item);
                }
            }
            return charges;
        }
        public static AddRouteJobChargeDialog NewInstance(global::Android.App.Activity context, IList<RouteJobCharge> entities)
        {
            // Any host other than RouteJobInstallationView throws before the fragment is built.
            if (!(context is RouteJobInstallationView)) throw new ArgumentException("context must be RouteJobInstallationView");

            var frag = new AddRouteJobChargeDialog { Title = context.Resources.GetString(Resource.String.AddRouteJobChargeTitle) };
            frag.SetData(entities);
            return frag;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // OnCreate reads these same keys back when the fragment is re-created.
            outState.PutBundle(StateKey, state);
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
                // Replaces the empty field bundle with the saved one, which brings back
                // FilteredText.
                state = savedInstanceState.GetBundle(StateKey);
                Ids = savedInstanceState.GetIntArray("Ids");
                Names = savedInstanceState.GetStringArray("Names");
                ExpectedQty = savedInstanceState.GetStringArray("ExpectedQty");
                Expected = savedInstanceState.GetBooleanArray("Expected");
            }

            base.OnCreate(savedInstanceState);
        }

        public override void OnPause()
        {
            base.OnPause();
        }

        public override void OnResume()
        {
            base.OnResume();

            // Sizing needs both a window and display metrics; without either, the dialog keeps its
            // default size.
            if (Dialog.Window == null || Resources.DisplayMetrics == null)
                return;

            double height, width;

            // Example: a 1080×1920 portrait screen gives 972×1152 pixels, and a 1920×1080
            // landscape screen gives 1152×864; the casts below drop any fraction.
            if (Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Landscape)
            {
                height = Resources.DisplayMetrics.HeightPixels * 0.8;
                width = Resources.DisplayMetrics.WidthPixels * 0.6;
            }
            else
            {
                height = Resources.DisplayMetrics.HeightPixels * 0.6;
                width = Resources.DisplayMetrics.WidthPixels * 0.9;
            }

            Dialog.Window.SetLayout((int)width, (int)height);
        }

        public override global::Android.Views.View OnCreateContentView(global::Android.Views.LayoutInflater inflater, global::Android.Views.ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_dialog, null, false);

            if (view != null)
            {
                list = view.FindViewById<ListView>(Resource.Id.list);
                // The adapter gets its own name-sorted list, so checked positions refer to that
                // order, not to the order of charges.
                var adapter = new AddRouteJobChargeDialogAdapter(Activity, GetData().OrderBy(x => x.Name).ToList());
                list.Adapter = adapter;

                // True when saved search text exists. The first query-change event then reapplies
                // that text with SetQuery instead of filtering, and it clears the flag so that
                // later events filter normally.
                var isInitialTrigger = !string.IsNullOrEmpty(FilteredText);
                var searchView = view.FindViewById<global::Android.Widget.SearchView>(Resource.Id.charge_search);
                searchView.QueryTextChange += (s, e) =>
                {
                    if (!isInitialTrigger)
                    {
                        FilteredText = searchView.Query.ToLower();
                        // Case-insensitive substring match on Name, e.g. the query "Oil" matches
                        // "Motor oil"; the result is sorted by name like the initial list.
                        filteredCharges = charges.Where(n => n.Name.ToLower().Contains(FilteredText)).OrderBy(o => o.Name).ToList();
                        // Checked positions would point at different items once the adapter's list
                        // changes, so choices are cleared before the new items are set.
                        list.ClearChoices();
                        adapter.SetItems(filteredCharges.ToList());
                    }
                    else
                    {
                        isInitialTrigger = false;
                        searchView.SetQuery(FilteredText, true);
                    }
                };

                // The Close button is added only on first creation, not again after re-creation.
                if (savedInstanceState == null)
                {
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
                // Sparse map from adapter position to checked flag. Entries can be false after an
                // item is unchecked, so each value is tested, and the callback may receive an
                // empty list.
                var checkedStates = list.CheckedItemPositions;
                if (checkedStates.Size() > 0)
                {
                    var adapter = (AddRouteJobChargeDialogAdapter)list.Adapter;
                    var charges = new List<int>();
                    for (int i = 0; i < checkedStates.Size(); i++)
                    {
                        if (checkedStates.ValueAt(i))
                        {
                            int key = checkedStates.KeyAt(i);
                            // The key indexes the adapter's current, possibly filtered list, so
                            // the ID is read from the adapter rather than from charges.
                            charges.Add(adapter[key].ChargeId);
                        }
                    }
                    // Nothing is called if the host has no handler; the dialog is dismissed either
                    // way.
                    DataContext.AddRouteJobCharges?.Invoke(charges);
                }
                Dismiss();
            }
        }
    }
}
