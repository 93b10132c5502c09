/*
 * Lets the user set an item's weight by typing, by stepping it with plus and minus buttons, or by
 * restoring the original, and passes the result as a decimal to WeightEntered. Its values live in
 * a private Bundle as en-US one-decimal strings. OriginalWeight is fixed at creation, Weight
 * follows the last parsable text, and IsWeightModified records that the text has changed. The
 * TextChanged handler is what updates Weight and the buttons' enabled state. Add, Subtract and
 * restore only set the text and rely on that handler.
 */
using Android.App;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android.Widgets;
using System;
using System.Globalization;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Fragments
{
	public class EnterWeightDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
	{
		public EnterWeightDialog() { }

		public static EnterWeightDialog NewInstance(Activity context, string description, ScannedItem item)
		{
			if(context is not IScannedItemView)
				throw new ArgumentException("context must implement IScannedItemView");

			var dialog = new EnterWeightDialog();

			dialog.Title = context.Resources.GetString(Resource.String.enter_weight);
			// This 0–100000 range bounds the input filter, the plus and minus enabling, and the
			// steps in Add and Subtract.
			dialog.MinValue = 0;
			dialog.MaxValue = 100000;
			// Formatted to one decimal with en-US, matching the later parsing;
			// e.g. 12.5 becomes "12.5".
			dialog.OriginalWeight = item.Weight.ToString("0.0", CultureInfo.GetCultureInfo("en-US"));
			dialog.Description = description;

			return dialog;
		}

		private const string OkButtonTag = "BUTTON_OK";
		private const string StateKey = "EnterWeight_State";
		private Bundle state = new Bundle();
		private global::Android.Views.View view;
		private EditText weight;
		private ImageButton plus1;
		private ImageButton minus1;
		private string Description { get { return state.GetString("Description"); } set { state.PutString("Description", value); } }
		private string Weight { get { return state.GetString("Weight"); } set { state.PutString("Weight", value); } }
		private string OriginalWeight { get { return state.GetString("OriginalWeight"); } set { state.PutString("OriginalWeight", value); } }
		private int MaxValue { get { return state.GetInt("MaxValue"); } set { state.PutInt("MaxValue", value); } }
		private int MinValue { get { return state.GetInt("MinValue"); } set { state.PutInt("MinValue", value); } }
		/// <summary>
		/// Reads false when the key is missing, so a new dialog starts from the original weight.
		/// </summary>
		private bool IsWeightModified { get { return state.GetBoolean("IsWeightModified"); } set { state.PutBoolean("IsWeightModified", value); } }

		protected IScannedItemView DataContext { get { return (IScannedItemView)Activity; } }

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

		public override global::Android.Views.View OnCreateContentView(global::Android.Views.LayoutInflater inflater, global::Android.Views.ViewGroup container, Bundle savedInstanceState)
		{
			view = inflater.Inflate(Resource.Layout.enter_weight, null);

			if (view != null)
			{
				view.FindViewById<TextView>(Resource.Id.enter_weight_description).Text = string.Format(ParentContext.Resources.GetString(Resource.String.field_formatter), Description);

				plus1 = view.FindViewById<ImageButton>(Resource.Id.enter_weight_plus_1);
				var restore = view.FindViewById<ImageButton>(Resource.Id.enter_weight_restore_original);
				minus1 = view.FindViewById<ImageButton>(Resource.Id.enter_weight_minus_1);

				weight = view.FindViewById<EditText>(Resource.Id.enter_weight_edit_text);

				if (weight != null)
				{
					// Runs on first creation, and after recreation only if the user never edited.
					// The handler is attached afterwards, so this assignment does not itself mark
					// the weight as modified.
					if (!IsWeightModified)
					{
						Weight = OriginalWeight;
						weight.Text = OriginalWeight;
					}

					weight.SetFilters(new IInputFilter[] { new MaxValueDecimalDigitsInputFilter(MinValue, MaxValue, 1) });

					weight.TextChanged += (s, e) =>
					{
						// Every change counts, including text set by plus, minus and restore, so a
						// later recreation keeps the current text instead of the original.
						IsWeightModified = true;
						if (e.Text.ToString() != string.Empty)
						{
							decimal decimalValue = 0;

							// Parsed with en-US and reformatted to one decimal: typing "12.34"
							// stores Weight "12.3".
							bool parsed = decimal.TryParse(e.Text.ToString(), NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out decimalValue);

							// Text that does not parse is replaced by the last good Weight, which
							// fires this handler again with parsable text.
							if (parsed)
							{
								Weight = decimalValue.ToString("0.0", CultureInfo.GetCultureInfo("en-US"));

								// Reaching either bound disables the matching step button:
								// 100000.0 disables plus and 0.0 disables minus.
								if (decimalValue >= MaxValue)
									plus1.Enabled = false;
								else
									plus1.Enabled = true;

								if (decimalValue <= MinValue)
									minus1.Enabled = false;
								else
									minus1.Enabled = true;
							}
							else
								weight.Text = Weight;
						}
						else
						{
							// A cleared field is reset to "0.0". That fires the handler again and
							// stores Weight "0.0".
							weight.Text = "0.0";
							minus1.Enabled = false;
							plus1.Enabled = true;
						}
					};
				}

				plus1.Click += (s, e) => Add(1);

				minus1.Click += (s, e) => Subtract(1);

				// Restore only sets the text; the handler then updates Weight, and
				// IsWeightModified stays true.
				restore.Click += (s, e) => weight.Text = OriginalWeight;
			}

			if (savedInstanceState == null)
			{
				AddButton(ParentContext.Resources.GetString(Resource.String.CancelText), "CANCEL", true);
				AddButton(ParentContext.Resources.GetString(Resource.String.SaveText), OkButtonTag, true);
			}

			this.Cancelable = false;

			return view;
		}

		protected override IMobileDialogEventListener DialogEventListener
		{
			get { return this; }
		}

		public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
		{
			if (buttonTag == OkButtonTag)
			{
				// Falls back to "0.0" when Weight is empty. Because Weight keeps the last parsed
				// value, unparsable text is never what gets submitted.
				string w = "0.0";

				if (!string.IsNullOrWhiteSpace(Weight))
				{
					w = Weight;
				}

				// Parsed with en-US, like the parsing elsewhere.
				DataContext.WeightEntered?.Invoke(decimal.Parse(w, CultureInfo.GetCultureInfo("en-US")));

				HideKeyboard(view);

				Dismiss();
			}
			else if (buttonTag == "CANCEL")
			{
				HideKeyboard(view);

				Dismiss();
			}
		}

		private void HideKeyboard(global::Android.Views.View view)
		{
			if (view.FindFocus() != null)
			{
				InputMethodManager inputMethodManager = (InputMethodManager)Activity.GetSystemService(global::Android.Content.Context.InputMethodService);

				inputMethodManager.HideSoftInputFromWindow(view.WindowToken, 0);
			}
		}

		/// <summary>
		/// Steps from the stored Weight, not the raw text. Going past MaxValue rewrites the current
		/// Weight, so "99999.5" plus 1 stays "99999.5", while "12.5" becomes "13.5".
		/// </summary>
		private void Add(decimal amount)
		{
			decimal decimalValue = 0;

			bool parsed = decimal.TryParse(Weight, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out decimalValue);

			if (parsed)
			{
				decimalValue = decimal.Add(decimalValue, amount);

				if (decimalValue > MaxValue)
					weight.Text = Weight;
				else
					weight.Text = decimalValue.ToString("0.0", CultureInfo.GetCultureInfo("en-US"));
			}
		}

		/// <summary>
		/// The mirror of Add: a result below MinValue keeps the current value, so "0.5" minus 1
		/// stays "0.5", while "3.0" becomes "2.0".
		/// </summary>
		private void Subtract(decimal amount)
		{
			decimal decimalValue = 0;

			bool parsed = decimal.TryParse(Weight, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out decimalValue);

			if (parsed)
			{
				decimalValue = decimal.Subtract(decimalValue, amount);

				if (decimalValue < MinValue)
					weight.Text = Weight;
				else
					weight.Text = decimalValue.ToString("0.0", CultureInfo.GetCultureInfo("en-US"));
			}
		}
	}
}
