/*
 * Runs the customer signature step of a collection job inside a view pager. It shows the stored
 * signature image or a placeholder, keeps a printed-name field in step with the job's
 * CustomerSignatureName, and offers a spinner of reasons for having no signature. OnCreateView
 * wires the controls once. Each OnResume calls Refresh, which redraws the image, the name and the
 * reasons, in that order, from the job held by DataContext. A chosen reason is passed back through
 * DataContext and turns the capture button on or off. Next moves the pager only when IsNextValid
 * accepts the job's signature state.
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

    public class CollectionJobCustomerSignaturePage : CollectionJobDetailsPage
    {
        #region Properties

        /// <summary>
        /// Backs the spinner and is indexed by spinner position in the ItemSelected handler. It is
        /// reloaded from DataContext on every RefreshNoSignatureReasons, so its order must match
        /// the items the adapter shows.
        /// </summary>
        protected List<ReasonEntity> NoSignatureReasons { get; set; }

        private Spinner NoSignatureReasonSpinner { get; set; }

        private Button captureButton { get; set; }
        private EditText printedName { get; set; }
        #endregion

        #region Constructors
        public CollectionJobCustomerSignaturePage()
        {
        }
        #endregion

        #region Events

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because a fragment returns its view and the framework adds it
            // to the container.
            var layout = inflater.Inflate(Resource.Layout.collection_job_customer_signature, container, false);
            if (layout != null)
            {
                this.NoSignatureReasonSpinner = layout.FindViewById<Spinner>(Resource.Id.NoSignatureReasonSpinner);
                this.captureButton = layout.FindViewById<Button>(Resource.Id.CaptureSignatureButton);
                this.printedName = layout.FindViewById<EditText>(Resource.Id.CustomerConfirmationName);
                // Only the spinner is used here without a null check, so the layout must contain
                // NoSignatureReasonSpinner.
                this.NoSignatureReasonSpinner.ItemSelected += (s, e) =>
                {
                    // The bounds check ignores positions that fall outside the current reasons
                    // list, including when the list is empty.
                    if (e.Position >= 0 && e.Position < this.NoSignatureReasons.Count)
                    {
                        ReasonEntity selectedReason = (this.NoSignatureReasons[e.Position]);
                        // A real reason (id above zero) disables signature capture; an entry with
                        // id zero or less enables it again. For example, selecting a reason with
                        // id 3 greys out the capture button.
                        if (selectedReason.GetId() > 0)
                        {
                            captureButton.Enabled = false;
                        }
                        else
                        {
                            captureButton.Enabled = true;
                        }
                        // Every in-range selection is forwarded, including the id-zero entry, so
                        // the context always sees the latest choice.
                        this.DataContext.CustomerNoSignatureReasonSelected?.Invoke(selectedReason);
                    }
                };
                if (this.captureButton != null)
                {
                    // Capturing is delegated to DataContext. The new image appears when Refresh
                    // runs again, for example on the next OnResume.
                    this.captureButton.Click += (s, _e) =>
                    {
                        this.DataContext.CaptureCustomerSignature?.Invoke();
                    };
                }
                if (this.printedName != null)
                {
                    this.printedName.Hint = this.Resources.GetString(Resource.String.customer_name_hint);
                }
                // The pager advances by one page only when IsNextValid passes. On failure
                // IsNextValid shows its own toast, so nothing more is done here.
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
            // Refreshing on every resume redraws the page from the job's current values each time
            // it comes back on screen.
            this.Refresh();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Order matters: RefreshNoSignatureReasons reads the job's signature bytes to decide
        /// whether the spinner stays editable.
        /// </summary>
        public override void Refresh()
        {
            this.RefreshSignature();
            this.RefreshSignatureName();
            this.RefreshNoSignatureReasons();
        }

        /// <summary>
        /// Shows the decoded signature when the job has non-empty signature bytes. Otherwise it
        /// hides the image and shows the placeholder text.
        /// </summary>
        private void RefreshSignature()
        {
            if (this.View != null)
            {
                if (this.DataContext.CollectionJob != null && this.DataContext.CollectionJob.CustomerSignature != null && this.DataContext.CollectionJob.CustomerSignature.Length > 0)
                {
                    // The whole byte array is decoded, from offset 0 for its full length.
                    Bitmap image = BitmapFactory.DecodeByteArray(this.DataContext.CollectionJob.CustomerSignature, 0, this.DataContext.CollectionJob.CustomerSignature.Length);
                    this.View.FindViewById<ImageView>(Resource.Id.CustomerSignatureImageView).SetImageBitmap(image);
                    this.View.FindViewById<ImageView>(Resource.Id.CustomerSignatureImageView).Visibility = ViewStates.Visible;
                    this.View.FindViewById<TextView>(Resource.Id.CustomerSignatureImageView_NoSignature).Visibility = ViewStates.Gone;
                }
                else
                {
                    // This branch covers a missing job, null bytes and a zero-length array alike.
                    this.View.FindViewById<ImageView>(Resource.Id.CustomerSignatureImageView).Visibility = ViewStates.Gone;
                    this.View.FindViewById<TextView>(Resource.Id.CustomerSignatureImageView_NoSignature).Visibility = ViewStates.Visible;
                }
            }
        }

        /// <summary>
        /// Fills the printed name with this precedence: the name already stored on the job, then
        /// the job's contact name, and otherwise leaves the field as it is.
        /// </summary>
        private void RefreshSignatureName()
        {
            if (this.View != null && this.DataContext.CollectionJob != null)
            {
                var contactName = this.DataContext.CollectionJob.ContactName;

                // Clearing and then requesting focus before SelectAll makes a tap select the whole
                // existing text, so typing replaces it.
                this.printedName.Click += (s, e) => {
                    this.printedName.ClearFocus();
                    this.printedName.RequestFocus();
                    this.printedName.SelectAll();
                };

                // Every edit is written straight into the job. This handler is attached before the
                // Text assignments below, so a prefilled contact name also fires it and is stored
                // as CustomerSignatureName.
                this.printedName.TextChanged += (s, e) =>
                {
                    this.DataContext.CollectionJob.CustomerSignatureName = e.Text.ToString();
                };
                // For example, with an empty stored name and ContactName "Site Manager", the field
                // shows "Site Manager" and the job then holds it.
                if (!string.IsNullOrWhiteSpace(this.DataContext.CollectionJob.CustomerSignatureName))
                {
                    printedName.Text = this.DataContext.CollectionJob.CustomerSignatureName;
                }
                else if (!string.IsNullOrWhiteSpace(contactName))
                {
                    printedName.Text = contactName;
                }
            }
        }

        /// <summary>
        /// Loads the reasons, binds them to the spinner, restores the saved choice and sets whether
        /// the spinner is editable. When no reasons exist it hides the section.
        /// </summary>
        private void RefreshNoSignatureReasons()
        {
            if (this.View != null)
            {
                LinearLayout noSignatureReasonsLayout = this.View.FindViewById<LinearLayout>(Resource.Id.NoSignatureReasonLayout);
                if (noSignatureReasonsLayout != null)
                {
                    // Fetched again on each refresh, replacing the list the ItemSelected handler
                    // indexes.
                    this.NoSignatureReasons = this.DataContext.GetNoSignatureReasons();
                    // A null list makes this comparison false, so null and empty lists both take
                    // the hide branch.
                    if (this.NoSignatureReasons?.Count > 0)
                    {
                        noSignatureReasonsLayout.Visibility = ViewStates.Visible;
                        // The adapter is built once. Later refreshes only notify it that its data
                        // changed.
                        if (this.NoSignatureReasonSpinner.Adapter == null)
                        {
                            // The adapter shows each reason by its Description, using the
                            // platform's standard spinner item layouts.
                            ObjectToStringArrayAdapter<ReasonEntity> adapter = new ObjectToStringArrayAdapter<ReasonEntity>(
                                this.Activity,
                                global::Android.Resource.Layout.SimpleSpinnerItem,
                                this.NoSignatureReasons,
                                x => x.Description);

                            adapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);
                            this.NoSignatureReasonSpinner.Adapter = adapter;
                        }
                        else
                        {
                            (this.NoSignatureReasonSpinner.Adapter as ObjectToStringArrayAdapter<ReasonEntity>).NotifyDataSetChanged();
                        }

                        // A saved reason id selects the matching entry by its id; with no saved id
                        // the first entry is selected.
                        int? selectedReasonId = this.DataContext.CollectionJob.CustomerSignatureNotCapturedReasonId;
                        if (selectedReasonId != null)
                        {
                            this.NoSignatureReasonSpinner.SetSelection(this.NoSignatureReasons.FindIndex(r => r.GetId() == (int)selectedReasonId));
                        }
                        else
                        {
                            this.NoSignatureReasonSpinner.SetSelection(0);
                        }
                        // With a single reason there is nothing to choose, so the spinner is
                        // locked.
                        if (this.NoSignatureReasons.Count == 1)
                        {
                            this.NoSignatureReasonSpinner.Enabled = false;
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
        /// Locks the spinner once the job holds non-empty signature bytes and unlocks it otherwise.
        /// A captured signature therefore fixes whatever reason is selected.
        /// </summary>
        private void SetNoSignatureReasonSpinnerState()
        {
            if (this.DataContext.CollectionJob?.CustomerSignature != null && this.DataContext.CollectionJob.CustomerSignature.Length > 0)
            {
                this.NoSignatureReasonSpinner.Enabled = false;
            }
            else 
            {
                this.NoSignatureReasonSpinner.Enabled = true;
            }
        }

        private void HideNoSignatureReasonsLayout()
        {
            if (this.View != null)
            {
                LinearLayout noSignatureReasonsLayout = this.View.FindViewById<LinearLayout>(Resource.Id.NoSignatureReasonLayout);
                if (noSignatureReasonsLayout != null)
                {
                    // Invisible rather than Gone, so the section keeps its space in the layout.
                    noSignatureReasonsLayout.Visibility = ViewStates.Invisible;
                }
            }
        }

        public override bool IsBackValid()
        {
            return true;
        }

        /// <summary>
        /// Allows leaving the page when the job needs no signature, has both a signature and a
        /// printed name, or has a no-signature reason. Otherwise it shows an error toast and
        /// returns false.
        /// </summary>
        public override bool IsNextValid()
        {
            bool result = false;
            // Without a job the result stays false and no toast is shown.
            CollectionJobEntity collectionJob = this.DataContext?.CollectionJob;
            if (collectionJob != null)
            {
                // Both the image and the printed name are needed for the signature to count as
                // captured. For example, an image with no name, on a job that requires a signature
                // and has no reason, fails.
                bool customerSignatureIsCaptured = collectionJob.IsCustomerSignatureCaptured && collectionJob.IsCustomerSignatureNameCaptured;
                if (collectionJob.IsCustomerSignatureRequired && !customerSignatureIsCaptured && !collectionJob.IsCustomerNoSignatureReasonCaptured)
                {
                    this.DataContext?.ShowToast(this.Resources.GetString(Resource.String.toast_customer_signature_missing), IToastDuration.SHORT, IToastType.ERROR);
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
