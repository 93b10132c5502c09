/*
 * Collection step of the route job pages: it shows the job's expected scanned items that are
 * marked as added. Tapping an entry opens its scanned items, and the add button asks the context
 * for a new expected item. State comes from the parent fragment's activity, used as
 * IRouteJobScanContext. Unlike the charges page, it subscribes to no change event, so the list is
 * rebuilt only on resume or an explicit Refresh, and only once the view, activity and context all
 * exist.
 */
using System.Collections.Generic;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Adapter;
using System.Linq;
using SYNOLIO.Mobile.GarvoTra.Client;
namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments;
using View = global::Android.Views.View;
public class CollectionPage : RouteJobDetailsPage
{
    private ListView list 
    {   get; 
        set; 
    }

    private CollectedScannedItemAdapter adapter => list.Adapter as CollectedScannedItemAdapter;

    private Button addItem 
    {   get; set;
    }

    public IRouteJobScanContext DataContext
    {
        get
        {
            // Same direct cast as the charges page: a wrong activity type throws, while a null
            // activity gives null.
            return (IRouteJobScanContext)base.ParentFragment.Activity;
        }
    }

    public CollectionPage() 
    {   

    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        base.OnCreateView(inflater, container, savedInstanceState);

        View view = inflater.Inflate(Resource.Layout.uc_route_job_collection_list, container, false);
        if (view != null)
        {
            list = view.FindViewById<ListView>(Resource.Id.list);
            addItem = view.FindViewById<Button>(Resource.Id.addItem);
            list.Adapter = new CollectedScannedItemAdapter(base.ParentFragment.Activity);

            list.ItemClick += delegate(object s, AdapterView.ItemClickEventArgs e)
            {
                // The position indexes the adapter's own items, the filtered list from
                // RefreshList, and that item's GUID selects which scanned items to show.
                DataContext?.ShowScannedItems(adapter[e.Position].GUID);
            };

            addItem.Click += delegate
            {
                // The item is added through the context, and this list shows it only after a later
                // Refresh.
                DataContext?.AddExpectedItem();
            };

            view.FindViewById<Button>(Resource.Id.page_move_back_button).Click += delegate
            {
                if (IsBackValid()) { Back(); }
            };

            view.FindViewById<Button>(Resource.Id.page_move_next_button).Click += delegate
            {
                if (IsNextValid()) { Next(); }
            };
        }
        return view;
    }

    public override void OnResume()
    {
        base.OnResume();
        // Within this class, OnResume is the only caller of Refresh.
        Refresh();
    }

    public override void Refresh()
    {
        // When we move back on previous page of the wizard it can call Refresh before the page is freshly loaded.
        // The below check prevents calling Refresh in that case.
        if (this.View == null || Activity == null || DataContext == null)
        {
            return;
        }

        // The list is rebuilt first, then the controls' enabled state is applied.
        RefreshList();
        SetReadOnlyMode();
    }

    public override bool IsBackValid()
    {
        return true;
    }

    public override bool IsNextValid()
    {
        return true;
    }

    public override bool IsReadOnly()
    {
        return !DataContext.RouteJob.StartTime.HasValue   // route isn't started yet
            || !DataContext.RouteJob.IsActionable         // route is non-actionable
            || DataContext.RouteJob.IsCustomerSignatureValid  // customer's signature is already captured and validated
            || DataContext.RouteJob.IsRouteGroupReadonly;  // route group is readonly
    }

    public override void DoPageNextSpecificOperations()
    {
    }

    public override void DoPageBackSpecificOperations()
    {
    }

    protected override void SetReadOnlyMode()
    {
        bool isReadOnly = IsReadOnly();
        list.Enabled = !isReadOnly;
        // The list and the add button follow the same IsReadOnly result.
        addItem.Enabled = !isReadOnly;
    }

    private void RefreshList()
    {
        List<ExpectedScannedItem> scannedItems = DataContext.RouteJob.ExpectedScannedItems;
        // Only items with IsAdded set are shown. The filter builds a new list and leaves
        // ExpectedScannedItems unchanged.
        List<ExpectedScannedItem> itemsToDisplay = scannedItems.Where(x => x.IsAdded).ToList();
        adapter.IsReadOnly = IsReadOnly();
        adapter.SetItems(itemsToDisplay);
    }
}
