/*
 * Shows a per-job action menu and forwards each button press to the hosting activity through
 * IJobContextMenuDialogContext. NewInstance checks the activity, then copies the job's flags and
 * the global navigation setting into a Bundle-backed state. OnSaveInstanceState and OnCreate carry
 * that Bundle across recreation. OnCreateContentView reads the flags to show, hide or relabel
 * buttons and wires their click handlers. Each handler calls one context method and then dismisses
 * the dialog, so the activity acts on its own selected job rather than on the stored JobId.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android.Widgets;
using GarvoTra.Client;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Collection.Fragments
{
    using View = global::Android.Views.View;

    public class JobContextMenuDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
    {
        #region Interface

        /// <summary>
        /// Callbacks the host activity must provide; NewInstance refuses any activity that does not
        /// implement this interface, and every menu button ends in one of these calls.
        /// </summary>
        public interface IJobContextMenuDialogContext
        {
            void LaunchDisposalForSelectedJob();
            void PerformDoSelectedJob();
            void OpenSelectedJob();
            void OpenSelectedJobForImages();
            void CompleteSelectedJob();
            void RejectSelectedJob();
            void PrintPreviewSelectedJob();
            void EnterNavigationModeForSelectedJob();
            void EnterTurnByTurnNavigationModeForSelectedJob();
            void EnterDestinationTurnByTurnNavigationModeForSelectedJob();
            void EnterStreetViewForSelectedJob();
            void ZoomToSelectedJob(bool forceMapToDisplay = false);
        }

        #endregion

        #region Constants

        /// <summary>
        /// Tag for the footer button added in OnCreateContentView and matched in
        /// DialogButtonClicked.
        /// </summary>
        private const string CancelButtonTag = "BUTTON_CANCEL";
        /// <summary>
        /// Key under which the whole State bundle is nested inside the fragment's saved instance
        /// state.
        /// </summary>
        private const string StateKey = "JobContextMenu_State";

        #endregion

        /// <summary>
        /// Casts on every access, so it relies on ParentContext being the activity that passed the
        /// interface check in NewInstance.
        /// </summary>
        protected IJobContextMenuDialogContext JobContextMenuContext => (IJobContextMenuDialogContext)ParentContext;
        /// <summary>
        /// Each option below is a view over the State bundle rather than a field, so whatever
        /// NewInstance sets is written into the bundle that OnSaveInstanceState persists.
        /// </summary>
        protected int JobId
        {
            get { return State.GetInt("JobId"); }
            set { State.PutInt("JobId", value); }
        }
        protected bool IsDocketPrinted
        {
            get { return State.GetBoolean("IsDocketPrinted"); }
            set { State.PutBoolean("IsDocketPrinted", value); }
        }
        /// <summary>
        /// Only written for collection jobs; for any other job it stays unset, and
        /// Bundle.GetBoolean then returns false, which hides the print button.
        /// </summary>
        protected bool IsPrintingEnabled
        {
            get { return State.GetBoolean("IsPrintingEnabled"); }
            set { State.PutBoolean("IsPrintingEnabled", value); }
        }
        protected bool IsDisposalEnabled
        {
            get { return State.GetBoolean("IsDisposalEnabled"); }
            set { State.PutBoolean("IsDisposalEnabled", value); }
        }
        protected bool HideLabelButton
        {
            get { return State.GetBoolean("HideLabelButton"); }
            set { State.PutBoolean("HideLabelButton", value); }
        }
        protected bool HideCompleteButton
        {
            get { return State.GetBoolean("HideCompleteButton"); }
            set { State.PutBoolean("HideCompleteButton", value); }
        }
        protected bool HideStreetViewButton
        {
            get { return State.GetBoolean("HideStreetViewButton"); }
            set { State.PutBoolean("HideStreetViewButton", value); }
        }
        protected bool EnableNavigation
        {
            get { return State.GetBoolean("EnableNavigation"); }
            set { State.PutBoolean("EnableNavigation", value); }
        }
        
        protected bool IsTransfer
        {
            get { return State.GetBoolean("IsTransfer"); }
            set { State.PutBoolean("IsTransfer", value); }
        }

        /// <summary>
        /// Backing store for every property above; OnCreate replaces it with the saved copy when
        /// the fragment is recreated.
        /// </summary>
        private Bundle State = new Bundle();

        public JobContextMenuDialog() : base()
        {
        }

        /// <summary>
        /// Builds a configured dialog; it throws ArgumentException before doing anything else if
        /// the activity cannot receive the menu callbacks.
        /// </summary>
        public static JobContextMenuDialog NewInstance(Activity context, JobEntity jobEntity, bool hideCompleteButton, bool hideLabelButton, bool hideStreetViewButton, bool isPrintingEnabled)
        {
            if (!(context is IJobContextMenuDialogContext))
            {
                throw new ArgumentException("context must implement IJobContextMenuDialogContext");
            }

            var dialog = new JobContextMenuDialog();
            dialog.Title = context.Resources.GetString(Resource.String.ShowContextMenuTitle);
            dialog.JobId = jobEntity.JobId;
            dialog.HideLabelButton = hideLabelButton;
            dialog.HideCompleteButton = hideCompleteButton;
            dialog.HideStreetViewButton = hideStreetViewButton;
            dialog.IsDocketPrinted = jobEntity.IsDocketPrinted;
            // The global navigation setting is captured once here, so a later change to the
            // configuration does not affect an already created menu.
            dialog.EnableNavigation = GarvoTraConfigurationCollection.Instance.EnableNavigation;
            if (jobEntity is CollectionJobEntity)
            {
                dialog.IsPrintingEnabled = isPrintingEnabled;
                // Disposal is offered only for collection jobs that have disposal enabled and
                // whose requirement level is not Optional, e.g. enabled with level Optional gives
                // false.
                dialog.IsDisposalEnabled = (jobEntity.IsDisposalEnabled && jobEntity.DisposalRequirementLevel != SYNOLIO.Mobile.Entity.RequirementLevelEnum.Optional);
            }
            else
            {
                dialog.IsDisposalEnabled = false;
            }

            // Marks transfer jobs so the view can add the destination directions button.
            dialog.IsTransfer = jobEntity.ActionTypeEnum.Equals(ActionType.Transfer);

            return dialog;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // Nests the State bundle in outState so OnCreate can restore every option after
            // recreation.
            outState.PutBundle(StateKey, State);

            base.OnSaveInstanceState(outState);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            if (savedInstanceState != null)
            {
                // Restores the saved options before base.OnCreate runs and before the content view
                // reads them.
                State = savedInstanceState.GetBundle(StateKey);
            }

            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Inflates the menu layout and applies the stored options to each button; every visible,
        /// wired button calls its context method and then Dismiss.
        /// </summary>
        public override View OnCreateContentView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.editcontextmenulayout, null, false);
            var doButton = view.FindViewById<LinearLayout>(Resource.Id.ContextMenu_Button_Do);
            var completeButton = view.FindViewById<LinearLayout>(Resource.Id.ContextMenu_Button_Complete);
            var rejectButton = view.FindViewById<LinearLayout>(Resource.Id.ContextMenu_Button_Reject);
            var imageButton = view.FindViewById<LinearLayout>(Resource.Id.ContextMenu_Button_Images);
            var zoomToJobButton = view.FindViewById<LinearLayout>(Resource.Id.ContextMenu_Button_ZoomToJob);
            var optionalButton = view.FindViewById<LinearLayout>(Resource.Id.ContextMenu_Button_Optional);
            var navigationButton = view.FindViewById<LinearLayout>(Resource.Id.ContextMenu_Button_Navigation);
            var directionsButton = view.FindViewById<LinearLayout>(Resource.Id.ContextMenu_Button_Directions);
            var streetViewButton = view.FindViewById<LinearLayout>(Resource.Id.ContextMenu_Button_StreetView);
            var disposableButton = view.FindViewById<LinearLayout>(Resource.Id.ContextMenu_Button_Disposable);
            var printButton = view.FindViewById<LinearLayout>(Resource.Id.ContextMenu_Button_Print);
            var completeTextView = view.FindViewById<LinearLayout>(Resource.Id.ContextMenu_Button_Complete_ButtonView);

            // When printing is off, the print button is made Invisible rather than Gone, so it
            // still takes up its place in the layout.
            if (IsPrintingEnabled)
            {
                // An already printed docket relabels the button as reprint; the click still opens
                // the same print preview.
                if (IsDocketPrinted)
                {
                    var TextView = printButton.FindViewById<TextView>(Resource.Id.ContextMenu_Button_Print_Text);
                    TextView.Text = Resources.GetString(Resource.String.ShowContextMenuReprintText);
                }
                printButton.Visibility = ViewStates.Visible;
                printButton.Click += (s, e) =>
                {
                    JobContextMenuContext.PrintPreviewSelectedJob();
                    Dismiss();
                };
            }
            else
            {
                printButton.Visibility = ViewStates.Invisible;
            }
            // The complete button and its placeholder view swap visibility: hiding the button
            // shows the Invisible placeholder, and showing the button removes the placeholder with
            // Gone.
            if (HideCompleteButton)
            {
                completeButton.Visibility = ViewStates.Gone;
                completeTextView.Visibility = ViewStates.Invisible;
            }
            else
            {
                completeTextView.Visibility = ViewStates.Gone;
                completeButton.Click += (s, e) =>
                {
                    JobContextMenuContext.CompleteSelectedJob();
                    Dismiss();
                };
            }
            doButton.Click += (s, e) =>
            {
                JobContextMenuContext.PerformDoSelectedJob();
                Dismiss();
            };
            // The optional button runs the same do action as the do button.
            if (HideLabelButton)
            {
                optionalButton.Visibility = ViewStates.Invisible;
            }
            else
            {
                optionalButton.Click += (s, e) =>
                {
                    JobContextMenuContext.PerformDoSelectedJob();
                    Dismiss();
                };
            }
            // Disposal uses Gone, so when it is off the button leaves no gap.
            if (IsDisposalEnabled)
            {
                disposableButton.Visibility = ViewStates.Visible;
                disposableButton.Click += (s, e) =>
                {
                    JobContextMenuContext.LaunchDisposalForSelectedJob();
                    Dismiss();
                };
            }
            else
            {
                disposableButton.Visibility = ViewStates.Gone;
            }
            rejectButton.Click += (s, e) =>
            {
                JobContextMenuContext.RejectSelectedJob();
                Dismiss();
            };
            imageButton.Click += (s, e) =>
            {
                JobContextMenuContext.OpenSelectedJobForImages();
                Dismiss();
            };
            zoomToJobButton.Click += (s, e) =>
            {
                // Passes true to force the map to display while zooming to the job.
                JobContextMenuContext.ZoomToSelectedJob(true);
                Dismiss();
            };
            // With navigation off, both navigation buttons stay in the layout as Invisible and get
            // no click handler.
            if (EnableNavigation)
            {
                navigationButton.Click += (s, e) =>
                {
                    JobContextMenuContext.EnterNavigationModeForSelectedJob();
                    Dismiss();
                };
                directionsButton.Click += (s, e) =>
                {
                    JobContextMenuContext.EnterTurnByTurnNavigationModeForSelectedJob();
                    Dismiss();
                };
                // For transfers the directions button text is replaced with the destination
                // directions label, and a separate, normally hidden button is shown for
                // turn-by-turn navigation to the destination.
                if (IsTransfer)
                {
                    var directionsLinearLayout = view.FindViewById<LinearLayout>(Resource.Id.ContextMenu_Button_Directions);
                    var txtTransferWarehouse = directionsLinearLayout.FindViewById<TextView>(Resource.Id.LinearLayout_Button_TextView_TransferDestDirection);
                    txtTransferWarehouse.Text = Resources.GetString(Resource.String.ShowContextMenuDestDirections);
                    var directionsTransferWarehouseButton = view.FindViewById<LinearLayout>(Resource.Id.ContextMenu_Button_Directions_TransferWarehouse);

                    directionsTransferWarehouseButton.Visibility = ViewStates.Visible;
                    directionsTransferWarehouseButton.Click += (s, e) =>
                    {
                        JobContextMenuContext.EnterDestinationTurnByTurnNavigationModeForSelectedJob();
                        Dismiss();
                    };
                }
            }
            else
            {
                navigationButton.Visibility = ViewStates.Invisible;
                directionsButton.Visibility = ViewStates.Invisible;
            }
            if (HideStreetViewButton)
            {
                streetViewButton.Visibility = ViewStates.Invisible;
            }
            else
            {
                streetViewButton.Click += (s, e) =>
                {
                    JobContextMenuContext.EnterStreetViewForSelectedJob();
                    Dismiss();
                };
            }

            // The Cancel footer button is added only when the dialog is first created, not when it
            // is rebuilt from saved state.
            if (savedInstanceState == null)
            {
                AddButton(ParentContext.Resources.GetString(Resource.String.MobileDialogFragment_Button_Cancel), CancelButtonTag, true);
            }

            // Not cancelable, so back or an outside touch does not close it; the user must choose
            // an action or press Cancel.
            Cancelable = false;

            return view;
        }

        protected override MobileDialogFragment.IMobileDialogEventListener DialogEventListener => this;

        /// <summary>
        /// Only the Cancel tag is handled; any other tag leaves the dialog open.
        /// </summary>
        public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
        {
            if (buttonTag == CancelButtonTag)
            {
                Dismiss();
            }
        }

        private void OnDeleteClick(object sender, EventArgs e)
        {
        }
    }
}
