/*
 * Shows a dialog where the user picks a fill level as a fraction from 0 to 1, displayed as a whole
 * percentage, and hands the chosen fraction to the hosting activity through its IScannedItemView
 * FillLevelEntered callback. All values sit in one Bundle that OnSaveInstanceState writes out and
 * OnCreate reads back, so a recreated dialog shows the level the user had picked rather than the
 * starting one. NewInstance checks the activity type and seeds the starting level.
 */
using Android.App;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using System;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android.Widgets;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Dialog
{
	public class EnterFillLevelDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
	{
		#region Private Constants

		private const string OkButtonTag = "BUTTON_OK";
		private const string StateKey = "EnterFillLevel_State";

		#endregion Private Constants

		private global::Android.Views.View view;
		private TextView fillLevel;
		/// <summary>
		/// Backing store for every property below, so saving and restoring the dialog's values
		/// takes a single PutBundle and GetBundle.
		/// </summary>
		private Bundle state = new Bundle();

		private string Barcode
		{
			get { return state.GetString("Barcode"); }
			set { state.PutString("Barcode", value); }
		}

		private double FillLevel
		{
			get { return state.GetDouble("FillLevel"); }
			set { state.PutDouble("FillLevel", value); }
		}

		private double OriginalFillLevel
		{
			get { return state.GetDouble("OriginalFillLevel"); }
			set { state.PutDouble("OriginalFillLevel", value); }
		}

		private bool IsFillLevelModified
		{
			get { return state.GetBoolean("IsFillLevelModified"); }
			set { state.PutBoolean("IsFillLevelModified", value); }
		}

		/// <summary>
		/// Casts the current activity on each access; NewInstance throws ArgumentException for an
		/// activity that does not implement the interface.
		/// </summary>
		protected IScannedItemView DataContext => (IScannedItemView)Activity;

		public EnterFillLevelDialog() { }

		public static EnterFillLevelDialog NewInstance(Activity context, string description, ScannedItem item)
		{
			if (!(context is IScannedItemView))
			{
				throw new ArgumentException("context must implement IScannedItemView");
			}

			var frag = new EnterFillLevelDialog();
			frag.Title = context.Resources.GetString(Resource.String.equipment_fill_level);
			// An item without a fill level starts the dialog at 1, shown as 100%.
			frag.OriginalFillLevel = item.FillLevel ?? 1;
			return frag;
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			outState.PutBundle(StateKey, state);
			base.OnSaveInstanceState(outState);
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			// On recreation the saved Bundle replaces the fresh one, bringing back the chosen
			// level and the modified flag.
			if (savedInstanceState != null)
				state = savedInstanceState.GetBundle(StateKey);

			base.OnCreate(savedInstanceState);
		}

		public override global::Android.Views.View OnCreateContentView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			view = inflater.Inflate(Resource.Layout.fragment_enter_fill_level, null);
			if (view != null)
			{
				fillLevel = view.FindViewById<TextView>(Resource.Id.tv_fillLevel);
				// Before any change the original level is shown; once the user has changed it, the
				// last chosen level is shown when the view is rebuilt.
				if (!IsFillLevelModified)
				{
					SetFillLevel(OriginalFillLevel);
				}
				else
				{
					SetFillLevel(FillLevel);
				}

				// Attached after the initial SetFillLevel so that showing the starting value is
				// not counted as a change; every later button press sets the flag because
				// SetFillLevel rewrites the text.
				fillLevel.TextChanged += (s, e) => { IsFillLevelModified = true; };

				view.FindViewById<Button>(Resource.Id.btn_level_0).Click += (s, e) =>
				{
					SetFillLevel(0);
				};
				view.FindViewById<ImageButton>(Resource.Id.btn_level_prev_level).Click += (s, e) =>
				{
					SetFillLevel(OriginalFillLevel);
				};
				view.FindViewById<Button>(Resource.Id.btn_level_100).Click += (s, e) =>
				{
					SetFillLevel(1);
				};

				view.FindViewById<Button>(Resource.Id.btn_level_small).Click += (s, e) =>
				{
					SetFillLevel(.25);
				};
				view.FindViewById<Button>(Resource.Id.btn_level_nearly_full).Click += (s, e) =>
				{
					SetFillLevel(.5);
				};
				view.FindViewById<Button>(Resource.Id.btn_level_3_4_full).Click += (s, e) =>
				{
					SetFillLevel(.75);
				};

				// Dialog buttons are added only on first creation; when rebuilt from saved state
				// this step is skipped.
				if (savedInstanceState == null)
				{
					AddButton(this.ParentContext.Resources.GetString(Resource.String.cancel_label), "CANCEL", true);

					AddButton(this.ParentContext.Resources.GetString(Resource.String.ok_label), OkButtonTag, true);
				}
			}

			// Back press or an outside touch does not close the dialog, so only the Cancel and OK
			// buttons do.
			this.Cancelable = false;

			return view;
		}

		/// <summary>
		/// Stores the fraction and shows it as a rounded percentage, e.g. .75 times 100 gives 75
		/// and the text reads 75%.
		/// </summary>
		private void SetFillLevel(double fillLevel)
		{
			FillLevel = fillLevel;
			this.fillLevel.Text = (FillLevel * 100).ToString("0") + "%";
		}

		protected override MobileDialogFragment.IMobileDialogEventListener DialogEventListener => this;

		public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
		{
			switch (buttonTag)
			{
				case OkButtonTag:
					// Reports the fraction, not the percentage; with no handler set nothing is
					// reported but the dialog still closes.
					DataContext.FillLevelEntered?.Invoke(FillLevel);
					Dismiss();
					break;

				case "CANCEL":
					Dismiss();
					break;

				// Any other tag leaves the dialog open.
				default:
					return;
			}
		}
	}
}
