/*
 * Lets the user pick a job type to reclassify to, from a spinner whose first entry is a
 * placeholder. NewInstance stores two parallel arrays in a Bundle: JobTypes holds enum names and
 * JobDescriptions holds display text. The spinner shows the placeholder followed by the
 * descriptions, and a selection maps back by index into JobTypes. On OK, a selection that parses
 * as a JobType invokes the host activity's Reclassify callback; otherwise an error toast is shown.
 * The Bundle is saved under StateKey and restored in OnCreate.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android.Widgets;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Dialog;
using View = global::Android.Views.View;

public class RouteJobReclassifyDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
{
    protected IRouteJobContext DataContext => (IRouteJobContext)Activity;

    /// <summary>
    /// Null while the placeholder is selected.
    /// </summary>
    protected string SelectedJobType
    {
        get => State.GetString(nameof(SelectedJobType));
        set => State.PutString(nameof(SelectedJobType), value);
    }

    /// <summary>
    /// JobTypes[i] and JobDescriptions[i] describe the same type. The arrays must keep the same
    /// length, because spinner position p reads JobTypes[p - 1].
    /// </summary>
    protected string[] JobTypes
    {
        get => State.GetStringArray(nameof(JobTypes));
        set => State.PutStringArray(nameof(JobTypes), value);
    }

    protected string[] JobDescriptions
    {
        get => State.GetStringArray(nameof(JobDescriptions));
        set => State.PutStringArray(nameof(JobDescriptions), value);
    }

    private const string CancelButtonTag = "BUTTON_CANCEL";
    private const string OkButtonTag = "BUTTON_OK";
    private const string StateKey = "RouteJobReclassifyDialog_State";
    /// <summary>
    /// Delivery and Pickup get a localized description. Any other type is described by its name,
    /// so JobDescriptions is never null when OnCreateContentView concatenates it.
    /// </summary>
    public static RouteJobReclassifyDialog NewInstance(Activity context, JobType jobType)
    {
        if (context is not IRouteJobContext)
            throw new ArgumentException("context must implement IRouteJobContext");

        var dialog = new RouteJobReclassifyDialog();
        dialog.Title = context.Resources.GetString(Resource.String.reclassify_job_title);
        // Only the given job type is offered, as a single entry.
        dialog.JobTypes = new[] { jobType.ToString() };
        switch (jobType)
        {
            case JobType.Delivery:
                dialog.JobDescriptions = new[]
                {
                    context.Resources.GetString(Resource.String.Job_Type_Delivery)
                };
                break;

            case JobType.Pickup:
                dialog.JobDescriptions = new[]
                {
                    context.Resources.GetString(Resource.String.Job_Type_Pickup)
                };
                break;

            default:
                dialog.JobDescriptions = new[] { jobType.ToString() };
                break;
        }

        return dialog;
    }

    public override void OnSaveInstanceState(Bundle outState)
    {
        outState.PutBundle(StateKey, State);
        base.OnSaveInstanceState(outState);
    }

    public override void OnCreate(Bundle savedInstanceState)
    {
        if (savedInstanceState != null)
            State = savedInstanceState.GetBundle(StateKey);
        base.OnCreate(savedInstanceState);
    }

    public override View OnCreateContentView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        var view = inflater.Inflate(Resource.Layout.dialog_routejobreclassify, null, false);

        var jobTypeSpinner = view.FindViewById<Spinner>(Resource.Id.jobTypeSpinner);
        // For JobType.Delivery the items are the placeholder and then the localized Delivery text.
        // Position 1 therefore maps to JobTypes[0], which is "Delivery".
        var jobTypeSpinnerItems =
            new[]
                {
                    Dialog.Context.Resources.GetString(Resource.String.reclassify_job_placeholder)
                }
                .Concat(JobDescriptions)
                .ToArray();

        var jobTypeSpinnerAdapter = new ArrayAdapter<string>(Dialog.Context, global::Android.Resource.Layout.SimpleSpinnerDropDownItem, jobTypeSpinnerItems);

        jobTypeSpinner.Adapter = jobTypeSpinnerAdapter;
        jobTypeSpinner.ItemSelected += (s, e) =>
        {
            // Position 0 is the placeholder. Any later position is shifted down by one to skip it.
            SelectedJobType = e.Position > 0 ? JobTypes[e.Position - 1] : null;
        };

        if (savedInstanceState == null)
        {
            AddButton(ParentContext.Resources.GetString(Resource.String.cancel), CancelButtonTag, true);
            AddButton(ParentContext.Resources.GetString(Resource.String.ok), OkButtonTag, true);
        }
        Cancelable = true;
        return view;
    }

    protected override IMobileDialogEventListener DialogEventListener => this;

    /// <summary>
    /// Backing store for the three properties above. OnCreate replaces it with the saved copy on
    /// recreation.
    /// </summary>
    private Bundle State = new Bundle();

    public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
    {
        switch (buttonTag)
        {
            case OkButtonTag:
                {
                    JobType jobType;
                    // Enum.TryParse returns false for null, so with the placeholder selected the
                    // error toast is shown instead of the callback running.
                    if (Enum.TryParse<JobType>(SelectedJobType, out jobType))
                    {
                        DataContext.Reclassify?.Invoke();
                    }
                    else
                    {
                        ShowToast(Resources.GetString(Resource.String.reclassify_job_ensure_type), IToastDuration.Short, IToastType.Error);
                    }

                    break;
                }
            // Tags other than these two are ignored.
            case CancelButtonTag:
                {
                    Dismiss();
                    break;
                }
        }
    }
}
