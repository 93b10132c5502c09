/*
 * Shows a read-only preview of a docket's printer lines, with Print and Cancel buttons.
 * NewInstance sorts the lines by line number and stores their text and their size as two parallel
 * arrays in a Bundle, which survives recreation through OnSaveInstanceState and OnCreate.
 * OnCreateContentView rebuilds one full-width row per line, styled by its size. Print calls back
 * to the hosting activity through IJobPrintPreviewDialogContext and then dismisses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Client.Android.Widgets;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Collection.Fragments
{
    public class JobPrintPreviewDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
    {
        #region Interface

        /// <summary>
        /// Host activities must implement this; NewInstance rejects any other activity with
        /// ArgumentException.
        /// </summary>
        public interface IJobPrintPreviewDialogContext
        {
            void PrintSelectedJob();
        }

        #endregion

        #region Constants

        private const string StateKey = "JobPrintPreview_State";
        private const string CancelButtonTag = "BUTTON_CANCEL";
        private const string PrintButtonTag = "BUTTON_PRINT";

        #endregion

        /// <summary>
        /// Holds LineText and LineTextSize; OnCreate swaps in the saved copy after recreation.
        /// </summary>
        private Bundle state = new Bundle();

        public JobPrintPreviewDialog() : base()
        {
        }

        protected IJobPrintPreviewDialogContext JobPrintPreviewDialogContext => (IJobPrintPreviewDialogContext)ParentContext;

        protected string[] LineText
        {
            get { return state.GetStringArray("LineText"); }
            set { state.PutStringArray("LineText", value); }
        }

        /// <summary>
        /// Sizes are stored as ints because a Bundle cannot hold the enum; OnCreateContentView
        /// casts them back to PrintTextSizeEnum.
        /// </summary>
        protected int[] LineTextSize
        {
            get { return state.GetIntArray("LineTextSize"); }
            set { state.PutIntArray("LineTextSize", value); }
        }

        public static JobPrintPreviewDialog NewInstance(Activity context, List<PrinterLine> request)
        {
            if (!(context is IJobPrintPreviewDialogContext))
            {
                throw new ArgumentException("context must implement IJobPrintPreviewDialogContext");
            }

            var dialog = new JobPrintPreviewDialog();
            dialog.Title = context.Resources.GetString(Resource.String.ShowDocket);
            // Both arrays are sorted with the same stable OrderBy, so index i refers to the same
            // line in each, e.g. lines numbered 3, 1, 2 end up in the order 1, 2, 3 in both
            // arrays.
            dialog.LineText = request.OrderBy(x => x.LineNumber).Select(x => x.TextToPrint).ToArray();
            dialog.LineTextSize = request.OrderBy(x => x.LineNumber).Select(x => (int)x.TextSize).ToArray();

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

        public override global::Android.Views.View OnCreateContentView(global::Android.Views.LayoutInflater inflater, global::Android.Views.ViewGroup container, global::Android.OS.Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.previewprintdialog, null, false);
            var printRootLinearLayout = view.FindViewById<LinearLayout>(Resource.Id.previewprintdialog_sv_root);
            // Clears whatever the layout contains before adding one row per stored line.
            printRootLinearLayout.RemoveAllViews();
            // Walks LineText and reads LineTextSize at the same index, which relies on the two
            // arrays having matching lengths.
            for (int i = 0; i < LineText.Count(); i++)
            {
                printRootLinearLayout.AddView(GetRow(LineText[i], (PrintTextSizeEnum)LineTextSize[i]));
            }

            // Buttons
            if (savedInstanceState == null)
            {
                // Cancel and Print are added only on first creation, not when the dialog is
                // rebuilt from saved state.
                AddButton(ParentContext.Resources.GetString(Resource.String.CompleteLoad_Cancel), CancelButtonTag, true);
                AddButton(ParentContext.Resources.GetString(Resource.String.Print), PrintButtonTag, true);
            }

            // Not cancelable, so the dialog closes only through the Cancel or Print button.
            Cancelable = false;

            return view;
        }

        protected override MobileDialogFragment.IMobileDialogEventListener DialogEventListener => this;

        public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
        {
            switch (buttonTag)
            {
                // Print first asks the host activity to print, then closes the preview.
                case PrintButtonTag:
                    JobPrintPreviewDialogContext.PrintSelectedJob();
                    Dismiss();
                    break;
                case CancelButtonTag:
                    Dismiss();
                    break;
                default:
                    break;
            }
        }

        private void OnDeleteClick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Wraps one text view in its own horizontal row, giving one row per printer line.
        /// </summary>
        private LinearLayout GetRow(string text, PrintTextSizeEnum textSize)
        {
            var rowLayout = GetRowLayout();
            rowLayout.AddView(GetTextView(text, textSize));
            return rowLayout;
        }

        private LinearLayout GetRowLayout()
        {
            var layout = new LinearLayout(ParentContext)
            {
                LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent),
                Orientation = Orientation.Horizontal
            };
            return layout;
        }

        private TextView GetTextView(string text, PrintTextSizeEnum printSize)
        {
            var textView = new TextView(ParentContext);
            // A zero width with weight 1 lets the text fill the whole width of its row.
            textView.LayoutParameters = new LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.WrapContent, 1);
            textView.SetPadding(4, 0, 4, 0);
            textView.Text = text;
            // Medium and Size30px map to their own styles; every other size value falls back to
            // the 36px style.
            switch (printSize)
            {
                case PrintTextSizeEnum.Medium:
                    textView.SetTextAppearance(ParentContext, Resource.Style.TextView_Medium);
                    break;
                case PrintTextSizeEnum.Size30px:
                    textView.SetTextAppearance(ParentContext, Resource.Style.TextView_30px);
                    break;
                default:
                    textView.SetTextAppearance(ParentContext, Resource.Style.TextView_36px);
                    break;
            }

            return textView;
        }
    }
}
