/*
 * Runs the driver signature step of a collection job inside a view pager. It shows the job's
 * driver signature image or a placeholder, binds a printed-name field to DriverSignatureName, and
 * lists reasons for having no signature. OnCreateView wires the controls once. OnResume calls
 * Refresh, which redraws the image, the name and the reasons, in that order, from DataContext's
 * job. A chosen reason goes back through DriverNoSignatureReasonSelected and toggles the capture
 * button. Next advances only when IsNextValid accepts the driver signature state.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Collection.Fragments
{
    using SYNOLIO.Mobile.Client;
    using SYNOLIO.Mobile.Client.Android.Adapter;
    using Entity;
    using global::Android.Graphics;
    using global::Android.OS;
    using global::Android.Text;
    using global::Android.Views;
    using global::Android.Widget;
    using System.Collections.Generic;
    using SYNOLIO.Mobile.GarvoTra.Client.Collection.View;

    public class CollectionJobDriverSignaturePage : CollectionJobDetailsPage
    {
        #region Properties

        /// <summary>
        /// Spinner data, reloaded on each refresh and indexed by spinner position when an item is
        /// selected, so its order must match the adapter's items.
        /// </summary>
        protected List<ReasonEntity> NoSignatureReasons { get; set; }

        private Spinner NoSignatureReasonSpinner { get; set; }
        private Button captureButton { get; set; }
        private EditText printedName { get; set; }

        #endregion

        #region Constructors

        public CollectionJobDriverSignaturePage()
        {
        }
        #endregion

        #region Events

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Returned unattached (attachToRoot false); the framework adds a fragment's view to
            // the container itself.
            var layout = inflater.Inflate(Resource.Layout.collection_job_driver_signature, container, false);
            if (layout != null)
            {
                this.NoSignatureReasonSpinner = layout.FindViewById<Spinner>(Resource.Id.NoSignatureReasonSpinner);
                this.captureButton = layout.FindViewById<Button>(Resource.Id.CaptureSignatureButton);
                this.printedName = layout.FindViewById<EditText>(Resource.Id.DriverConfirmationName);
                // The spinner is used without a null check, so the driver layout must contain
                // NoSignatureReasonSpinner.
                this.NoSignatureReasonSpinner.ItemSelected += (s, e) =>
                {
                    // Positions outside the current list are ignored, which also covers an empty
                    // list.
                    if (e.Position >= 0 && e.Position < this.NoSignatureReasons.Count)
                    {
                        ReasonEntity selectedReason = (this.NoSignatureReasons[e.Position]);
                        // A real reason (id above zero) disables capture; id zero or less enables
                        // it. For example, choosing reason id 5 greys out the capture button, and
                        // going back to the id-zero entry enables it.
                        if (selectedReason.GetId() > 0)
                        {
                            captureButton.Enabled = false;
                        }
                        else
                        {
                            captureButton.Enabled = true;
                        }
                        // Forwarded for every in-range selection so the context keeps the latest
                        // driver reason.
                        this.DataContext.DriverNoSignatureReasonSelected?.Invoke(selectedReason);
                    }
                };
                if (this.captureButton != null)
                {
                    this.captureButton.Click += (s, _e) =>
                    {
                        // Capture is left to DataContext; the image appears on the next Refresh.
                        this.DataContext.CaptureDriverSignature?.Invoke();
                    };
                }

                if (this.printedName != null)
                {
                    this.printedName.Hint = this.Resources.GetString(Resource.String.driver_name_hint);
                }

                // The pager advances only when IsNextValid passes; it shows the toast itself on
                // failure.
                layout.FindViewById<Button>(Resource.Id.ButtonNext).Click += (s, e) =>
                {
                    if (this.IsNextValid())
                    {
                        this.Next();
                    }
                };
                layout.FindViewById<Button>(Resource.Id.ButtonBack).Click += (s, e) =>
                {
                    if (this.IsBackValid())
                    {
                        this.Back();
                    }
                };
            }
            return layout;
        }
        public override void OnResume()
        {
            base.OnResume();
            // Redraws from the job's current values whenever the page comes back on screen.
            this.Refresh();
        }

        #endregion

        #region Methods

        public override void Refresh()
        {
            // RefreshNoSignatureReasons runs last and reads DriverSignature to decide whether the
            // spinner stays editable.
            this.RefreshSignature();
            this.RefreshSignatureName();
            this.RefreshNoSignatureReasons();
        }

        private void RefreshSignature()
        {
            if (this.View != null)
            {
                // A missing job, null bytes or an empty array all fall to the placeholder branch.
                if (this.DataContext.CollectionJob != null && this.DataContext.CollectionJob.DriverSignature != null && this.DataContext.CollectionJob.DriverSignature.Length > 0)
                {
                    // The driver signature is drawn into the same image and placeholder views, by
                    // id, that the customer page uses.
                    Bitmap image = BitmapFactory.DecodeByteArray(this.DataContext.CollectionJob.DriverSignature, 0, this.DataContext.CollectionJob.DriverSignature.Length);
                    this.View.FindViewById<ImageView>(Resource.Id.CustomerSignatureImageView).SetImageBitmap(image);
                    this.View.FindViewById<ImageView>(Resource.Id.CustomerSignatureImageView).Visibility = ViewStates.Visible;
                    this.View.FindViewById<TextView>(Resource.Id.CustomerSignatureImageView_NoSignature).Visibility = ViewStates.Gone;
                }
                else
                {
                    this.View.FindViewById<ImageView>(Resource.Id.CustomerSignatureImageView).Visibility = ViewStates.Gone;
                    this.View.FindViewById<TextView>(Resource.Id.CustomerSignatureImageView_NoSignature).Visibility = ViewStates.Visible;
                }
            }
        }

        /// <summary>
        /// Fills the printed name with this precedence: the stored DriverSignatureName, then the
        /// logged-in user's full name, and otherwise leaves the field unchanged.
        /// </summary>
        private void RefreshSignatureName()
        {
            if (this.View != null && this.DataContext.CollectionJob != null)
            {
                // Forename and surname are joined with a space. With both empty or null the result
                // is " ", which IsNullOrWhiteSpace rejects below, so the field is left alone.
                string loggedInUser = this.DataContext.GetLoggedInUser().Forename + " " + this.DataContext.GetLoggedInUser().Surname;

                // Clearing and re-requesting focus before SelectAll makes a tap select the whole
                // text so it can be typed over.
                this.printedName.Click += (s, e) => {
                    this.printedName.ClearFocus();
                    this.printedName.RequestFocus();
                    this.printedName.SelectAll(); };

                // Attached before the Text assignments below, so a prefilled user name also fires
                // this and is written to DriverSignatureName. For example, a user "Ann" "Lee"
                // stores "Ann Lee".
                this.printedName.TextChanged += (s, e) =>
                {
                    this.DataContext.CollectionJob.DriverSignatureName = e.Text.ToString();
                };
                if (!string.IsNullOrWhiteSpace(this.DataContext.CollectionJob.DriverSignatureName))
                {
                    printedName.Text = this.DataContext.CollectionJob.DriverSignatureName;
                }
                else if (!string.IsNullOrWhiteSpace(loggedInUser))
                {
                    printedName.Text = loggedInUser;
                }
            }
        }

        /// <summary>
        /// Loads the reasons, binds the spinner, restores the saved driver reason and sets whether
        /// the spinner is editable. With no reasons it hides the section.
        /// </summary>
        private void RefreshNoSignatureReasons()
        {
            if (this.View != null)
            {
                LinearLayout noSignatureReasonsLayout = this.View.FindViewById<LinearLayout>(Resource.Id.NoSignatureReasonLayout);
                if (noSignatureReasonsLayout != null)
                {
                    NoSignatureReasons = this.DataContext.GetNoSignatureReasons();
                    // A null list makes this comparison false, so null and empty lists both go to
                    // the hide branch.
                    if (NoSignatureReasons?.Count > 0)
                    {
                        noSignatureReasonsLayout.Visibility = ViewStates.Visible;
                        // The adapter is built once, showing each reason's Description; later
                        // refreshes only notify it that the data changed.
                        if (NoSignatureReasonSpinner.Adapter == null)
                        {
                            ObjectToStringArrayAdapter<ReasonEntity> adapter = new ObjectToStringArrayAdapter<ReasonEntity>(
                                this.Activity,
                                global::Android.Resource.Layout.SimpleSpinnerItem,
                                NoSignatureReasons,
                                x => x.Description);

                            adapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);
                            NoSignatureReasonSpinner.Adapter = adapter;
                        }
                        else
                        {
                            (NoSignatureReasonSpinner.Adapter as ObjectToStringArrayAdapter<ReasonEntity>).NotifyDataSetChanged();
                        }
                        // The saved selection comes from the driver's reason id.
                        int? selectedReasonId = this.DataContext.CollectionJob.DriverSignatureNotCapturedReasonId;
                        if (selectedReasonId != null)
                        {
                            // The entry is matched by reason id; with no saved id, position 0 is
                            // selected.
                            NoSignatureReasonSpinner.SetSelection(NoSignatureReasons.FindIndex(r => r.GetId() == (int)selectedReasonId));
                        }
                        else
                        {
                            NoSignatureReasonSpinner.SetSelection(0);
                        }
                        // A single reason leaves nothing to choose, so the spinner is locked;
                        // otherwise editability depends on the signature.
                        if (NoSignatureReasons.Count == 1)
                        {
                            NoSignatureReasonSpinner.Enabled = false;
                        }
                        else
                        {
                            SetNoSignatureReasonSpinnerState();
                        }
                    }
                    else
                    {
                        this.HideNoSignatureReasonsLayout();
                    }
                }
            }
        }
        /// <summary>
        /// Locks the spinner once DriverSignature has bytes, so a captured signature fixes the
        /// selected reason, and unlocks it otherwise.
        /// </summary>
        private void SetNoSignatureReasonSpinnerState()
        {
            if (this.DataContext.CollectionJob?.DriverSignature != null && this.DataContext.CollectionJob.DriverSignature.Length > 0)
            {
                NoSignatureReasonSpinner.Enabled = false;
            }
            else
            {
                NoSignatureReasonSpinner.Enabled = true;
            }
        }
        private void HideNoSignatureReasonsLayout()
        {
            if (this.View != null)
            {
                LinearLayout noSignatureReasonsLayout = this.View.FindViewById<LinearLayout>(Resource.Id.NoSignatureReasonLayout);
                if (noSignatureReasonsLayout != null)
                {
                    // Invisible keeps the section's space in the layout, unlike Gone.
                    noSignatureReasonsLayout.Visibility = ViewStates.Invisible;
                }
            }
        }

        public override bool IsBackValid()
        {
            return true;
        }

        /// <summary>
        /// Allows moving on when no driver signature is required, when both the image and the
        /// printed name are captured, or when a no-signature reason is captured. Otherwise it
        /// toasts an error and returns false.
        /// </summary>
        public override bool IsNextValid()
        {
            bool result = false;
            // Without a job the result stays false and no toast is shown.
            CollectionJobEntity collectionJob = this.DataContext?.CollectionJob;
            if (collectionJob != null) 
            {
                // An image with no printed name does not count as captured.
                bool driverSignatureIsCaptured = collectionJob.IsDriverSignatureCaptured && collectionJob.IsDriverSignatureNameCaptured;
                if (collectionJob.IsDriverSignatureRequired && !driverSignatureIsCaptured && !collectionJob.IsDriverNoSignatureReasonCaptured)
                {
                    this.DataContext?.ShowToast(this.Resources.GetString(Resource.String.toast_driver_signature_missing), IToastDuration.SHORT, IToastType.ERROR);
                }
                else
                {
                    result = true;
                }
            }
            return result;
        }

        #endregion
    }
}
