/*
 * Android activity that shows one customer site's details, its existing site order items and its
 * previous job history, and turns the user's choices into callbacks. A caller assigns the Action
 * properties and pushes data in through SetSiteDetail, SetSiteOrderItems, SetAdhocJobHistory and
 * SetSelectedSiteOrderItem, each of which does its view work inside RunOnUiThread. The chosen item
 * is held in selectedSiteOrderItem. It is set by list clicks, by SetSelectedSiteOrderItem or by a
 * notification click, and OnMenuItemClick hands it to one of four callbacks and then clears it.
 * InitiateSearchingUI and CompleteSearchingUI show and dismiss a progress dialog that cannot be
 * cancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Views;
using SYNOLIO.Mobile.GarvoTra.Client.Controller.AdhocAudit;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity.Adhoc;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.Client.Android;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.AdhocAudit
{
    using View = global::Android.Views.View;

    /// <summary>
    /// The AdapterView.IOnItemSelectedListener methods have empty bodies, so only OnClick and
    /// OnMenuItemClick react to input here.
    /// </summary>
    public class CustomerSiteAuditDetailView :  MobileActionBarActivity, ICustomerSiteAuditDetailView, AdapterView.IOnItemSelectedListener, PopupMenu.IOnMenuItemClickListener, View.IOnClickListener
    {
        /// <summary>
        /// CreateNewBin and Cancel are null-checked before they are invoked, so they may be left
        /// unset.
        /// </summary>
        public Action CreateNewBin { get; set; }
        /// <summary>
        /// The deliver, repair, exchange and remove callbacks are invoked in OnMenuItemClick with
        /// no null check, so they must be assigned before the action popup can be used.
        /// </summary>
        public Action<SiteOrderItemAuditEntity> DeliverToExisting { get; set; }
        public Action<SiteOrderItemAuditEntity> RepairExisting { get; set; }
        public Action<SiteOrderItemAuditEntity> ExchangeExisting { get; set; }
        public Action<SiteOrderItemAuditEntity> RemoveExisting { get; set; }
        public Action<SiteOrderItemAuditEntity> MoveLocation { get; set; }
        public Action Cancel { get; set; }
        
        private CustomerSiteAuditEntity customerSite;
        /// <summary>
        /// Starts empty so GetSelectedSiteOrderItem and OnClick have a list before any data
        /// arrives. SetSiteOrderItems later replaces it with the caller's list reference.
        /// </summary>
        private IList<SiteOrderItemAuditEntity> siteOrderItems = new List<SiteOrderItemAuditEntity>();
        private IList<AdhocJobHistoryEntity> adhocHistoryResults = new List<AdhocJobHistoryEntity>();
        /// <summary>
        /// Shared selection, written by list clicks, SetSelectedSiteOrderItem and OnClick, and read
        /// and cleared by OnMenuItemClick.
        /// </summary>
        private SiteOrderItemAuditEntity selectedSiteOrderItem;
        private ProgressDialog searchProgress;
        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);
            // The layout must be set before FindViewById can find NewBinButton or any of the list
            // and text views used later.
            SetContentView(Resource.Layout.AdhocSiteAuditDetailList);
            Title = Resources.GetString(Resource.String.customer_site_audit_menu);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            
            var newBinButton = FindViewById<Button>(Resource.Id.NewBinButton);
            
            newBinButton.Click += delegate
            {
                if (CreateNewBin != null)
                {
                    CreateNewBin();
                }
            };
        }

        /// <summary>
        /// Reads the list's checked position rather than the selectedSiteOrderItem field. Example:
        /// with one header and position 3 checked, dataIndex is 2 and siteOrderItems[2] is
        /// returned. Checking the header row gives -1, which returns null.
        /// </summary>
        public SiteOrderItemAuditEntity GetSelectedSiteOrderItem()
        {
            var list = FindViewById<ListView>(Resource.Id.lstVwExistingItem);
            if (list == null || list.Adapter == null)
            {
                return null;
            }
            
            // CheckedItemPosition is an adapter position that counts the header view, so the
            // header count is subtracted to get an index into siteOrderItems.
            var dataIndex = list.CheckedItemPosition - list.HeaderViewsCount;
            if (list.CheckedItemCount > 0 && dataIndex >= 0 && dataIndex < siteOrderItems.Count)
            {
                return siteOrderItems[dataIndex];
            }
            
            return null;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var groupId = item.GroupId;
            
            // Only group 0 items are handled here. Home calls Cancel and still returns true when
            // Cancel is unset; every other item falls through to the base class.
            switch (groupId)
            {
                case 0:
                    var id = item.ItemId;
                    
                    if (id == global::Android.Resource.Id.Home)
                    {
                        if (Cancel != null)
                        {
                            Cancel();
                        }
                        return true;
                    }
                    return base.OnOptionsItemSelected(item);
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        public void SetAdhocJobHistory(IList<AdhocJobHistoryEntity> adhocHistoryResults)
        {
            // The field is stored before the UI-thread work. A null or empty list returns early,
            // leaving the list view as it was.
            this.adhocHistoryResults = adhocHistoryResults;

            RunOnUiThread(() =>
            {
                if (this.adhocHistoryResults == null || this.adhocHistoryResults.Count == 0)
                {
                   return;
                }
                
                var listAdhocHistoryResults = FindViewById<ListView>(Resource.Id.lstSitePreviousJobHistory);
                listAdhocHistoryResults.SetScrollContainer(false);
                
                var adapter = listAdhocHistoryResults.Adapter as AdhocJobHistoryAdapter;

                // On the first call the adapter is created, choice is turned off and the header is
                // added. The HeaderViewsCount check keeps a second header from being added.
                if (adapter == null)
                {
                    adapter = new AdhocJobHistoryAdapter(this, this.adhocHistoryResults);
                    listAdhocHistoryResults.Adapter = adapter;
                    
                    listAdhocHistoryResults.ChoiceMode = ChoiceMode.None;

                    if (listAdhocHistoryResults.HeaderViewsCount <= 0)
                        {
                            // Inflate the header view
                            var header = LayoutInflater.Inflate(Resource.Layout.AdhocJobHistoryHeader, null);
                            listAdhocHistoryResults.AddHeaderView(header);
                        }
                }

                else
                {
                    (listAdhocHistoryResults.Adapter as AdhocJobHistoryAdapter).SetItems(this.adhocHistoryResults);
                }
                
                adapter.NotifyDataSetChanged();

                // Checking and then unchecking position 0 leaves the header row unchecked after
                // the refresh.
                listAdhocHistoryResults.SetItemChecked(0, true);
                listAdhocHistoryResults.SetItemChecked(0, false);

                ListViewHelper.SetListViewHeightBasedOnChildren(listAdhocHistoryResults);
            });
        }

        public void SetSiteOrderItems(IList<SiteOrderItemAuditEntity> listSiteOrderItems)
        {
            // The field is assigned outside the lambda, but the early return tests the parameter.
            // Either way, a null or empty list leaves the view unchanged.
            siteOrderItems = listSiteOrderItems;
            RunOnUiThread(() =>
            {
                if (listSiteOrderItems == null || listSiteOrderItems.Count == 0)
                {
                    return;
                }

                var list = FindViewById<ListView>(Resource.Id.lstVwExistingItem);

                var adapter = list.Adapter as CustomerSiteAuditSiteOrderItemsSearchResultListAdapter;
                if (adapter == null)
                {
                    adapter = new CustomerSiteAuditSiteOrderItemsSearchResultListAdapter(this, siteOrderItems);
                    list.Adapter = adapter;

                    list.ChoiceMode = ChoiceMode.Single;

                    var selectedPosition = -1;
                    // Attached only when the adapter is first created, so each click raises a
                    // single handler. The handler reads the siteOrderItems field at click time, so
                    // it sees lists set later.
                    list.ItemClick += (s, e) =>
                    {
                        // Subtracting 1 assumes one header row. Example: clicking position 1
                        // selects siteOrderItems[0], while clicking the header (position 0) gives
                        // -1 and clears the selection.
                        selectedPosition = e.Position - 1;
                        list.SetItemChecked(e.Position, true);

                        if (selectedPosition < 0)
                            selectedSiteOrderItem = null;
                        else
                            selectedSiteOrderItem = siteOrderItems[selectedPosition];

                        // Rebuilds the options menu so it reflects the new selection.
                        InvalidateOptionsMenu();
                    };

                    if (list.HeaderViewsCount <= 0)
                    {
                        // Inflate the header view
                        var header = LayoutInflater.Inflate(Resource.Layout.AdhocSiteExistingItemListHeader, null);
                        list.AddHeaderView(header);
                    }
                }

                else
                {
                    (list.Adapter as CustomerSiteAuditSiteOrderItemsSearchResultListAdapter).SetItems(siteOrderItems);
                }
                
                adapter.NotifyDataSetChanged();

                list.SetItemChecked(0, true);
                list.SetItemChecked(0, false);

                // Restores the previous selection against the refreshed rows. Example: an item at
                // data index 2 with one header is checked at position 3.
                if (selectedSiteOrderItem != null)
                {
                    // IndexOf is a data index with no header offset, and gives -1 when the
                    // selected item is not in the new list; then nothing is checked.
                    var selectedIndex = siteOrderItems.IndexOf(selectedSiteOrderItem);
                    if (selectedIndex >= 0)
                        list.SetItemChecked(selectedIndex + list.HeaderViewsCount, true);
                }

                InvalidateOptionsMenu();

                ListViewHelper.SetListViewHeightBasedOnChildren(list);
            });
        }

        public void SetSelectedSiteOrderItem(SiteOrderItemAuditEntity selectedSiteOrderItem)
        {
            // Does nothing for a null item or when no items are loaded yet. If the item is not
            // found in the list, the field is still set but nothing is checked.
            if (selectedSiteOrderItem != null && siteOrderItems !=null && siteOrderItems.Count > 0)
            {
                RunOnUiThread(() =>
                {
                    this.selectedSiteOrderItem = selectedSiteOrderItem;
                    var list = FindViewById<ListView>(Resource.Id.lstVwExistingItem);
                    // The position here is a data index into siteOrderItems, offset below for the
                    // header view added to the list.
                    var position = siteOrderItems.IndexOf(selectedSiteOrderItem);
                    if (position >= 0)
                    {
                        list.SetItemChecked(position + list.HeaderViewsCount, true);
                        list.SmoothScrollToPosition(position + list.HeaderViewsCount);
                    }
                });
           }
        }

        public void SetSiteDetail(CustomerSiteAuditEntity siteDetails)
        {
            customerSite = siteDetails;
            RunOnUiThread(() =>
            {
                // The title becomes the audit menu string followed by " - " and the customer name.
                Title = Resources.GetString(Resource.String.customer_site_audit_menu) + " - " + siteDetails.CustomerName;
                FindViewById<TextView>(Resource.Id.txtVwCustomerNameReadonly).Text = siteDetails.CustomerName;
                FindViewById<TextView>(Resource.Id.txtVwSiteNameReadonly).Text = siteDetails.SiteName;
                FindViewById<TextView>(Resource.Id.txtVwAddressReadonly).Text = siteDetails.AddressLine;
                FindViewById<TextView>(Resource.Id.txtVwTelNoReadonly).Text = siteDetails.TelNo;
                FindViewById<TextView>(Resource.Id.txtVwContactReadonly).Text = siteDetails.ContactName;
                FindViewById<TextView>(Resource.Id.txtVwContactPhoneNoReadonly).Text = siteDetails.ContactPhone;
                FindViewById<TextView>(Resource.Id.txtVwContactOtherPhoneNoReadonly).Text = siteDetails.ContactOtherPhone;
            });
        }

        private void OnSearchResultSelected(object sender, AdapterView.ItemClickEventArgs e)
        {
        }

        public void OnClick(View v)
        {
            // Only clicks on notification_layout are handled. Any other view id is ignored.
            if (v.Id == Resource.Id.notification_layout)
            {
                // The tag under notification_tag must be a boxed int holding a SiteOrderItemId; any
                // other type makes this unboxing throw.
                var relatedsiteOrderId = (int)v.GetTag(Resource.Id.notification_tag);

                // Matches by SiteOrderItemId and takes the first match. With no match, no
                // selection is made and no popup is shown.
                var selectedJob =
                    siteOrderItems.FirstOrDefault(
                        x => x.SiteOrderItemId == relatedsiteOrderId);
                
                if (selectedJob != null)
                {
                    selectedSiteOrderItem = selectedJob;
                    var moreActionPopup = new PopupMenu(this, v);
                    moreActionPopup.MenuInflater.Inflate(Resource.Menu.AdhocSiteOrderItemAuditAction, moreActionPopup.Menu);
                    // The popup reports back to OnMenuItemClick, which acts on the
                    // selectedSiteOrderItem set just above.
                    moreActionPopup.SetOnMenuItemClickListener(this);
                    moreActionPopup.Show();
                }
            }
        }

        public bool OnMenuItemClick(IMenuItem item)
        {
            // With nothing selected the click is left unhandled.
            if (selectedSiteOrderItem == null)
                return false;

            switch (item.ItemId)
            {
                // The newBin menu item maps to DeliverToExisting. Each handled case clears the
                // selection after its callback, so the next popup action needs a fresh selection.
                case Resource.Id.newBin:
                    DeliverToExisting(selectedSiteOrderItem);
                    selectedSiteOrderItem = null;
                    return true;
                case Resource.Id.repairAsset:
                    RepairExisting(selectedSiteOrderItem);
                    selectedSiteOrderItem = null;
                    return true;
                case Resource.Id.exchangeAsset:
                    ExchangeExisting(selectedSiteOrderItem);
                    selectedSiteOrderItem = null;
                    return true;
                case Resource.Id.removeAsset:
                    RemoveExisting(selectedSiteOrderItem);
                    selectedSiteOrderItem = null;
                    return true;
                default:
                    return false;
            }
        }

        public void OnItemSelected(AdapterView parent, View view, int position, long id)
        {
        }

        public void OnNothingSelected(AdapterView parent)
        {
        }

        public void InitiateSearchingUI()
        {
            RunOnUiThread(() =>
            {
                // Any earlier dialog is hidden before its reference is replaced, so repeated calls
                // do not leave several dialogs visible.
                if (searchProgress != null)
                {
                    searchProgress.Hide();
                }
                searchProgress = new ProgressDialog(this, Resource.Style.LoadingDialog);
                searchProgress.SetTitle(string.Empty);
                searchProgress.SetMessage(Resources.GetString(Resource.String.saving_search));
                searchProgress.SetCancelable(false); // Disable the back button.
                searchProgress.Show();
            });
        }

        public void CompleteSearchingUI()
        {
            RunOnUiThread(() =>
            {
                //Hide Loading Symbol
                if (searchProgress != null)
                {
                    // The dialog is dismissed but its reference is kept; a later
                    // InitiateSearchingUI then hides it again before creating a new one.
                    searchProgress.Dismiss();
                }
            });
        }

        /// <summary>
        /// Overridden with an empty body, so status messages sent to this activity are ignored.
        /// </summary>
        protected override void UpdateStatus(string message) {}
    }
}
