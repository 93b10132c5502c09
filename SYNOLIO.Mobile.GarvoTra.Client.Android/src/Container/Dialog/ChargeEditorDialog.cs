/*
 * Edits the actual quantity of one job charge and reports it to the host. Every field lives in one
 * Bundle behind property accessors, so saving that bundle in OnSaveInstanceState and restoring it
 * in OnCreate carries all values across recreation. NewInstance seeds the bundle from the entity,
 * and OnCreateContentView shows the values and keeps ActualQuantity in step with the edit box. The
 * OK button parses ActualQuantity and calls UpdateJobCharge on the parent context, passing null
 * when the text is empty or cannot be parsed.
 */
using System;
using System.Globalization;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android.Widgets;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Resource = PELROBEX.Mobile.Android.Resource;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Dialog
{
    using View = global::Android.Views.View;
    public class ChargeEditorDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
    {
        public new interface IEditJobChargeContext
        {
            void UpdateJobCharge(int jobChargeId, decimal? quantity);

        }
        const string OkButtonTag = "BUTTON_OK";
        const string StateKey = "JobChargeEditor_State";

        protected IEditJobChargeContext EditJobChargeContext => (IEditJobChargeContext)base.ParentContext;

        View view;

        /// <summary>
        /// This bundle is the backing store for every property below. A key that was never written
        /// reads back as the Bundle default: 0, false or null.
        /// </summary>
        private Bundle state = new Bundle();

        protected int JobChargeId
        {
            get { return state.GetInt("JobChargeId"); }
            set { state.PutInt("JobChargeId", value); }
        }

        protected string Name
        {
            get { return state.GetString("Name"); }
            set { state.PutString("Name", value); }
        }

        protected string UOM
        {
            get { return state.GetString("UOM"); }
            set { state.PutString("UOM", value); }
        }

        protected bool IsExpected
        {
            get { return state.GetBoolean("IsExpected"); }
            set { state.PutBoolean("IsExpected", value); }
        }

        protected string ExpectedQuantity
        {
            get { return state.GetString("ExpectedQuantity"); }
            set { state.PutString("ExpectedQuantity", value); }
        }

        protected string ActualQuantity
        {
            get { return state.GetString("ActualQuantity"); }
            set { state.PutString("ActualQuantity", value); }
        }

        public ChargeEditorDialog() {
        }

        public static ChargeEditorDialog NewInstance(Activity context, JobChargeEntity charge)
        {
            if(!(context is IEditJobChargeContext))
            {
                throw new System.ArgumentException("context must implement IEditJobChargeContext");
            }

            var dialog = new ChargeEditorDialog();

            dialog.Title = context.Resources.GetString(Resource.String.editchargescan);

            dialog.JobChargeId = charge.JobChargeId;
            dialog.Name = charge.Name;
            dialog.UOM = charge.UOMName;
            dialog.IsExpected = charge.IsExpected;
            // The expected quantity is only displayed, so it keeps the current culture's format.
            dialog.ExpectedQuantity = charge.ExpectedQuantity.ToString();
            // When no actual quantity is recorded, the expected one is offered as the starting
            // value. Both are formatted en-US so the later en-US parse reads them back; for
            // example, 2.5 becomes "2.5" rather than a comma form.
            dialog.ActualQuantity = (charge.ActualQuantity.HasValue ? charge.ActualQuantity.Value.ToString(CultureInfo.GetCultureInfo("en-US")) : charge.ExpectedQuantity.ToString(CultureInfo.GetCultureInfo("en-US")));

            return dialog;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutBundle(StateKey, state);
            base.OnSaveInstanceState(outState);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            if (savedInstanceState != null)
            {
                state = savedInstanceState.GetBundle(StateKey);
            }

            base.OnCreate(savedInstanceState);
        }

        public override void OnPause()
        {
            base.OnPause();
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        public override View OnCreateContentView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.DialogEditCharge, null, false);
            view.FindViewById<TextView>(Resource.Id.JobChargeNameEditText).Text = Name;
            view.FindViewById<TextView>(Resource.Id.JobChargeUOMEditText).Text = UOM;
            view.FindViewById<TextView>(Resource.Id.JobChargeExpectedQuantityEditText).Text = ExpectedQuantity;

            var chargeExpectedText = view.FindViewById<TextView>(Resource.Id.chargeExpectedText);
            if (IsExpected)
            {
                chargeExpectedText.Text = ParentContext.Resources.GetString(Resource.String.expected);
            }
            else
            {
                chargeExpectedText.Text = ParentContext.Resources.GetString(Resource.String.charge);
            }

            var editText = view.FindViewById<EditText>(Resource.Id.JobChargeActualQuantityEditText);
            editText.Text = ActualQuantity;
            editText.TextChanged += (s, e) =>
            {
                // Each change is parsed en-US with NumberStyles.Any, which accepts group
                // separators and a currency sign. A valid entry is stored in normalized form:
                // "$1,234.5" is kept as "1234.5" while the box keeps the typed text.
                if (e.Text.ToString() != string.Empty)
                {
                    decimal result = 0;
                    if (Decimal.TryParse(e.Text.ToString(), NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out result))
                    {
                        ActualQuantity = result.ToString(CultureInfo.GetCultureInfo("en-US"));
                    }
                    else
                    {
                        // Text that cannot be parsed is undone by putting back the last valid
                        // value. That assignment raises TextChanged again, which then parses
                        // successfully and leaves ActualQuantity unchanged.
                        editText.Text = ActualQuantity;
                    }
                }
                else
                {
                    // Clearing the box is allowed and leaves ActualQuantity empty, which OK later
                    // reports as null.
                    ActualQuantity = string.Empty;
                }
            };

            // The OK button is added only on first creation, not when the dialog is rebuilt from
            // saved state.
            if (savedInstanceState == null)
            {
                this.AddButton(ParentContext.Resources.GetString(Resource.String.OK), OkButtonTag);
            }

            Cancelable = true;

            return view;
        }

        protected override MobileDialogFragment.IMobileDialogEventListener DialogEventListener
        {
            get { return this; }
        }

        public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
        {
            switch (buttonTag)
            {
                case OkButtonTag:
                    decimal result = 0;
                    // An empty string fails this parse, so a cleared box sends null rather than
                    // zero.
                    if (Decimal.TryParse(ActualQuantity, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out result))
                    {
                        EditJobChargeContext.UpdateJobCharge(JobChargeId, result);
                    }
                    else
                    {
                        EditJobChargeContext.UpdateJobCharge(JobChargeId, null);
                    }
                    // The keyboard is hidden before Dismiss, while the dialog's view and its
                    // window token still exist.
                    HideSoftInput(view);
                    Dismiss();
                    break;

                default:
                    break;
            }
        }

        private void HideSoftInput(View view) {
            // This acts only when a view inside the dialog holds focus, which is when a keyboard
            // may be showing. The input method manager is taken from the dialog's owning activity.
            if (view.FindFocus() != null) { 
                var imm = (global::Android.Views.InputMethods.InputMethodManager)Dialog.OwnerActivity.GetSystemService(Context.InputMethodService); 
                imm.HideSoftInputFromWindow(view.WindowToken, global::Android.Views.InputMethods.HideSoftInputFlags.None);
            }
        }

        void OnDeleteClick(object sender, EventArgs e)
        {
        }
    }
}
