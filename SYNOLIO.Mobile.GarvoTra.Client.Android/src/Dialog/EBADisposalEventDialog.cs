/*
 * Shows a confirmation dialog for driving to or leaving a disposal site and, when OK is pressed,
 * records that choice and sends a matching event. Every setting lives in one Bundle, which is
 * saved with the fragment and read back in OnCreate, so values set through NewInstance survive a
 * rebuild. OnCreateContentView finds the views and adds the buttons, and OnResume fills them in
 * from that Bundle. DialogButtonClicked runs UpdateEBASettings first, then builds and sends the
 * event on a background task, tells the parent context which indicator to show, and closes the
 * dialog.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog
{

	using global::Android.App;
	using global::Android.OS;
	using global::Android.Views;
	using global::Android.Widget;
	using SYNOLIO.Mobile.GarvoTra.Entity;
	using SYNOLIO.Mobile.Client;
	using SYNOLIO.Mobile.Client.Android.Widgets;
	using SYNOLIO.Mobile.Client.Broadcast.Entity;
	using SYNOLIO.Mobile.Entity;
	using Newtonsoft.Json;
	using System;
	using System.Threading.Tasks;

	public partial class EBADisposalEventDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
	{
		/// <summary>
		/// The two tags connect the buttons added in OnCreateContentView to the cases in
		/// DialogButtonClicked, so both places must use the same values.
		/// </summary>
		const string CancelButtonTag = "BUTTON_CANCEL";
		const string OkButtonTag = "BUTTON_OK";
		private const string StateKey = "EBADisposalEventDialog_State";

		private TextView vehicleText;
		private TextView materialText;
		private TextView siteText;
		private TextView actionText, containerText;
		private LinearLayout actionLayout, containerLayout;

		/// <summary>
		/// This cast throws if the parent context does not implement
		/// IEBADisposalEventDialogContext, and the OK button relies on it.
		/// </summary>
		protected IEBADisposalEventDialogContext EBADisposalEventDialogContext => (IEBADisposalEventDialogContext)this.ParentContext;
		protected string SiteDescription { get { return this.State.GetString("SiteDescription"); } set { State.PutString("SiteDescription", value); } }
		protected string MaterialDescription { get { return this.State.GetString("MaterialDescription"); } set { State.PutString("MaterialDescription", value); } }
		/// <summary>
		/// Bundle.GetInt returns 0 for a missing key, so an id that was never set reads as 0.
		/// </summary>
		protected int MaterialId { get { return this.State.GetInt("MaterialId"); } set { State.PutInt("MaterialId", value); } }
		protected int SiteId { get { return this.State.GetInt("SiteId"); } set { State.PutInt("SiteId", value); } }
		protected int ParentId { get { return this.State.GetInt("ParentId"); } set { State.PutInt("ParentId", value); } }
		/// <summary>
		/// Bundle.GetBoolean returns false for a missing key, which is why the first NewInstance
		/// leaves IsResetJobDisposal false.
		/// </summary>
		protected bool IsDrivingToDisposal { get { return this.State.GetBoolean("IsDrivingToDisposal"); } set { State.PutBoolean("IsDrivingToDisposal", value); } }
		protected bool IsJobDisposal { get { return this.State.GetBoolean("IsJobDisposal"); } set { State.PutBoolean("IsJobDisposal", value); } }
		protected bool IsResetJobDisposal { get { return this.State.GetBoolean("IsResetJobDisposal"); } set { State.PutBoolean("IsResetJobDisposal", value); } }
		protected string Action { get { return this.State.GetString("Action"); } set { State.PutString("Action", value); } }
		protected string Container { get { return this.State.GetString("Container"); } set { State.PutString("Container", value); } }

		/// <summary>
		/// The title depends on the direction, and every argument goes into State so it is kept
		/// across a rebuild. The guid is always stored here, even when it is the default empty
		/// value.
		/// </summary>
		public static EBADisposalEventDialog NewInstance(Activity context, bool isDrivingToDisposal, int siteId, string siteDescription, int materialId, string materialDescription, int parentId, bool isFromTaskList = false, string action = "", string container = "", Guid guid = default(Guid))
		{
			var dialog = new EBADisposalEventDialog();

			if (isDrivingToDisposal)
				dialog.Title = context.Resources.GetString(Resource.String.IDS_EBA_EVENT_DIALOG_I_AM_DRIVING_TO_SITE);
			else
				dialog.Title = context.Resources.GetString(Resource.String.IDS_EBA_EVENT_DIALOG_I_AM_LEAVING_THE_SITE);

			// Initialise state with the arguments.
			dialog.IsDrivingToDisposal = isDrivingToDisposal;
			dialog.SiteId = siteId;
			dialog.SiteDescription = siteDescription;
			dialog.MaterialId = materialId;
			dialog.MaterialDescription = materialDescription;
			dialog.ParentId = parentId;
			dialog.IsJobDisposal = isFromTaskList;
			dialog.Action = action;
			dialog.Container = container;
			dialog.SetGuid(guid);
			return dialog;
		}

		/// <summary>
		/// This overload sets no title, site, material or guid, so "Data" is absent and the OK path
		/// leaves OwnerGUID unset. isEBAReset defaults to true here, while the other overload
		/// leaves it false.
		/// </summary>
		public static EBADisposalEventDialog NewInstance(bool showDialog, int parentId, bool isJobDisposal = false, bool isEBAReset = true)
		{
			return new EBADisposalEventDialog()
			{
				IsDrivingToDisposal = showDialog,
				IsJobDisposal = isJobDisposal,
				ParentId = parentId,
				IsResetJobDisposal = isEBAReset
			};
		}

		/// <summary>
		/// The initializer runs during construction, before the object initializer in NewInstance,
		/// so the property setters always find a Bundle to write to.
		/// </summary>
		private Bundle State = new Bundle();

		/// <summary>
		/// job is assigned only inside the callback. The method returns a job only when the
		/// callback runs before Broadcast returns; otherwise it returns null. Ids of zero or less
		/// return null without any broadcast.
		/// </summary>
		private RouteJobEntity GetRouteJobById(int jobId)
		{
			RouteJobEntity job = null;
			if (jobId > 0)
				ApplicationManager.Instance.Broadcast(new GetEntityByIdMessage<RouteJobEntity>(jobId, false, (loadedJob) =>
				{
					job = loadedJob;
				}));

			return job;
		}


		public void SetGuid(Guid guid)
		{
			// The guid is stored as a JSON string because Bundle has no Guid type.
			this.State.PutString("Data", JsonConvert.SerializeObject(guid));
		}

		public Guid GetGuid()
		{
			// Deserializing throws when "Data" is missing, which is why the OK path checks
			// ContainsKey before calling this.
			return JsonConvert.DeserializeObject<Guid>(this.State.GetString("Data"));
		}

		#region Android.App.DialogFragment Implementation
		public override void OnSaveInstanceState(Bundle outState)
		{
			// The whole State bundle is nested under one key, so OnCreate can restore it as a
			// unit.
			outState.PutBundle(StateKey, this.State);
			base.OnSaveInstanceState(outState);
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			// When the fragment is recreated, this replaces the fresh Bundle created by the field
			// initializer.
			if (savedInstanceState != null)
				this.State = savedInstanceState.GetBundle(StateKey);
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateContentView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.EBADisposalEventDialog, null, false);

			if (view != null)
			{
				vehicleText = view.FindViewById<TextView>(Resource.Id.ebaDisposalEventDialogVehicleField);
				materialText = view.FindViewById<TextView>(Resource.Id.ebaDisposalEventDialogMaterialField);
				siteText = view.FindViewById<TextView>(Resource.Id.ebaDisposalEventDialogSiteField);

				actionText = view.FindViewById<TextView>(Resource.Id.ebaDisposalEventDialogActionField);
				containerText = view.FindViewById<TextView>(Resource.Id.ebaDisposalEventDialogContainerField);

				actionLayout = view.FindViewById<LinearLayout>(Resource.Id.ebaDisposalEventDialogActionLayout);
				containerLayout = view.FindViewById<LinearLayout>(Resource.Id.ebaDisposalEventDialogContainerLayout);

				// Only add the initial default buttons if not restoring state.
				if (savedInstanceState == null)
				{
					this.AddButton(this.ParentContext.Resources.GetString(Resource.String.IDS_BUTTON_CANCEL), CancelButtonTag, true);
					this.AddButton(this.ParentContext.Resources.GetString(Resource.String.IDS_BUTTON_OK), OkButtonTag, true);
				}

				// Turning off Cancelable means the user cannot close the dialog with back or an
				// outside tap, so it closes only through OK or Cancel.
				this.Cancelable = false;
			}

			return view;
		}

		public override void OnResume()
		{
			base.OnResume();

			// Set dialog text fields.
			if (this.View != null)
			{
				// The text is filled in on every resume, not when the view is created, so it
				// always reflects the restored State.
				vehicleText.Text = ApplicationManager.Instance.LoggedInVehicle.VehicleCode;
				materialText.Text = this.MaterialDescription;
				siteText.Text = this.SiteDescription;

				// The action and container rows are shown only for job disposals that have a
				// non-empty value. Nothing here hides them again.
				if (IsJobDisposal)
				{
					if(!string.IsNullOrEmpty(Action))
					{
						actionLayout.Visibility = ViewStates.Visible;
						actionText.Text = Action;
					}

					if (!string.IsNullOrEmpty(Container))
					{
						containerLayout.Visibility = ViewStates.Visible;
						containerText.Text = Container;
					}
				}
			}
		}
		#endregion

		#region IMobileDialogEventListener Implementation
		protected override MobileDialogFragment.IMobileDialogEventListener DialogEventListener => this;

		public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
		{
			EventEntity ebaEvent;

			switch (buttonTag)
			{
				case OkButtonTag:
					{
						// Settings are updated before the event is built, so the flags are already
						// stored before the send is queued.
						UpdateEBASettings();

						ebaEvent = new EventEntity()
						{
							Timestamp = DateTime.UtcNow,
							OwnerId = ParentId,
							OwnerType = IsJobDisposal ? EntityOwnerType.Job : EntityOwnerType.Route,
							VehicleCode = ApplicationManager.Instance.LoggedInVehicle.VehicleCode,
							VehicleId = ApplicationManager.Instance.LoggedInVehicle.VehicleId,
							VehicleRegNumber = ApplicationManager.Instance.LoggedInVehicle.RegistrationNo,
							EventType = IsDrivingToDisposal ? EventEntityTypeEnum.EBADrivingToDisposal : EventEntityTypeEnum.EBALeavingDisposal,
							AdditionalInfo = JsonConvert.SerializeObject(new AdditionalInfo()
							{
								DisposalSiteId = SiteId,
								MaterialId = MaterialId
							})
						};

						// Route events carry the stored guid as their owner. Job events use only
						// ParentId.
						if (!IsJobDisposal && this.State.ContainsKey("Data"))
							ebaEvent.OwnerGUID = GetGuid();

						// The send runs on a worker thread, so the dialog closes without waiting
						// for it. ebaEvent is captured and must not be changed afterwards.
						Task.Run(() =>
						{
							ApplicationManager.Instance.Broadcast(new SendImmediateOutboundRequestMessage<EventEntity>(ebaEvent));
						});

						// The argument is true when driving to the site and false when leaving it.
						EBADisposalEventDialogContext.ModifyEBAIndicators(ebaEvent.EventType.Equals(EventEntityTypeEnum.EBADrivingToDisposal));

						this.Dismiss();
					}
					break;
				// Any tag other than these two is ignored.
				case CancelButtonTag:
					{
						this.Dismiss();
					}
					break;
			}
		}

		private void SaveWasteTransferEventConfiguration(Action<SettingConfigurationHelper> callBack)
		{
			SYNOLIO.Mobile.Client.Configuration.ConfigurationHelper.WriteConfiguration(callBack);
		}

		public void UpdateEBASettings()
		{
			// Route disposals record the direction in the shared configuration. As an example,
			// driving to the site stores true and leaving stores false.
			if (!IsJobDisposal)
			{
				SaveWasteTransferEventConfiguration((settingsConfiguration) =>
				{
					settingsConfiguration.ConfigurationCollection.IsRouteWasteTransferEventTriggered = IsDrivingToDisposal;
				});
			}

			// A job is updated only when the reset flag is set and ParentId is nonzero, and only
			// if GetRouteJobById returns an entity.
			if (IsResetJobDisposal && ParentId != default)
			{
				var job = GetRouteJobById(ParentId);
				if (job != null)
				{
					job.IsWasteTransferEventTriggered = IsDrivingToDisposal;

					ApplicationManager.Instance.Broadcast(new SaveEntityMessage<RouteJobEntity>(job));
				}
			}
		}

		#endregion

		public interface IEBADisposalEventDialogContext
		{
			/// <summary>
			/// isTriggered tells the implementer whether the vehicle is now heading to disposal.
			/// </summary>
			void ModifyEBAIndicators(bool isTriggered = false);

		}
	}


	/// <summary>
	/// This is the shape serialized into EventEntity.AdditionalInfo, giving a JSON object with
	/// MaterialId and DisposalSiteId.
	/// </summary>
	public class AdditionalInfo
	{
		public int MaterialId { get; set; }
		public int DisposalSiteId { get; set; }
	}
}
