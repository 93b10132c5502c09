/*
 * Shows a read-only legend of job statuses. One flag, set at creation, decides which parts of the
 * layout are revealed: full time tracking reveals the job-status title, header and legend
 * sections, and any other level reveals only the in-progress group. The flag lives in a Bundle
 * that is saved under StateKey and restored in OnCreate, so the same sections appear after
 * recreation. The dialog is not cancelable and has one button, whose click dismisses it.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android.Widgets;
using SYNOLIO.Mobile.Client.Android;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Dialog;
using View = global::Android.Views.View;

public class RouteJobStatusLegendDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
{
    protected IRouteJobView DataContext => (IRouteJobView)Activity;
    protected bool isFullTimeTrackinglevel
    {
        get => state.GetBoolean("isFullTimeTrackinglevel");
        set => state.PutBoolean("isFullTimeTrackinglevel", value);
    }
    private const string StateKey = "RouteJobStatusLegendDialog_State";

    public RouteJobStatusLegendDialog()
    {

    }

    public static RouteJobStatusLegendDialog NewInstance(Activity context, TimeTrackingLevel timeTrackingLevel)
    {
        if (context is not IRouteJobView)
            throw new ArgumentException("context must implement IRouteJobView");

        var dialog = new RouteJobStatusLegendDialog();
        // Any TimeTrackingLevel other than FullTimeTracking stores false.
        dialog.isFullTimeTrackinglevel = timeTrackingLevel.Equals(TimeTrackingLevel.FullTimeTracking);

        return dialog;
    }
    public override View OnCreateContentView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        var view = inflater.Inflate(Resource.Layout.dialog_routejobstatuslegend, null, false);
        // Visibility is only ever switched on here. Sections that are not set Visible keep
        // whatever visibility the layout gives them.
        if (isFullTimeTrackinglevel)
        {
            view.FindViewById<LinearLayout>(Resource.Id.title_job_status).Visibility = ViewStates.Visible; 
            view.FindViewById<LinearLayout>(Resource.Id.legend_job_header).Visibility  = ViewStates.Visible; 
            view.FindViewById<LinearLayout>(Resource.Id.legend_job).Visibility = ViewStates.Visible; 
        }
        else
        {
            view.FindViewById<LinearLayout>(Resource.Id.job_in_progress_group).Visibility = ViewStates.Visible;
        }

        if (savedInstanceState == null)
        {
            AddButton(ParentContext.Resources.GetString(Resource.String.cancel), "CANCEL", true);
        }
        // With Cancelable false, the button's dismissal in DialogButtonClicked is the way this
        // code offers to close the dialog.
        Cancelable = false;
        return view;
    }

    public override void OnSaveInstanceState(Bundle outState)
    {
        outState.PutBundle(StateKey, state);
        base.OnSaveInstanceState(outState);
    }

    public override void OnCreate(Bundle savedInstanceState)
    {
        if (savedInstanceState != null)
        {
            state = savedInstanceState.GetBundle(StateKey);
        }
        base.OnCreate(savedInstanceState);
    }

    protected override IMobileDialogEventListener DialogEventListener => this;

    private Bundle state = new Bundle();

    /// <summary>
    /// Every button tag dismisses the dialog, and only the one button is added.
    /// </summary>
    public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
    {
        Dismiss();
    }
}
