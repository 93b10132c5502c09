/*
 * Charges step of the route job pages: it lists the job's charges, opens an edit dialog for a
 * tapped charge and an add dialog for extra charges. Data and dialogs come from the parent
 * fragment's activity, used as IRouteJobChargeContext. While the page is resumed it listens to the
 * context's ChargesChanged event and rebuilds the list and read-only state on each notification.
 * The next-page hook triggers the context's cost calculation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Adapter;
using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Dialog;
using SYNOLIO.Mobile.GarvoTra.Entity;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments;
using View = global::Android.Views.View;
public class ChargesPage : RouteJobDetailsPage
{
    public IRouteJobChargeContext DataContext
    {
        get
        {
            // The cast is direct, so an activity that does not implement IRouteJobChargeContext
            // throws InvalidCastException, while a null activity yields null, which the ?. checks
            // then skip.
            return (IRouteJobChargeContext)base.ParentFragment.Activity;
        }
    }

    private ListView list
    {
        get;
        set;
    }

    private RouteJobChargeAdapter adapter => list.Adapter as RouteJobChargeAdapter;

    private Button addButton
    {
        get;
        set;
    }

    /// <summary>
    /// Passed to the adapter in RefreshList, so a click position indexes straight into this list.
    /// </summary>
    private List<RouteJobCharge> routeJobCharges = [];

    /// <summary>
    /// Charges that can still be added; the Add button is visible only while this list is
    /// non-empty.
    /// </summary>
    private List<RouteJobCharge> extraCharges = [];

    public ChargesPage()
    {
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        View view = inflater.Inflate(Resource.Layout.uc_route_job_charge_list, container, false);
        if (view != null)
        {
            list = view.FindViewById<ListView>(Resource.Id.list);
            addButton = view.FindViewById<Button>(Resource.Id.charges_add_button);
            list.Adapter = new RouteJobChargeAdapter(base.ParentFragment.Activity);
            list.ItemClick += delegate(object s, AdapterView.ItemClickEventArgs e)
            {
                DataContext?.ShowEditChargeDialog(routeJobCharges[e.Position]);
            };
            addButton.Click += delegate
            {
                ShowAddChargeDialog();
            };
            view.FindViewById<Button>(Resource.Id.page_move_next_button).Click += delegate
            {
                if (IsNextValid())
                {
                    Next();
                }
            };
            view.FindViewById<Button>(Resource.Id.page_move_back_button).Click += delegate
            {
                if (IsBackValid())
                {
                    Back();
                }
            };
        }

        return view;
    }

    public override void OnResume()
    {
        base.OnResume();
        if (DataContext != null)
        {
            // The handler is added in OnResume and removed in OnPause, so repeated resumes attach
            // at most one handler and a paused page receives no refreshes.
            DataContext!.ChargesChanged += OnChargesChanged;
        }
        Refresh();
    }

    public override void OnPause()
    {
        if (DataContext != null)
        {
            DataContext!.ChargesChanged -= OnChargesChanged;
        }
        base.OnPause();
    }

    public override void Refresh()
    {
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
        // The page is read-only if the job has no start time, is not actionable, has a valid
        // customer signature or belongs to a read-only route group; any one of these is enough.
        return !DataContext.RouteJob.StartTime.HasValue || !DataContext.RouteJob.IsActionable || DataContext.RouteJob.IsCustomerSignatureValid || DataContext.RouteJob.IsRouteGroupReadonly;
    }

    public override void DoPageNextSpecificOperations()
    {
        // Runs when moving forward; if CalculateCosts is unset, nothing happens.
        DataContext?.CalculateCosts?.Invoke();
    }

    public override void DoPageBackSpecificOperations()
    {
    }

    protected override void SetReadOnlyMode()
    {
        bool isReadOnly = IsReadOnly();
        list.Enabled = !isReadOnly;
        addButton.Enabled = !isReadOnly;
    }

    private void ShowAddChargeDialog()
    {
        var dialog = AddRouteJobChargeDialog.NewInstance(base.ParentFragment.Activity, extraCharges);
        // The dialog is shown through the activity's fragment manager under the tag "AddCharge"
        // and receives the current extraCharges.
        dialog.Show(base.ParentFragment.Activity.SupportFragmentManager, "AddCharge");
    }

    private void OnChargesChanged()
    {
        Refresh();
    }

    private void RefreshList()
    {
        routeJobCharges.Clear();
        // Both lists are cleared and refilled on every refresh so they reflect the context's
        // current data.
        routeJobCharges.AddRange(DataContext?.GetRouteJobCharges());

        extraCharges.Clear();
        extraCharges.AddRange(DataContext?.GetExtraCharges());

        if (extraCharges.Any())
        {
            addButton.Visibility = ViewStates.Visible;
        }
        else
        {
            // Invisible rather than Gone, so the button keeps its place in the layout.
            addButton.Visibility = ViewStates.Invisible;
        }

        // The adapter's read-only flag is recomputed on every refresh, alongside the enabled state
        // set in SetReadOnlyMode.
        adapter.IsReadOnly = IsReadOnly();
        adapter.SetItems(routeJobCharges);
    }
}
