/*
 * Lists points of interest in a two-column grid, filtered by the type chosen in a spinner and by a
 * case-insensitive search on the description. Tapping an item opens
 * POINavigationJumpListActionDialog for it. The host activity supplies the points through
 * IPOINavigationJumpListDialogContext, which NewInstance checks. The points are fetched once and
 * cached in pointsOfInterest, and every spinner or search change reruns SetPOIs against that
 * cache. Picking a navigation option in the action dialog calls NavigateToPointOfInterest and
 * closes this dialog, and the overridden Dismiss tells the host through ClosePOIJumpListUI on
 * every close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Collection.Adapter;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android.Widgets;
using SYNOLIO.Mobile.Entity.Mapping;
using AndroidX.RecyclerView.Widget;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Collection.Fragments
{
    using View = global::Android.Views.View;

    public class POINavigationJumpListDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
    {
        /// <summary>
        /// The context requirements for this dialog.
        /// </summary>
        public interface IPOINavigationJumpListDialogContext
        {
            void NavigateToPointOfInterest(int poiId, bool openOnDefault);
            void ClosePOIJumpListUI();
            List<PointOfInterestEntity> GetPointsOfInterest();
            GPSCoordinate GetTruckPosition();
        }

        protected IPOINavigationJumpListDialogContext POINavigationJumpListDialogContext => (IPOINavigationJumpListDialogContext)ParentContext;

        private const string CancelButtonTag = "BUTTON_CANCEL";
        private const string StateKey = "NavigationJumpListState";
        private Bundle State = new Bundle();

        private EditText search;
        private TextView clear;

        private List<PointOfInterestEntity> pointsOfInterest;
        private PointOfInterestAdapter adapter;
        private RecyclerView recyclerView;

        public static POINavigationJumpListDialog NewInstance(Activity context)
        {
            // Throws ArgumentException unless the activity implements the context interface.
            if (!(context is IPOINavigationJumpListDialogContext))
                throw new ArgumentException("Android.App.Activity.Context must implement IPOINavigationJumpListDialogContext");

            var instance = new POINavigationJumpListDialog()
            {
                Title = context.Resources.GetString(Resource.String.settings_history),
            };
            return instance;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutBundle(StateKey, State);
            base.OnSaveInstanceState(outState);
        }

        public override void OnCreate(Bundle? savedInstanceState)
        {
            if (savedInstanceState != null)
            {
                State = savedInstanceState.GetBundle(StateKey);
            }
            base.OnCreate(savedInstanceState);
        }

        public override View? OnCreateContentView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
        {
            var dialogView = inflater.Inflate(Resource.Layout.poi_navigation_jump_list_dialog, null, false);

            var filterSpinnerView = dialogView.FindViewById<Spinner>(Resource.Id.poiTypeSpinner);
            recyclerView = dialogView.FindViewById<RecyclerView>(Resource.Id.poiList);
            // Lays the points out two per row.
            recyclerView.SetLayoutManager(new GridLayoutManager(Activity, 2));
            adapter = new PointOfInterestAdapter();
            // Row taps report the point's id to OnItemClick.
            adapter.ItemClick += OnItemClick;
            recyclerView.SetAdapter(adapter);
            search = dialogView.FindViewById<EditText>(Resource.Id.searchBox);

            var poiTypes = new List<string>();
            // Adds one spinner entry per PointOfInterestType value, using its display string,
            // which is also what SetPOIs compares against.
            foreach (PointOfInterestType poiType in Enum.GetValues(typeof(PointOfInterestType)))
            {
                poiTypes.Add(poiType.ToDisplayString());
            }

            // Remove "My Location" and add to the end of the list
            poiTypes.Remove(PointOfInterestType.CurrentPosition.ToDisplayString()); // My Location
            // Sorts the remaining entries alphabetically, then appends the current position entry
            // so it always comes last.
            poiTypes.Sort();
            poiTypes.Add(PointOfInterestType.CurrentPosition.ToDisplayString());

            if (filterSpinnerView.Adapter == null)
            {
                // This local adapter belongs to the spinner and is separate from the field that
                // feeds the RecyclerView.
                var adapter = new ArrayAdapter<string>(Context, global::Android.Resource.Layout.SimpleSpinnerItem, poiTypes);
                adapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);
                filterSpinnerView.Adapter = adapter;
            }
            else
            {
                (filterSpinnerView.Adapter as ArrayAdapter)?.NotifyDataSetChanged();
            }

            // Handlers are attached each time the view is created, and each refilters with the
            // current spinner selection and search text.
            filterSpinnerView.ItemSelected += (s, e) =>
            {
                SetPOIs(dialogView, inflater, filterSpinnerView.SelectedItem.ToString(), search.Text.ToString());
            };

            // Fills the grid right away with the spinner's current selection and search text,
            // before any event fires.
            SetPOIs(dialogView, inflater, filterSpinnerView.SelectedItem.ToString(), search.Text.ToString());

            if (savedInstanceState == null)
            {
                AddButton(ParentContext.Resources.GetString(Resource.String.cancel), CancelButtonTag, true);
            }

            Cancelable = false;

            search.TextChanged += (s, e) =>
            {
                // Uses the new text from the event arguments rather than reading the box.
                SetPOIs(dialogView, inflater, filterSpinnerView.SelectedItem.ToString(), e.Text.ToString());
            };

            clear = dialogView.FindViewById<TextView>(Resource.Id.clearSearchTv);

            clear.Click += (s, e) =>
            {
                ClearSearchText();
            };

            return dialogView;
        }

        private void OnItemClick(object? sender, int pointOfInterestId)
        {
            // The callback runs only after the user picks an option in the action dialog; it
            // navigates with that choice and then closes this dialog as well.
            POINavigationJumpListActionDialog.NewInstance(Activity, (openOnDefault) =>
            {
                POINavigationJumpListDialogContext.NavigateToPointOfInterest(pointOfInterestId, openOnDefault);
                Dismiss();
            }).Show(Activity.SupportFragmentManager, "NAVIGATION_JUMP_ACTIONS");
        }

        public void ClearSearchText()
        {
            // Clearing the text raises TextChanged, which reruns SetPOIs with an empty search and
            // so shows every point of the selected type.
            Activity.RunOnUiThread(() => {
                search.Text = string.Empty;
            });
        }

        public void SetPOIs(View dialogView, LayoutInflater inflater, string filteredType, string? searchText = null)
        {
            // Fetched once per dialog instance; later calls filter the cached list.
            if (pointsOfInterest == null)
            {
                pointsOfInterest = POINavigationJumpListDialogContext.GetPointsOfInterest();
            }

            // Keeps only points whose type display string equals the spinner text.
            var filteredPOIs = pointsOfInterest?.Where(p => p.Type.ToDisplayString() == filteredType).ToList();

            // Null or empty search text skips the description filter. Otherwise the match is a
            // lowercase substring test, so "DEP" matches "Main depot".
            if (!string.IsNullOrEmpty(searchText))
            {
                filteredPOIs = filteredPOIs.Where(p => p.Description.ToLower().Contains(searchText.ToLower())).ToList();
            }

            // Replaces the grid's contents with the filtered list.
            adapter.SetData(filteredPOIs);
        }

        protected override MobileDialogFragment.IMobileDialogEventListener DialogEventListener => this;

        public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
        {

            // Only the Cancel tag closes the dialog, and the overridden Dismiss also notifies the
            // host.
            if (buttonTag == CancelButtonTag)
            {
                Dismiss();
            }
        }

        private void OnDeleteClick(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Runs the host's ClosePOIJumpListUI before the base dismissal, both for Cancel and for
        /// closes that follow navigation.
        /// </summary>
        public override void Dismiss()
        {
            POINavigationJumpListDialogContext.ClosePOIJumpListUI();
            base.Dismiss();
        }        
    }
}
