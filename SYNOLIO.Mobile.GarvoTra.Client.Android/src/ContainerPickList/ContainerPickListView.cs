/*
 * Activity screen that shows a container pick list in a grid, the summed quantity, and a
 * start-route button. Other code pushes data in through SetPickList and
 * SetStartRouteButtonVisible, which both run their work on the UI thread, so they may be called
 * from any thread. Pressing start route opens a confirmation dialog, and only its positive button
 * raises StartRouteConfirmed. OnCreateActivity looks up the views after the layout is set and
 * attaches the click handler, which OnDestroy removes again.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter;
using SYNOLIO.Mobile.GarvoTra.Client.ContainerPickList;
using SYNOLIO.Mobile.GarvoTra.Client.ContainerPickList.View;
using SYNOLIO.Mobile.Client.Android;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.ContainerPickList
{
    [Activity]
    public class ContainerPickListView : MobileActionBarActivity, IContainerPickListView
    {
        public Action StartRouteConfirmed
        {
            get;
            set;
        }

        private ContainerPickListAdapter adapter;
        private Button startRouteButton;
        private TextView totalQuantityView;

        public void SetPickList(IList<ContainerPickListItem> pickList)
        {
            RunOnUiThread(() =>
            {
                // A null pick list is treated as empty, giving an empty grid and a total of 0.
                IList<ContainerPickListItem> items = pickList ?? new List<ContainerPickListItem>();

                // The adapter is created once, on the first call, and bound to the grid; later
                // calls only swap its items and keep the grid's existing adapter.
                if (adapter == null)
                {
                    adapter = new ContainerPickListAdapter(this, items);
                    var listView = FindViewById<GridView>(Resource.Id.containerPickList_listView);
                    if (listView != null)
                    {
                        listView.Adapter = adapter;
                    }
                }
                else
                {
                    adapter.SetItems(items);
                }

                if (totalQuantityView != null)
                {
                    // Example: items with quantities 3, 5 and 2 show a total of 10.
                    totalQuantityView.Text = items.Sum(i => i.Quantity).ToString();
                }
            });
        }

        public void SetStartRouteButtonVisible(bool visible)
        {
            RunOnUiThread(() =>
            {
                if (startRouteButton != null)
                {
                    // Gone is used rather than Invisible, so the hidden button gives up its layout
                    // space.
                    startRouteButton.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
                }
            });
        }

        protected override void UpdateStatus(string message)
        {
            // Not used in this view
        }

        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);

            Title = Resources.GetString(Resource.String.container_pick_list);
            SetContentView(Resource.Layout.activity_container_pick_list);

            // Show back button in action bar
            SupportActionBar?.SetDisplayHomeAsUpEnabled(true);

            // Find and wire up the views
            totalQuantityView = FindViewById<TextView>(Resource.Id.containerPickList_totalQuantityTextView);
            startRouteButton = FindViewById<Button>(Resource.Id.containerPickList_startRouteButton);

            if (startRouteButton != null)
            {
                startRouteButton.Click += OnStartRouteClicked;
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Handle back button
            if (item.ItemId == global::Android.Resource.Id.Home)
            {
                // The action-bar Up arrow behaves like the system back button here.
                OnBackPressed();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        protected override void OnDestroy()
        {
            // Unwire event handlers
            if (startRouteButton != null)
            {
                // Detaching the handler drops the button's reference to this activity's method.
                startRouteButton.Click -= OnStartRouteClicked;
            }

            base.OnDestroy();
        }

        private void OnStartRouteClicked(object sender, EventArgs e)
        {
            // Show confirmation dialog
            var alertDialog = new AlertDialog.Builder(this)
                .SetTitle(Resource.String.start_route_confirmation_title)
                .SetMessage(Resource.String.start_route_confirmation_message)
                .SetNegativeButton(Resource.String.container_pick_list_cancel, (s, args) => { })
                .SetPositiveButton(Resource.String.start_route, (s, args) =>
                {
                    StartRouteConfirmed?.Invoke();
                })
                .Create();

            alertDialog.Show();
        }
    }
}
