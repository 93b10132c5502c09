/*
 * Shows a non-cancelable About dialog listing the application name, application version, device
 * name and device GUID, each under a label. NewInstance copies an AboutInformation into four
 * string properties, which are stored in one Bundle rather than in separate fields.
 * OnSaveInstanceState writes that Bundle out and OnCreate reads it back, so the values survive the
 * fragment being recreated. OnCreateContentView then builds the rows from those properties. Every
 * button press reaches DialogButtonClicked through DialogEventListener and dismisses the dialog.
 */
using System.Text;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Android.Widgets;
using View = global::Android.Views.View;
public class AboutDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener {

    #region Constants

    /// <summary>
    /// Key under which the whole state Bundle is nested inside the saved-instance Bundle; OnCreate
    /// and OnSaveInstanceState must use the same key.
    /// </summary>
    private const string StateKey = "About_State";
    private const string CancelButtonTag = "BUTTON_CANCEL";
    #endregion

    #region Fields

    /// <summary>
    /// Backing store for all four text properties, so that saving this one Bundle preserves every
    /// displayed value.
    /// </summary>
    Bundle state = new Bundle();

    #endregion

    #region Constructor

    public AboutDialog() : base() { }

    #endregion

    #region Properties

    /// <summary>
    /// Each property reads and writes the state Bundle directly, so a value set before OnCreate is
    /// lost if OnCreate replaces the Bundle with a saved one.
    /// </summary>
    protected string ApplicationName {
        get { return state.GetString("ApplicationName"); }
        set { state.PutString("ApplicationName", value); }
    }

    protected string ApplicationVersion {
        get { return state.GetString("ApplicationVersion"); }
        set { state.PutString("ApplicationVersion", value); }
    }

    protected string DeviceName {
        get { return state.GetString("DeviceName"); }
        set { state.PutString("DeviceName", value); }
    }

    protected string DeviceGUID {
        get { return state.GetString("DeviceGUID"); }
        set { state.PutString("DeviceGUID", value); }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// The object initializer runs after the parameterless constructor, so these values land in the
    /// freshly created state Bundle.
    /// </summary>
    public static AboutDialog NewInstance(Activity context, AboutInformation aboutInfo) {
        return new AboutDialog {
            Title = context.Resources.GetString(Resource.String.AboutDialog_Title),
            ApplicationName = aboutInfo.ApplicationName,
            ApplicationVersion = aboutInfo.ApplicationVersion,
            DeviceName = aboutInfo.DeviceName,
            DeviceGUID = aboutInfo.DeviceGUID
        };
    }

    public override void OnCreate(Bundle savedInstanceState) {
        if (savedInstanceState != null) {
            // This happens before base.OnCreate so that the restored values are in place before
            // the base class continues.
            state = savedInstanceState.GetBundle(StateKey);
        }

        base.OnCreate(savedInstanceState);
    }

    public override View OnCreateContentView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
        View view = inflater.Inflate(Resource.Layout.Empty, null);
        ViewGroup layout = view.FindViewById<LinearLayout>(Resource.Id.Empty_Layout);

        //Setting the content view means it doesnt go back into the Parent View on orientation change - easier to just manually adjust
        layout.RemoveAllViews();
        // Thirteen single-text rows: a blank spacer, then for each item a label row, a value row
        // and another spacer.
        layout.AddView(GetRow(string.Empty));
        layout.AddView(GetRow(ParentContext.Resources.GetString(Resource.String.AboutDialog_AppName)));
        layout.AddView(GetRow(ApplicationName));
        layout.AddView(GetRow(string.Empty));
        layout.AddView(GetRow(ParentContext.Resources.GetString(Resource.String.AboutDialog_AppVersion)));
        layout.AddView(GetRow(ApplicationVersion));
        layout.AddView(GetRow(string.Empty));
        layout.AddView(GetRow(ParentContext.Resources.GetString(Resource.String.AboutDialog_DeviceName)));
        layout.AddView(GetRow(DeviceName));
        layout.AddView(GetRow(string.Empty));
        layout.AddView(GetRow(ParentContext.Resources.GetString(Resource.String.AboutDialog_DeviceGUID)));
        // Only the GUID row is selectable, which lets the user copy it.
        layout.AddView(GetRow(DeviceGUID, isSelectable: true));
        layout.AddView(GetRow(string.Empty));

        // The Cancel button is added only on first creation, not when the dialog is rebuilt from
        // saved state.
        if (savedInstanceState == null) {
            AddButton(ParentContext.Resources.GetString(Resource.String.Dialog_Cancel), CancelButtonTag, isCancel: true);
        }

        // With back and outside-touch cancellation off, the Cancel button is the only way to close
        // the dialog.
        Cancelable = false;

        return view;
    }

    public override void OnSaveInstanceState(Bundle outState) {
        outState.PutBundle(StateKey, state);
        base.OnSaveInstanceState(outState);
    }

    #endregion

    #region Protected Properties

    /// <summary>
    /// Returns this instance, so button clicks are routed to DialogButtonClicked below.
    /// </summary>
    protected override MobileDialogFragment.IMobileDialogEventListener DialogEventListener => this;

    #endregion

    #region MobileDialog.IOnDialogEventListener

    /// <summary>
    /// The tag is ignored, so any button dismisses the dialog.
    /// </summary>
    public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag) {
        //Any event just close the dialog when pressed.
        Dismiss();
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Wraps a single TextView in its own full-width horizontal row.
    /// </summary>
    private LinearLayout GetRow(string text, bool isSelectable = false) {
        LinearLayout rowLayout = GetRowLayout();
        rowLayout.AddView(GetTextView(text, isSelectable));
        return rowLayout;
    }

    private LinearLayout GetRowLayout() {
        return new LinearLayout(ParentContext) {
            LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent),
            Orientation = Orientation.Horizontal,
        };
    }

    private TextView GetTextView(string text, bool isSelectable = false) {

        // A width of 0 with weight 1 makes the text fill the row's full width.
        TextView textView = new TextView(ParentContext) {
            LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1)
        };

        textView.SetTextAppearance(ParentContext, Resource.Style.Elemos_Light_TextAppearance_Medium);
        textView.Gravity = GravityFlags.Left;
        textView.SetPadding(4, 0, 4, 0);
        textView.Text = text;

        if (isSelectable) {
            textView.SetTextIsSelectable(true);
        }

        return textView;
    }

    #endregion
}
