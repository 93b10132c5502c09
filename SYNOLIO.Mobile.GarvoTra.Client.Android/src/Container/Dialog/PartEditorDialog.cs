/*
 * Edits one part's quantity in an alert dialog, using stepper buttons and a free-text field, and
 * reports the result through the Saved event. NewInstance stores the part's id, description,
 * planned and current quantity in the Arguments Bundle. It then inflates the editor layout as the
 * message view and wires every handler on it. The positive callback raises Saved with the id and
 * the latest Quantity.
 */
using System;
using System.Globalization;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android.Widgets;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Dialog
{
    using View = global::Android.Views.View;
    public class PartEditorDialog : MobileAlertDialogFragment
    {
        public event EventHandler<PartEditorSavedEventArgs> Saved;

        /// <summary>
        /// Each property reads and writes Arguments directly, so Arguments must be assigned before
        /// any of them is set, which NewInstance does first.
        /// </summary>
        protected int ContainerJobDetailId
        {
            get => Arguments.GetInt(nameof(ContainerJobDetailId));
            set => Arguments.PutInt(nameof(ContainerJobDetailId), value);
        }

        /// <summary>
        /// Setting the description also makes it the dialog title.
        /// </summary>
        protected string PartDescription
        {
            get => Arguments.GetString(nameof(PartDescription));
            set
            {
                Arguments.PutString(nameof(PartDescription), value);
                Title = value;
            }
        }

        protected double PlannedQuantity
        {
            get => Arguments.GetDouble(nameof(PlannedQuantity));
            set => Arguments.PutDouble(nameof(PlannedQuantity), value);
        }

        protected double Quantity
        {
            get => Arguments.GetDouble(nameof(Quantity));
            set => Arguments.PutDouble(nameof(Quantity), value);
        }
        /// <summary>
        /// Keeps the soft keyboard hidden when the dialog first appears, even though the quantity
        /// field is editable.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Dialog.Window.SetSoftInputMode(SoftInput.StateHidden);
            return base.OnCreateView(inflater, container, savedInstanceState);
        }
        /// <summary>
        /// The layout is inflated with the activity's inflater, so all the handlers below are
        /// attached here, before the dialog is shown.
        /// </summary>
        public static PartEditorDialog NewInstance(Activity context, ContainerJobDetailEntity part)
        {
            View view = context.LayoutInflater.Inflate(Resource.Layout.container_toterecords_partsbreakdown_editor, null, false);

            var partEditor = new PartEditorDialog
            {
                Arguments = new Bundle(),
            };

            partEditor.ContainerJobDetailId = part.JobDetailId;
            partEditor.PartDescription = part.ContainerTypeDescription;
            partEditor.Quantity = part.Quantity;
            partEditor.PlannedQuantity = part.PlannedQuantity;
            partEditor.MessageView = view;

            partEditor.Cancelable = true;

            // Cancelling leaves Saved unraised, so subscribers see nothing.
            partEditor.CancelCallback = () =>
            {
                // no-op
            };

            // Saved carries the current Quantity; the null-conditional invoke does nothing when no
            // handler is subscribed.
            partEditor.PositiveCallback = () =>
            {
                partEditor.Saved?.Invoke(partEditor, new PartEditorSavedEventArgs(partEditor.ContainerJobDetailId, partEditor.Quantity));
            };

            // Planned quantity is shown in the current culture, while the editable quantity is
            // written in en-US to match the parser below.
            partEditor.MessageView.FindViewById<TextView>(Resource.Id.txt_PlannedQuantity).Text = partEditor.PlannedQuantity.ToString();
            partEditor.MessageView.FindViewById<EditText>(Resource.Id.txt_Quantity).Text = partEditor.Quantity.ToString(CultureInfo.GetCultureInfo("en-US"));
            // Text parsed as en-US becomes the quantity, so "2.5" stores 2.5. Any text that does
            // not parse, including empty text, stores 0.
            partEditor.MessageView.FindViewById<EditText>(Resource.Id.txt_Quantity).TextChanged += (s, e) =>
            {
                double quantity = 0;

                if (double.TryParse(e.Text.ToString(), NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out quantity))
                {
                    partEditor.Quantity = quantity;
                }
                else
                {
                    partEditor.Quantity = 0;
                }
            };

            // Writing "0" fires the text handler, which stores 0.
            partEditor.MessageView.FindViewById<Button>(Resource.Id.btn_Clear).Click += (s, e) =>
            {
                partEditor.MessageView.FindViewById<EditText>(Resource.Id.txt_Quantity).Text = "0";
            };

            // Each step button changes Quantity and then rewrites the field; that write fires the
            // text handler, which stores the same value again. No bound is applied here, so 0
            // decremented becomes -1.
            partEditor.MessageView.FindViewById<Button>(Resource.Id.btn_Decrement).Click += (s, e) =>
            {
                partEditor.Quantity--;
                partEditor.MessageView.FindViewById<EditText>(Resource.Id.txt_Quantity).Text = partEditor.Quantity.ToString(CultureInfo.GetCultureInfo("en-US"));
            };

            partEditor.MessageView.FindViewById<Button>(Resource.Id.btn_Increment).Click += (s, e) =>
            {
                partEditor.Quantity++;
                partEditor.MessageView.FindViewById<EditText>(Resource.Id.txt_Quantity).Text = partEditor.Quantity.ToString(CultureInfo.GetCultureInfo("en-US"));
            };

            partEditor.MessageView.FindViewById<Button>(Resource.Id.btn_Plus2).Click += (s, e) =>
            {
                partEditor.Quantity += 2;
                partEditor.MessageView.FindViewById<EditText>(Resource.Id.txt_Quantity).Text = partEditor.Quantity.ToString(CultureInfo.GetCultureInfo("en-US"));
            };

            partEditor.MessageView.FindViewById<Button>(Resource.Id.btn_Plus5).Click += (s, e) =>
            {
                partEditor.Quantity += 5;
                partEditor.MessageView.FindViewById<EditText>(Resource.Id.txt_Quantity).Text = partEditor.Quantity.ToString(CultureInfo.GetCultureInfo("en-US"));
            };

            partEditor.MessageView.FindViewById<Button>(Resource.Id.btn_Plus10).Click += (s, e) =>
            {
                partEditor.Quantity += 10;
                partEditor.MessageView.FindViewById<EditText>(Resource.Id.txt_Quantity).Text = partEditor.Quantity.ToString(CultureInfo.GetCultureInfo("en-US"));
            };

            return partEditor;
        }

        public PartEditorDialog()
        {
        }

        /// <summary>
        /// Carries the id and the saved quantity; the int id from the dialog is stored as a double.
        /// </summary>
        public class PartEditorSavedEventArgs : EventArgs
        {
            public double ContainerJobDetailId { get; private set; }
            public double Quantity { get; private set; }

            public PartEditorSavedEventArgs(double containerJobDetailId, double quantity)
            {
                this.ContainerJobDetailId = containerJobDetailId;
                this.Quantity = quantity;
            }
        }
    }
}
