namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using global::Android.App;
    using global::Android.OS;
    using global::Android.Views;
    using global::Android.Widget;
    using SYNOLIO.Mobile.GarvoTra.Client.View;
    using SYNOLIO.Mobile.GarvoTra.Entity;
    using SYNOLIO.Mobile.Client;
    using SYNOLIO.Mobile.Client.Android;
    using SYNOLIO.Mobile.Client.IO;

    /// <summary>
    /// A view of the bulk reject screen.
    /// </summary>
    [Activity(ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait, Label = "RouteItemsRejectView", Theme = "@style/MobileActionBarTheme", ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.KeyboardHidden | global::Android.Content.PM.ConfigChanges.ScreenSize)]
    public class RouteItemsRejectView : MobileActionBarActivity, IRouteItemsRejectView
    {
        /// <summary>
        /// Gets or Sets the Action to Perform on Cancel.
        /// </summary>
        public Action Cancel { get; set; }

        /// <summary>
        /// Gets or sets the sort by column
        /// </summary>
        /// <value>The sortby action.</value>
        public Action<string, bool> SortBy { get; set; }

        /// <summary>
        /// Gets or sets a Street Name Filter Parameter
        /// </summary>
        public Action<string> FilterByStreet { get; set; }

        /// <summary>
        /// Gets or sets a House Number Filter Parameter
        /// </summary>
        public Action<HouseNumberEnum> FilterByHouseNumber { get; set; }

        /// <summary>Gets or Sets the Action to Perform when a Reason is Selected.</summary>
        public Action<int> ReasonSelected { get; set; }

        /// <summary>Gets or Sets the Action to Perform when a Reject is Requested.</summary>
        public Action<List<IRouteItemEntity>> RejectItems { get; set; }

        /// <summary>Handles an action bar item being selected.</summary>
        /// <param name="item">The selected item.</param>
        /// <returns>True if the event was handled.</returns>
        public override bool OnOptionsItemSelected(global::Android.Views.IMenuItem item)
        {
            var itemId = item.ItemId;
            if (itemId == global::Android.Resource.Id.Home)
            {
                if (this.Cancel != null)
                {
                    this.Cancel();
                }

                return true;
            }
            else
            {
                return base.OnOptionsItemSelected(item);
            }
        }

        /// <summary>
        /// Display a list of working streets, including the current selected street if one is set
        /// </summary>
        /// <param name="StreetNames">The list of Streets</param>
        /// <param name="SelectedStreet">The currently selected Street</param>
        public void SetStreets(List<string> StreetNames, string SelectedStreet)
        {
            this.RunOnUiThread(() =>
            {
                var availableStreets = this.FindViewById<Spinner>(Resource.Id.RouteItemsRejectView_StreetName_Spinner);

                if (availableStreets != null && (StreetNames != null))
                {
                    // This inserts into the caller's list. Each call adds another "all streets"
                    // entry to the same list object.
                    StreetNames.Insert(0, Resources.GetString(Resource.String.RouteItemsRejectView_AllStreets));
                    var adapter = new ArrayAdapter(this, global::Android.Resource.Layout.SimpleSpinnerItem,                        StreetNames);
                    adapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);
                    availableStreets.Adapter = adapter;
                    // If no street name matches, the spinner keeps its default selection.
                    if (!string.IsNullOrWhiteSpace(SelectedStreet))
                    {
                        // Find the Street to be selected by default.
                        for (var i = 0; i < availableStreets.Count; i++)
                        {
                            if (availableStreets.Adapter.GetItem(i).ToString() == SelectedStreet)
                            {
                                availableStreets.SetSelection(i);
                                break;
                            }
                        }
                    }
                    else
                    {
                        availableStreets.SetSelection(0);
                    }
                }
            });
        }
      
        /// <summary>The set items event handler.</summary>
        /// <param name="items">The items to display</param>
        public void SetItems(IList<IRouteItemEntity> items)
        {
            this.RunOnUiThread(() =>
            {
                if (items != null)
                {
                    // The count of items to reject
                    var itemCnt = this.FindViewById<TextView>(Resource.Id.RouteItemsRejectView_itemCount);
                    // The count shown is the size of the whole list, not the number of checked
                    // rows.
                    itemCnt.Text = string.Format(this.Resources.GetString(Resource.String.RouteItemsRejectView_ItemCount), items.Count.ToString());
                   
                    // The Actual list of Resources
                    var resourceListView = this.FindViewById<ListView>(Resource.Id.RouteItemsRejectView_resourceList);
                    // The cast fails if the list view holds an adapter of another type.
                    var adapter = (RouteItemsRejectListAdapter)resourceListView.Adapter;
                    if (adapter == null)
                    {
                        adapter = new RouteItemsRejectListAdapter(this, items);
                    }
                    else
                    {
                        adapter.SetItems(items);
                    }

                    // Reassigning the adapter to the list view is harmless when it is already set,
                    // and it covers the first call.
                    resourceListView.Adapter = adapter;
                    adapter.NotifyDataSetChanged();
                }
            });
        }

        /// <summary>
        /// Sets a list of reasons that the RouteWorkItems can be rejected with
        /// </summary>
        /// <param name="RejectionReasons">RejectionReasons.</param>
        public void SetReasons(List<ReasonEntity> RejectionReasons)
        {
            this.RunOnUiThread(() =>
            {
                var reasonList = this.FindViewById<Spinner>(Resource.Id.RouteItemsRejectView_RejectReason_Spinner);
                if (reasonList != null)
                {
                    // If there is no list of reasons we should hide the spinner
                    if ((RejectionReasons != null) && (RejectionReasons.Count > 0))
                    {
                        // Create a list of the Reason Descriptions from the collection of Reason Entities
                        var descList = RejectionReasons.Select(r => r.Description).ToList();
                        // add it to the Spinner
                        var adapter = new ArrayAdapter(this, global::Android.Resource.Layout.SimpleSpinnerItem, descList);
                        adapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);
                        reasonList.Adapter = adapter;
                        reasonList.Visibility = ViewStates.Visible;
                        // Only make it enabled for navigation if there are multiple entries
                        reasonList.Enabled = !RejectionReasons.Count.Equals(1);
                    }
                    else
                    {
                        reasonList.Visibility = ViewStates.Gone;
                    }
                }
            });
        }

        /// <summary>
        /// Sets the title.
        /// </summary>
        /// <param name="IsCalloutRejection">If set to <c>true</c> then the title is in the context of a callout.</param>
        public void SetTitle(bool IsCalloutRejection)
        {
            Title = IsCalloutRejection ? Resources.GetString(Resource.String.RouteItemsRejectView_CalloutTitle) : Resources.GetString(Resource.String.RouteItemsRejectView_RejectTitle);
        }

        /// <summary>Raises the create activity event.</summary>
        /// <param name="bundle">The bundle.</param>
        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);

            this.SetContentView(Resource.Layout.RouteItemsRejectView);
            this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
           
            this.FindViewById<Button>(Resource.Id.RouteItemsRejectView_rejectButton).Click += (s, e) =>
            {
                //  Which Entities have been selected to Reject 
                var results = this.FindViewById<ListView>(Resource.Id.RouteItemsRejectView_resourceList);
                // The checked positions can include false entries for rows that were unchecked, so
                // each value is tested below.
                var selectedRowMap = results.CheckedItemPositions;
                if (selectedRowMap.Size() > 0)
                {
                    var itemList = new List<IRouteItemEntity>();
                    var adapter = (RouteItemsRejectListAdapter)results.Adapter;
                    for (var i = 0; i < selectedRowMap.Size(); i++)
                    {
                        if (selectedRowMap.ValueAt(i))
                        {
                            var QualifiedKey = selectedRowMap.KeyAt(i);
                            // The key is the row position in the adapter, which is used to look up
                            // the entity.
                            itemList.Add(adapter[QualifiedKey]);
                        }
                    }

                    if (itemList.Count > 0)
                    {
                        if (this.RejectItems != null)
                        {
                            this.RejectItems(itemList);
                        }
                    }
                    else
                    {
                        // This path covers rows that were once checked and are now all unchecked.
                        ShowToast(this.Resources.GetString(Resource.String.General_NoItemSelected), IToastDuration.Short, IToastType.Error);
                    }
                }
                else
                {
                    ShowToast(this.Resources.GetString(Resource.String.General_NoItemSelected), IToastDuration.Short, IToastType.Error);
                }
            };

            this.FindViewById<Spinner>(Resource.Id.RouteItemsRejectView_RejectReason_Spinner).ItemSelected += (s, e) =>
            {
                // When an item is selected, send the index of the selected reason.
                if (this.ReasonSelected != null)
                {
                    this.ReasonSelected(e.Position);
                }
            };

            this.FindViewById<Spinner>(Resource.Id.RouteItemsRejectView_StreetName_Spinner).ItemSelected += (s, e) =>
            {
                // When an item is selected, send the item in the list
                var availableStreets = (Spinner)s;
                if (availableStreets.SelectedItem != null && this.FilterByStreet != null)
                {
                    // Position 0 is the All filter - which is actually empty
                    if (e.Position == 0)
                    {
                        this.FilterByStreet(string.Empty);
                    }
                    else
                    {
                        this.FilterByStreet(availableStreets.SelectedItem.ToString());
                    }
                }
            };

            // The order of this list must match the cases below: 1 is odd and 2 is even.
            var houseFilter = new List<string>() { "All", "Odd", "Even" };
            var adapter = new ArrayAdapter<string>(this, global::Android.Resource.Layout.SimpleSpinnerItem, houseFilter);
            adapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);
            var houseNumberedStreets = this.FindViewById<Spinner>(Resource.Id.RouteItemsRejectView_HouseNumberFilter_Spinner);
            houseNumberedStreets.Adapter = adapter;
            houseNumberedStreets.ItemSelected += (s, e) =>
            {
                // When an item is selected, send the house number filter
                switch (e.Id)
                {
                    case 1: this.SetHouseNumberFilter(HouseNumberEnum.Odd); break;
                    case 2: this.SetHouseNumberFilter(HouseNumberEnum.Even); break;
                    default: this.SetHouseNumberFilter(HouseNumberEnum.All); break;
                }
            };

            this.FindViewById<RadioGroup>(Resource.Id.RouteItemsRejectView_sortByRadioButton).CheckedChange += (s, e) =>
            {
                string selectedItem = string.Empty;
                var descending = false;
                switch (e.CheckedId)
                {
                    case Resource.Id.RouteItemsRejectView_SortByHouseNumber:
                        selectedItem = "HouseNumber";
                        break;
                    case Resource.Id.RouteItemsRejectView_SortByStreet:
                        selectedItem = "StreetName";
                        break;
                    case Resource.Id.RouteItemsRejectView_SortByPosition:
                        selectedItem = "Proximity";
                        break;
                    // The reverse-proximity option sorts by "Proximity" with descending set to
                    // true.
                    case Resource.Id.RouteItemsRejectView_SortByResession:
                        selectedItem = "Proximity";
                        descending = true;
                        break;
                    default:
                        // The "Position" key is used only when no known button is checked, for
                        // example when the check is cleared and the id is -1.
                        selectedItem = "Position";
                        break;
                }

                if (this.SortBy != null)
                {
                    this.SortBy(selectedItem, descending);
                }
            };            
        }

        /// <summary>Indicates the an update status event has occurred.</summary>
        /// <param name="message">The message to set.</param>
        protected override void UpdateStatus(string message)
        {
            // This looks up a status view with an id from another screen and does not check it for
            // null.
            this.FindViewById<TextView>(Resource.Id.mobileScanResourceView_TextView_Status).Text = message;
        }

        /// <summary>
        /// Sets the house number filter.
        /// </summary>
        /// <param name="selectedFilter">The filter to set.</param>
        private void SetHouseNumberFilter(HouseNumberEnum selectedFilter)
        {
            if (this.FilterByHouseNumber != null)
            {
                this.FilterByHouseNumber(selectedFilter);
            }
        }
    }
}
