/*
 * Takes a hand-typed barcode, checks it on every keystroke, and passes a valid one to the
 * activity's BarcodeEntered callback. NewInstance copies the job's existing barcodes
 * (lower-cased), its site scan code, an expected length and a description into a private Bundle.
 * OnSaveInstanceState and OnCreate carry that Bundle across recreation. The TextChanged handler
 * sets or clears the EditText's Error, and DialogButtonClicked treats that Error as the validity
 * flag: OK submits only while it is null.
 */
using Android.App;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android.Widgets;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Fragments
{
	public class EnterBarcodeDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
	{
		public EnterBarcodeDialog() { }

		/// <summary>
		/// An expectedBarcodeLength of 0 or less turns off the length check, and the hint then
		/// shows no length.
		/// </summary>
		public static EnterBarcodeDialog NewInstance(Activity context, RouteJobEntity job, int expectedBarcodeLength, string description)
		{
			if (context is not IScannedItemView)
				throw new ArgumentException("context must implement IScannedItemView");

			var dialog = new EnterBarcodeDialog();

			dialog.Title = context.Resources.GetString(SYNOLIO.Mobile.GarvoTra.Client.Android.Resource.String.enter_barcode);
			// Stored lower-cased because the duplicate check lower-cases the typed text, making it
			// case-insensitive: an existing "AB12" blocks a typed "ab12".
			dialog.Barcodes = job.ScannedItems.Select(x => x.Barcode.ToLower()).ToArray();
			dialog.SiteScanCode = job.SiteScanCode;
			dialog.ExpectedBarcodeLength = expectedBarcodeLength;
			dialog.Description = description;

			return dialog;
		}

		private const string OkButtonTag = "BUTTON_OK";
		private const string StateKey = "EnterBarcode_State";
		private Bundle state = new Bundle();
		private global::Android.Views.View view;
		private EditText barcode;
		private string[] Barcodes { get { return state.GetStringArray("Barcodes"); } set { state.PutStringArray("Barcodes", value); } }
		private string SiteScanCode { get { return state.GetString("SiteScanCode"); } set { state.PutString("SiteScanCode", value); } }
		/// <summary>
		/// A missing key reads back as 0 from the Bundle, which the checks below treat as no length
		/// rule.
		/// </summary>
		private int ExpectedBarcodeLength { get { return state.GetInt("ExpectedBarcodeLength"); } set { state.PutInt("ExpectedBarcodeLength", value); } }
		private string Description { get { return state.GetString("Description"); } set { state.PutString("Description", value); } }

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
			view = inflater.Inflate(Resource.Layout.enter_barcode, null);

			if (view != null)
			{
				view.FindViewById<TextView>(Resource.Id.enter_barcode_description).Text = string.Format(ParentContext.Resources.GetString(Resource.String.field_formatter), Description);

				barcode = view.FindViewById<EditText>(Resource.Id.enter_barcode_edit_text);
				barcode.RequestFocus();

				if (ExpectedBarcodeLength > 0)
				{
					barcode.Hint = string.Format(ParentContext.Resources.GetString(Resource.String.enter_formatted_barcode), ExpectedBarcodeLength);
				}
				else
				{
					barcode.Hint = ParentContext.Resources.GetString(Resource.String.enter_barcode);
				}

				if (barcode != null)
				{
					// The checks run in a fixed order and the first failure sets the error:
					// duplicate, length, prefix, then characters. For example, with length 8 and
					// site code "ab", typing "ab12" shows the length error, and "xy123456" passes
					// length but fails the prefix. The prefix test trims the site code and
					// compares both sides lower-cased.
					barcode.TextChanged += (s, e) =>
					{
						string value = e.Text.ToString();

						if (!string.IsNullOrWhiteSpace(value))
						{
							if (Barcodes.Contains(value.ToLower()))
								barcode.Error = ParentContext.Resources.GetString(Resource.String.duplicate_barcode);
							else if (ExpectedBarcodeLength > 0 && value.Length != ExpectedBarcodeLength)
								barcode.Error = string.Format(ParentContext.Resources.GetString(Resource.String.wrong_barcode_length), ExpectedBarcodeLength);
							else if (!string.IsNullOrEmpty(SiteScanCode) && !value.ToLower().StartsWith(SiteScanCode.Trim().ToLower()))
								barcode.Error = ParentContext.Resources.GetString(Resource.String.wrong_barcode_prefix);
							else if (!IsAlphaNumeric(value))
								barcode.Error = ParentContext.Resources.GetString(Resource.String.barcode_alpha_numeric_error);
							else
								barcode.Error = null;
						}
						else
						{
							// Empty or whitespace-only text gets the required-field error, so OK
							// stays blocked after the field is cleared.
							barcode.Error = ParentContext.Resources.GetString(Resource.String.required_field);
						}
					};

				}
			}

			// Buttons are added only on first creation, so recreation does not add them again
			// here.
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
				// The TextChanged handler never runs for a field never typed in, so a blank field
				// gets the required-field error here.
				if (string.IsNullOrWhiteSpace(barcode.Text))
					barcode.Error = ParentContext.Resources.GetString(Resource.String.required_field);
				// Any error left on the field keeps the dialog open with that message showing.
				if (barcode.Error == null)
				{
					// If no BarcodeEntered handler is set, nothing is delivered but the dialog
					// still closes. The text is passed as typed, not lower-cased.
					DataContext.BarcodeEntered?.Invoke(barcode.Text);

					HideKeyboard(view);

					Dismiss();
				}
			}
			else if (buttonTag == "CANCEL")
			{
				HideKeyboard(view);

				Dismiss();
			}
		}

		/// <summary>
		/// The soft keyboard is hidden only when some view in the dialog content still holds focus,
		/// using that content view's window token.
		/// </summary>
		private void HideKeyboard(global::Android.Views.View view)
		{
			if (view.FindFocus() != null)
			{
				InputMethodManager inputMethodManager = (InputMethodManager)Activity.GetSystemService(global::Android.Content.Context.InputMethodService);

				inputMethodManager.HideSoftInputFromWindow(view.WindowToken, 0);
			}
		}

		/// <summary>
		/// The pattern matches any character outside ASCII letters and digits, so no match means
		/// the text is acceptable. "AB12" passes, while "AB-12" and accented letters fail.
		/// </summary>
		private bool IsAlphaNumeric(string text)
		{
			var r = new Regex("[^a-zA-Z0-9]");
			return !r.IsMatch(text);
		}

	}
}
