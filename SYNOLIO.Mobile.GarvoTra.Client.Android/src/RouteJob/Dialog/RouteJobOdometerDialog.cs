/*
 * Lets the user type or step an odometer reading for a route job and hands it, together with an
 * isEndOdometer flag given to NewInstance, to the hosting activity through the nested
 * IOdometerDialogContext. Both readings and the flag sit in a Bundle saved in OnSaveInstanceState
 * and restored in OnCreate. The buttons change only the EditText text; its TextChanged handler
 * parses the text into OdometerActualValue and calls Refresh, which enables or disables the
 * down-step and reload buttons and sets the field error. Unlike OdometerDialog, a reading equal to
 * the starting value raises no error here.
 */
using Android.App;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using System;
using SYNOLIO.Mobile.Client.Android.Widgets;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Dialog
{
	public class RouteJobOdometerDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
	{
		#region Private Constants

		private const string OkButtonTag = "BUTTON_OK";
		private const string StateKey = "RouteJobOdometerDialog_State";

		#endregion Private Constants

		private global::Android.Views.View view;
		private EditText odometerActualValue;
		private ImageButton reload;
		private Button subtract1, subtract5, subtract10;
		/// <summary>
		/// Holds both readings and the flag; OnCreate replaces it with the saved copy on
		/// recreation.
		/// </summary>
		private Bundle state = new Bundle();

		/// <summary>
		/// Cast on each access; NewInstance throws ArgumentException for an activity that does not
		/// implement the interface.
		/// </summary>
		protected IOdometerDialogContext OdometerDataContext => (IOdometerDialogContext)Activity;

		/// <summary>
		/// Lower bound for the subtract buttons and the value the reload button restores.
		/// </summary>
		protected int OdometerOriginalValue
        {
			get { return state.GetInt("OdometerOriginalValue"); }
			set { state.PutInt("OdometerOriginalValue", value); }
		}

		/// <summary>
		/// Last successfully parsed reading; an empty field leaves it unchanged.
		/// </summary>
		protected int OdometerActualValue
		{
			get { return state.GetInt("OdometerActualValue"); }
			set { state.PutInt("OdometerActualValue", value); }
		}

		/// <summary>
		/// Not used for validation; passed back unchanged with the confirmed reading and kept in
		/// the Bundle so it survives recreation.
		/// </summary>
		protected bool isEndOdometer
		{
			get { return state.GetBoolean("isEndOdometer"); }
			set { state.PutBoolean("isEndOdometer", value); }
		}

		public RouteJobOdometerDialog() { }

		public static RouteJobOdometerDialog NewInstance(Activity context, int odometerData, int originalOdometerData, bool isEndOdometer)
		{
			if (!(context is IOdometerDialogContext))
            {
				throw new ArgumentException("context must implement IOdometerDialogContext");
			}
			var frag = new RouteJobOdometerDialog();
			frag.Title = context.Resources.GetString(Resource.String.dialog_title_odometer);
			frag.OdometerActualValue = odometerData;
			frag.OdometerOriginalValue = originalOdometerData;
			frag.isEndOdometer = isEndOdometer;
			return frag;
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			outState.PutBundle(StateKey, state);
			base.OnSaveInstanceState(outState);
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			if (savedInstanceState != null)
				state = savedInstanceState.GetBundle(StateKey);

			base.OnCreate(savedInstanceState);
		}

		public override global::Android.Views.View OnCreateContentView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			view = inflater.Inflate(Resource.Layout.dialog_odometer, null);
			if (view != null)
			{
				odometerActualValue = view.FindViewById<EditText>(Resource.Id.odometerValueEnterText);
				if (odometerActualValue != null)
				{
					odometerActualValue.Text = OdometerActualValue.ToString();
					// A valid integer becomes the stored reading; text that fails to parse, such
					// as a number too large for an int, is replaced by the last stored reading,
					// which fires this handler again with valid text. An empty field keeps the
					// stored reading and Refresh shows the empty-field error.
					odometerActualValue.TextChanged += (s, e) =>
					{
						if(!string.IsNullOrEmpty(e.Text.ToString()))
                        {
							int outValue = 0;
							if(int.TryParse(e.Text.ToString(), out outValue))
							{
								OdometerActualValue = outValue;
							}
                            else
                            {
								odometerActualValue.Text = OdometerActualValue.ToString();
                            }
						}
						Refresh();
					};
				}

				reload = view.FindViewById<ImageButton>(Resource.Id.odometerReloadButton);
				if (reload != null)
				{
					reload.Click += (s, e) =>
					{
						// Restores the starting reading through the text, so TextChanged stores
						// it.
						odometerActualValue.Text = OdometerOriginalValue.ToString();
						Refresh();
					};
				}

				subtract1 = view.FindViewById<Button>(Resource.Id.odometer_btn_level_minus_one);
				if (subtract1 != null)
				{
					subtract1.Click += (s, e) =>
					{
						// Steps down only when the result is at least 1 and not below the start,
						// otherwise it clamps to the start. Example: reading 108, start 100; minus
						// 1 gives 107, while minus 10 would give 98, so the text becomes 100.
						if((OdometerActualValue - 1) >= 1 && (OdometerActualValue - 1) >= OdometerOriginalValue)
                        {
							odometerActualValue.Text = (OdometerActualValue - 1).ToString();
						}
						else
                        {
							odometerActualValue.Text = OdometerOriginalValue.ToString();
						}
						Refresh();
					};
				}

				subtract5 = view.FindViewById<Button>(Resource.Id.odometer_btn_level_minus_five);
				if (subtract5 != null)
				{
					subtract5.Click += (s, e) =>
					{
						// Same clamping rule with a step of 5.
						if ((OdometerActualValue - 5) >= 1 && (OdometerActualValue - 5) >= OdometerOriginalValue)
						{
							odometerActualValue.Text = (OdometerActualValue - 5).ToString();
						}
						else
						{
							odometerActualValue.Text = OdometerOriginalValue.ToString();
						}
						Refresh();
					};
				}

				subtract10 = view.FindViewById<Button>(Resource.Id.odometer_btn_level_minus_ten);
				if (subtract10 != null)
				{
					subtract10.Click += (s, e) =>
					{
						// Same clamping rule with a step of 10.
						if ((OdometerActualValue - 10) >= 1 && (OdometerActualValue - 10) >= OdometerOriginalValue)
						{
							odometerActualValue.Text = (OdometerActualValue - 10).ToString();
						}
						else
						{
							odometerActualValue.Text = OdometerOriginalValue.ToString();
						}
						Refresh();
					};
				}

				var add1 = view.FindViewById<Button>(Resource.Id.odometer_btn_level_plus_one);
				if(add1 != null)
				{
					add1.Click += (s, e) =>
					{
						// Additions have no upper limit.
						odometerActualValue.Text = (OdometerActualValue + 1).ToString();
						Refresh();
					};
				}

				var add5 = view.FindViewById<Button>(Resource.Id.odometer_btn_level_plus_five);
				if (add5 != null)
				{
					add5.Click += (s, e) =>
					{
						odometerActualValue.Text = (OdometerActualValue + 5).ToString();
						Refresh();
					};
				}

				var add10 = view.FindViewById<Button>(Resource.Id.odometer_btn_level_plus_ten);
				if (add10 != null)
				{
					add10.Click += (s, e) =>
					{
						odometerActualValue.Text = (OdometerActualValue + 10).ToString();
						Refresh();
					};
				}

				// Sets the initial button states and error before the dialog appears.
				Refresh();
			}

			// Buttons are added only on first creation; skipped when rebuilt from saved state.
			if (savedInstanceState == null)
			{
				AddButton(this.ParentContext.Resources.GetString(Resource.String.cancel_label), "CANCEL", true);

				AddButton(this.ParentContext.Resources.GetString(Resource.String.ok_label), OkButtonTag, true);
			}

			// Only the dialog buttons close it, not back press or an outside touch.
			this.Cancelable = false;

			return view;
		}

		protected override MobileDialogFragment.IMobileDialogEventListener DialogEventListener => this;

		public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
		{

			switch (buttonTag)
			{
				case OkButtonTag:
					// The dialog stays open with an error only while the field is empty.
					if(string.IsNullOrEmpty(odometerActualValue.Text))
                    {
						odometerActualValue.Error = this.ParentContext.Resources.GetString(Resource.String.odometer_is_null);
						return;
					}
					// The flag from NewInstance goes back with the reading so the activity can
					// tell which reading this is.
					OdometerDataContext.ConfirmOdometerValue(OdometerActualValue, isEndOdometer);
					break;

				// Cancel or any other tag closes the dialog without reporting a value.
				default:
					break;
			}

			HideKeyboard(view);
			Dismiss();
		}

		/// <summary>
		/// Hides the soft keyboard only when some view inside the dialog has focus.
		/// </summary>
		private void HideKeyboard(global::Android.Views.View view)
		{
			if (view.FindFocus() == null)
			{
				return;
			}

			InputMethodManager imm = (InputMethodManager)Activity.GetSystemService(global::Android.Content.Context.InputMethodService);
			imm.HideSoftInputFromWindow(view.WindowToken, 0);
		}

		/// <summary>
		/// Subtract and reload are enabled only while the reading is above the start. The error is
		/// odometer_is_null for an empty field, odometer_less_than_original only when the reading
		/// is strictly below the start, and cleared otherwise, so start 100 with reading 100 shows
		/// no error but still disables subtracting.
		/// </summary>
		private void Refresh()
        {
			if(view != null)
            {
				if(subtract1 != null && subtract5 != null && subtract10 != null && odometerActualValue != null)
                {
					if (OdometerActualValue > OdometerOriginalValue)
                    {
						subtract1.Enabled = true;
						subtract5.Enabled = true;
						subtract10.Enabled = true;
						reload.Enabled = true;
					}
					else
                    {
						subtract1.Enabled = false;
						subtract5.Enabled = false;
						subtract10.Enabled = false;
						reload.Enabled = false;
					}
					if (string.IsNullOrEmpty(odometerActualValue.Text))
					{
						odometerActualValue.Error = this.ParentContext.Resources.GetString(Resource.String.odometer_is_null);
					}
					else if (OdometerActualValue < OdometerOriginalValue)
					{
						odometerActualValue.Error = this.ParentContext.Resources.GetString(Resource.String.odometer_less_than_original);
					}
                    else
                    {
						odometerActualValue.Error = null;
					}
				}
			}
        }

		/// <summary>
		/// Implemented by the hosting activity; receives the reading and the flag when OK is
		/// accepted.
		/// </summary>
		public interface IOdometerDialogContext
        {
			void ConfirmOdometerValue(int odometerValue, bool isEndOdometer);
		}
	}
}
