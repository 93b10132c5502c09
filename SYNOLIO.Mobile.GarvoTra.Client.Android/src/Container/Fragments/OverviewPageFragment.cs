/*
 * Shows one container job's overview page and keeps its controls in step with the shared
 * DataContext. The page holds job details, spinners for container type, repair reason, action and
 * material, a notes field and a payment summary. OnCreateView inflates the layout and wires
 * spinner selections that write choices into DataContext. OnResume reloads the lookup lists from
 * DataContext, fills the text fields, builds each spinner adapter once, selects the job's current
 * values and subscribes to DataContext events, and OnPause removes those subscriptions. Container
 * type picks reach DataContext only between OnEntered and OnExited, while the OnSelected…Changed
 * handlers move spinners to match values set elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android.Adapter;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Fragments
{
    using View = global::Android.Views.View;
	public class OverviewPageFragment : ContainerJobDetailsPageFragment
	{
		/// <summary>
		/// Root view from OnCreateView; every spinner property below looks its view up through it,
		/// so they all return null before OnCreateView runs.
		/// </summary>
		private View OverviewContent;

		/// <summary>
		/// Set by OnEntered and cleared by OnExited; OnSelectedContainerTypeChanged reads it to
		/// decide whether to reattach the container type selection handler.
		/// </summary>
		private bool IsPageEntered;

        /// <summary>
        /// Each access runs FindViewById again rather than caching; the matching adapter property
        /// is null until OnResume assigns an adapter.
        /// </summary>
        private Spinner ContainerTypeSpinner => OverviewContent?.FindViewById<Spinner>(Resource.Id.ContainerTypeSpinner);

        private ObjectToStringArrayAdapter<ContainerTypeEntity> ContainerTypeSpinnerAdapter => ContainerTypeSpinner?.Adapter as ObjectToStringArrayAdapter<ContainerTypeEntity>;

        private Spinner ActionSpinner => OverviewContent?.FindViewById<Spinner>(Resource.Id.action_spinner);

        private ObjectToStringArrayAdapter<ActionEntity> ActionSpinnerAdapter => ActionSpinner?.Adapter as ObjectToStringArrayAdapter<ActionEntity>;

        private Spinner MaterialSpinner => OverviewContent?.FindViewById<Spinner>(Resource.Id.material_spinner);

        private ObjectToStringArrayAdapter<MaterialEntity> MaterialSpinnerAdapter => MaterialSpinner?.Adapter as ObjectToStringArrayAdapter<MaterialEntity>;


        /// <summary>
        /// Created once in the constructor and afterwards only cleared and refilled in place; the
        /// adapters are built with these same list objects and are told to refresh with
        /// NotifyDataSetChanged.
        /// </summary>
        protected List<ContainerTypeEntity> ContainerTypes { get; private set; }

        protected List<ActionEntity> Actions { get; private set; }

        protected List<ReasonEntity> RepairReasons { get; private set; }

        protected List<MaterialEntity> Materials { get; private set; }

        private Spinner RepairReasonSpinner => OverviewContent?.FindViewById<Spinner>(Resource.Id.repair_reason_spinner);

        private ObjectToStringArrayAdapter<ReasonEntity> RepairReasonSpinnerAdapter => RepairReasonSpinner?.Adapter as ObjectToStringArrayAdapter<ReasonEntity>;

        /// <summary>
        /// Starting with empty lists lets OnResume call Clear without null checks, and makes the
        /// first OnCreateView see no repair reasons.
        /// </summary>
        public OverviewPageFragment()
        {
            ContainerTypes = new List<ContainerTypeEntity>();
            RepairReasons = new List<ReasonEntity>();
            Actions = new List<ActionEntity>();
            Materials = new List<MaterialEntity>();
            PaymentTypes = new List<PaymentTypeEntity>();
        }

        /// <summary>
        /// Gives the fragment an empty Bundle as Arguments before NewInstance runs; the as-cast
        /// yields null if NewInstance returns some other type.
        /// </summary>
        public static OverviewPageFragment NewOverviewPageInstance(string title)
        {
            var fragment = new OverviewPageFragment
            {
                Arguments = new Bundle()
            };

            return NewInstance(fragment, title) as OverviewPageFragment;
        }

        /// <summary>
        /// Overload for callers that supply their own instance, such as a subclass; unlike the
        /// public factory it does not create an Arguments bundle.
        /// </summary>
        protected static OverviewPageFragment NewOverviewPageInstance(OverviewPageFragment fragment, string title)
        {
            fragment = NewInstance(fragment, title) as OverviewPageFragment;

            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the framework attaches the returned view to the
            // container itself.
            OverviewContent = inflater.Inflate(Resource.Layout.Container_Overview, container, false);

            var nextButton = OverviewContent.FindViewById<Button>(Resource.Id.container_overview_next_button);
            nextButton.Click += (s, e) => OnNext();

            // The selected reason is found by matching its description text, not its position, so
            // duplicate descriptions resolve to the first match, and First throws when none
            // matches; a negative position clears the selection.
            RepairReasonSpinner.ItemSelected += (s, e) => {
	            if (e.Position >= 0)
	            {
		            string selectedDescription = RepairReasonSpinner.SelectedItem.ToString();
					ReasonEntity selectedRepairReason = RepairReasons.First(r => r.Description == selectedDescription);
		            DataContext.SetSelectedRepairReason(selectedRepairReason);
	            }
	            else
	            {
		            DataContext.SetSelectedRepairReason(null);
	            }
            };

            // On a first creation RepairReasons is still empty, so the layout is hidden; a spinner
            // with exactly one reason is disabled (Count 1 gives Enabled false, Count 3 gives
            // true).
            var repairReasonLayout = OverviewContent.FindViewById<LinearLayout>(Resource.Id.repair_reason_layout);
            if (repairReasonLayout != null)
	            if (RepairReasons != null && RepairReasons.Count > 0)
	            {
		            repairReasonLayout.Visibility = ViewStates.Visible;
		            RepairReasonSpinner.Enabled = !RepairReasons.Count.Equals(1);
	            }
	            else
	            {
		            repairReasonLayout.Visibility = ViewStates.Gone;
	            }

            // Action and material selections map position straight into the lists; the bounds
            // check drops any position outside the list, such as a negative one.
            ActionSpinner.ItemSelected += (s, e) => {
	            if (e.Position >= 0 && e.Position < Actions.Count)
		            DataContext.SetSelectedAction(Actions[e.Position]);
            };

            MaterialSpinner.ItemSelected += (s, e) => {
	            if (e.Position >= 0 && e.Position < Materials.Count)
		            DataContext.SetSelectedMaterial(Materials[e.Position]);
            };

            // Keeps the soft keyboard hidden when the page appears.
            Activity.Window.SetSoftInputMode(SoftInput.StateHidden);

			return OverviewContent;
		}

        public List<PaymentTypeEntity> PaymentTypes { get; set; }

        /// <summary>
        /// Lookup lists are reloaded on every resume so values changed while the page was paused
        /// are shown.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            ContainerTypes.Clear();
            ContainerTypes.AddRange(DataContext.GetContainerTypes());

            RepairReasons.Clear();
            RepairReasons.AddRange(DataContext.GetRepairReasons());

            Actions.Clear();
            Actions.AddRange(DataContext.GetActions());

            Materials.Clear();
            Materials.AddRange(DataContext.GetMaterials());

            PaymentTypes.Clear();
            PaymentTypes.AddRange(DataContext.GetPaymentTypes());

            var job = DataContext.ContainerJob;

            // Populate the data
            View.FindViewById<TextView>(Resource.Id.ticket_no).Text = job.TicketNo;
            View.FindViewById<TextView>(Resource.Id.site_name).Text = job.SiteName;
            // Ad hoc jobs show the audit address instead of the site address.
            View.FindViewById<TextView>(Resource.Id.site_address).Text = job.IsAdhoc ? job.AuditAddress : job.Address;
            View.FindViewById<TextView>(Resource.Id.site_phone).Text = job.TelNo;
            View.FindViewById<TextView>(Resource.Id.contact_name).Text = job.ContactName;
            View.FindViewById<TextView>(Resource.Id.contact_phone).Text = job.ContactPhoneNumber;
            View.FindViewById<TextView>(Resource.Id.contact_other_phone).Text = job.ContactOtherPhoneNumber;
            // If the job's material is not in the list the description view keeps whatever text it
            // had; the action description instead falls back to the job's own ActionDescription.
            var selectedMaterial = System.Linq.Enumerable.FirstOrDefault(Materials, m => m.MaterialId == job.MaterialId);
			if (selectedMaterial != null)
	            View.FindViewById<TextView>(Resource.Id.material_description).Text = selectedMaterial.Description;

            var selectedAction = System.Linq.Enumerable.FirstOrDefault(Actions, a => a.ActionId == job.ActionId);
			if (selectedAction != null)
	            View.FindViewById<TextView>(Resource.Id.action_description).Text = selectedAction.Description;
            else
				View.FindViewById<TextView>(Resource.Id.action_description).Text = job.ActionDescription;

            // Populate the container type spinner
            if (ContainerTypeSpinner.Adapter == null)
            {
                var containerTypeSpinnerAdapter = new ObjectToStringArrayAdapter<ContainerTypeEntity>(ParentFragment.Activity,
                    global::Android.Resource.Layout.SimpleSpinnerItem, ContainerTypes, ct => ct.Description);
                containerTypeSpinnerAdapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);
                ContainerTypeSpinner.Adapter = containerTypeSpinnerAdapter;
            }

            var containerTypeIndex = ContainerTypes.FindIndex(ct => ct.ContainerTypeId == DataContext.ContainerJob.ContainerTypeId);
            // An unknown container type falls back to the first entry; the repair reason selection
            // below has no such fallback and passes FindIndex's result as is.
            ContainerTypeSpinner.SetSelection(containerTypeIndex > -1 ? containerTypeIndex : 0);

            // Populate the repair reason spinner

            if (RepairReasonSpinner.Adapter == null)
            {
                var repairReasonSpinnerAdapter = new ObjectToStringArrayAdapter<ReasonEntity>(ParentFragment.Activity,
                    global::Android.Resource.Layout.SimpleSpinnerItem, RepairReasons, rr => rr.Description);
                repairReasonSpinnerAdapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);
                RepairReasonSpinner.Adapter = repairReasonSpinnerAdapter;
            }

            RepairReasonSpinner.SetSelection(RepairReasons.FindIndex(rr => rr.ReasonId == DataContext.ContainerJob.RepairReasonId));

            // Repeats the OnCreateView visibility rule now that RepairReasons has been filled.
            var layout = OverviewContent.FindViewById<LinearLayout>(Resource.Id.repair_reason_layout);
			if (layout != null)
				if (RepairReasons != null && RepairReasons.Count > 0)
				{
					layout.Visibility = ViewStates.Visible;
					RepairReasonSpinner.Enabled = !RepairReasons.Count.Equals(1);
				}
				else
				{
					layout.Visibility = ViewStates.Gone;
				}

            // Text is set before the handler is attached, so loading the job's notes does not
            // write them back through OnNotesChanged.
            View.FindViewById<TextView>(Resource.Id.notes).Text = job.Notes;
            View.FindViewById<TextView>(Resource.Id.notes).TextChanged += OnNotesChanged;

            // Every subscription here has a matching removal in OnPause, so repeated resumes keep
            // one handler each.
            DataContext.SelectedMaterialChanged += OnSelectedMaterialChanged;
            DataContext.SelectedContainerTypeChanged += OnSelectedContainerTypeChanged;
            DataContext.SelectedRepairReasonChanged += OnSelectedRepairReasonChanged;
            DataContext.SelectedActionChanged += OnSelectedActionChanged;
            DataContext.RefreshMaterials += RefreshMaterials;
            DataContext.RefreshContainerTypes += RefreshContainerTypes;

            // Reset visibility
            View.FindViewById<TextView>(Resource.Id.container_type_description).Visibility = ViewStates.Gone;
            View.FindViewById<TextView>(Resource.Id.material_description).Visibility = ViewStates.Visible;
            View.FindViewById<Spinner>(Resource.Id.material_spinner).Visibility = ViewStates.Gone;
            View.FindViewById<TextView>(Resource.Id.action_description).Visibility = ViewStates.Visible;
            View.FindViewById<Spinner>(Resource.Id.action_spinner).Visibility = ViewStates.Gone;

            // Only ad hoc jobs get an editable action spinner, and among them only repair actions
            // get an editable material spinner.
            if (job.IsAdhoc)
            {
                View.FindViewById<TextView>(Resource.Id.action_description).Visibility = ViewStates.Gone;
                View.FindViewById<Spinner>(Resource.Id.action_spinner).Visibility = ViewStates.Visible;

                if (ActionSpinner.Adapter == null)
                {
                    var actionSpinnerAdapter = new ObjectToStringArrayAdapter<ActionEntity>(ParentFragment.Activity,
                        global::Android.Resource.Layout.SimpleSpinnerItem, Actions, a => a.Description);
                    actionSpinnerAdapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);
                    ActionSpinner.Adapter = actionSpinnerAdapter;
                }

                ActionSpinner.SetSelection(Actions.FindIndex(a => a.ActionId == DataContext.ContainerJob.ActionId));

                if (job.ActionTypeEnum == ActionType.Repair)
                {
                    View.FindViewById<TextView>(Resource.Id.material_description).Visibility = ViewStates.Gone;
                    View.FindViewById<Spinner>(Resource.Id.material_spinner).Visibility = ViewStates.Visible;

                    if (MaterialSpinner.Adapter == null)
                    {
                        var materialSpinnerAdapter = new ObjectToStringArrayAdapter<MaterialEntity>(ParentFragment.Activity,
                            global::Android.Resource.Layout.SimpleSpinnerItem, Materials, m => m.Description);
                        materialSpinnerAdapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);
                        MaterialSpinner.Adapter = materialSpinnerAdapter;
                    }
                    var materialIndex = Materials.FindIndex(m => m.MaterialId == DataContext.ContainerJob.MaterialId);
                    // As with container type, an unmatched material falls back to the first entry.
                    MaterialSpinner.SetSelection(materialIndex > -1 ? materialIndex : 0);
                }
            }

			// Payment details need all three conditions; otherwise the whole payment layout is
			// hidden. Balance is shown as currency in the current culture, for example 12.5
			// becomes £12.50 under en-GB.
			if (job.ShowPaymentDetails && job.PriceIntendedIncVAT != null && ApplicationManager.Instance.GetConfiguration().ShowPaymentInfoOnMobile)
			{
				var layoutPaymentDetails = OverviewContent.FindViewById<LinearLayout>(Resource.Id.layoutPaymentDetails);

				if (job.IsPaid)
					layoutPaymentDetails
						.FindViewById<ImageView>(Resource.Id.imagePaid).SetImageResource(Resource.Drawable.successful);
				else
					layoutPaymentDetails
						.FindViewById<ImageView>(Resource.Id.imagePaid).SetImageResource(Resource.Drawable.error);

				layoutPaymentDetails.FindViewById<TextView>(Resource.Id.paymentAmount).Text =
					((double)job.Balance).ToString("C", CultureInfo.CurrentCulture);

				// A missing payment type id, or one not found in PaymentTypes, both show the cash
				// label.
				if (job.PaymentTypeId != null)
				{
					var selectedPaymentType = PaymentTypes.FirstOrDefault(p => p.PaymentTypeId == job.PaymentTypeId);
					if (selectedPaymentType != null)
					{
						layoutPaymentDetails
							.FindViewById<TextView>(Resource.Id.paymentTypeDescription).Text = selectedPaymentType.Description;
					}
					else
					{
						layoutPaymentDetails
							.FindViewById<TextView>(Resource.Id.paymentTypeDescription).Text = GetString(Resource.String.container_Overview_cash);
					}
				}
				else
				{
					layoutPaymentDetails
						.FindViewById<TextView>(Resource.Id.paymentTypeDescription).Text = GetString(Resource.String.container_Overview_cash);
				}
			}
			else
			{
				var layoutPayment = OverviewContent.FindViewById<LinearLayout>(Resource.Id.layoutPayment);
				layoutPayment.Visibility = ViewStates.Gone;
			}
		}

		/// <summary>
		/// Detaches each handler OnResume attached, so a paused page ignores DataContext changes
		/// and the next resume does not add second copies.
		/// </summary>
		public override void OnPause()
		{
            DataContext.SelectedContainerTypeChanged -= OnSelectedContainerTypeChanged;
            DataContext.SelectedRepairReasonChanged -= OnSelectedRepairReasonChanged;
			DataContext.SelectedActionChanged -= OnSelectedActionChanged;
			DataContext.SelectedMaterialChanged -= OnSelectedMaterialChanged;
			DataContext.RefreshMaterials -= RefreshMaterials;
			DataContext.RefreshContainerTypes -= RefreshContainerTypes;
			View.FindViewById<TextView>(Resource.Id.notes).TextChanged -= OnNotesChanged;

			base.OnPause();
		}

		/// <summary>
		/// The container type handler is attached only while the page is entered; OnExited removes
		/// it and checks for null because the view may already be gone.
		/// </summary>
		public override void OnEntered()
		{
			base.OnEntered();

            ContainerTypeSpinner.ItemSelected += OnContainerTypeSpinnerItemSelectedNotifyDataContext;
			IsPageEntered = true;
		}

		public override void OnExited()
		{
			IsPageEntered = false;
            if (ContainerTypeSpinner != null)
                ContainerTypeSpinner.ItemSelected -= OnContainerTypeSpinnerItemSelectedNotifyDataContext;

			base.OnExited();
		}

		protected virtual void OnSelectedContainerTypeChanged(ContainerTypeEntity newContainerType)
		{
			// The handler is detached while the spinner is moved to match the data context, so
			// SetSelection does not call SetSelectedContainerType again and loop back into this
			// method; it is reattached at the end while the page is entered.
			ContainerTypeSpinner.ItemSelected -= OnContainerTypeSpinnerItemSelectedNotifyDataContext;

			// Matches by GetId. A value missing from the current list triggers a fresh load from
			// DataContext; if it is still missing, the spinner is left where it was.
			var index = ContainerTypes.FindIndex(ct => ct.GetId() == newContainerType.GetId());
			if (index < 0)
			{
				var containerTypes = DataContext.GetContainerTypes().ToList();
				var newIndex = containerTypes.FindIndex(ct => ct.GetId() == newContainerType.GetId());
				if (newIndex >= 0)
				{
					ContainerTypes.Clear();
					ContainerTypes.AddRange(containerTypes);
					ContainerTypeSpinnerAdapter.NotifyDataSetChanged();

					ContainerTypeSpinner.SetSelection(newIndex);
				}
			}
			else
			{
				ContainerTypeSpinner.SetSelection(index);
			}

			if (IsPageEntered)
				ContainerTypeSpinner.ItemSelected += OnContainerTypeSpinnerItemSelectedNotifyDataContext;
		}

		/// <summary>
		/// Pushes the user's container type choice into DataContext; positions outside the list are
		/// ignored.
		/// </summary>
		private void OnContainerTypeSpinnerItemSelectedNotifyDataContext(object sender, AdapterView.ItemSelectedEventArgs e)
		{
			if (e.Position >= 0 && e.Position < ContainerTypes.Count)
				DataContext.SetSelectedContainerType(ContainerTypes[e.Position]);
		}

		/// <summary>
		/// Reloads materials and moves the spinner to the first entry; the adapter access is
		/// null-conditional because the material adapter is only created for ad hoc repair jobs.
		/// </summary>
		protected virtual void RefreshMaterials()
		{
			var materials = DataContext.GetMaterials().ToList();
			Materials.Clear();
			Materials.AddRange(materials);
			MaterialSpinnerAdapter?.NotifyDataSetChanged();

			if (Materials.Count > 0)
				MaterialSpinner.SetSelection(0);
		}

		/// <summary>
		/// Same reload as materials, but the adapter is used without a null check, so OnResume must
		/// already have created the container type adapter.
		/// </summary>
		protected virtual void RefreshContainerTypes()
		{
			var containerTypes = DataContext.GetContainerTypes().ToList();
			ContainerTypes.Clear();
			ContainerTypes.AddRange(containerTypes);
			ContainerTypeSpinnerAdapter.NotifyDataSetChanged();

			if (ContainerTypes.Count > 0)
				ContainerTypeSpinner.SetSelection(0);
		}

		/// <summary>
		/// Same lookup, reload and select pattern as the container type handler, without detaching
		/// any spinner handler first.
		/// </summary>
		protected virtual void OnSelectedActionChanged(ActionEntity newActionEntity)
		{
			var index = Actions.FindIndex(a => a.GetId() == newActionEntity.GetId());
			if (index < 0)
			{
				var actions = DataContext.GetActions().ToList();
				var newIndex = actions.FindIndex(a => a.GetId() == newActionEntity.GetId());
				if (newIndex >= 0)
				{
					Actions.Clear();
					Actions.AddRange(actions);
					ActionSpinnerAdapter.NotifyDataSetChanged();

					ActionSpinner.SetSelection(newIndex);
				}
			}
			else
			{
				ActionSpinner.SetSelection(index);
			}
		}

		/// <summary>
		/// Same pattern for repair reasons, matched by GetId rather than by the description text
		/// used in the spinner's selection handler.
		/// </summary>
		protected virtual void OnSelectedRepairReasonChanged(ReasonEntity newRepairReason)
		{
			var index = RepairReasons.FindIndex(r => r.GetId() == newRepairReason.GetId());
			if (index < 0)
			{
				var reasons = DataContext.GetRepairReasons().ToList();
				var newIndex = reasons.FindIndex(r => r.GetId() == newRepairReason.GetId());
				if (newIndex >= 0)
				{
					RepairReasons.Clear();
					RepairReasons.AddRange(reasons);
					RepairReasonSpinnerAdapter.NotifyDataSetChanged();

					RepairReasonSpinner.SetSelection(newIndex);
				}
			}
			else
			{
				RepairReasonSpinner.SetSelection(index);
			}
		}

		/// <summary>
		/// Same pattern for materials; reloading needs the material adapter created in OnResume for
		/// ad hoc repair jobs.
		/// </summary>
		protected virtual void OnSelectedMaterialChanged(MaterialEntity newMaterialEntity)
		{
			var index = Materials.FindIndex(m => m.GetId() == newMaterialEntity.GetId());
			if (index < 0)
			{
				var materials = DataContext.GetMaterials().ToList();
				var newIndex = materials.FindIndex(m => m.GetId() == newMaterialEntity.GetId());
				if (newIndex >= 0)
				{
					Materials.Clear();
					Materials.AddRange(materials);
					MaterialSpinnerAdapter.NotifyDataSetChanged();

					MaterialSpinner.SetSelection(newIndex);
				}
			}
			else
			{
				MaterialSpinner.SetSelection(index);
			}
		}

        /// <summary>
        /// Each keystroke writes the full notes text straight into the job held by DataContext.
        /// </summary>
        private void OnNotesChanged(object sender, TextChangedEventArgs e)
        {
            DataContext.ContainerJob.Notes = e.Text.ToString();
        }
    }
}
