/*
 * Shows a non-cancelable confirm or notice dialog whose texts and cancel-button flag live in a
 * Bundle, so they survive recreation. The bundle is saved under one key in OnSaveInstanceState and
 * restored in OnCreate before the view is built. OnCreateContentView fills the layout from the
 * bundle and keeps the layout's own button labels when no text is set. ShowDialog shows the dialog
 * once and returns a task that OK completes with true and Cancel completes with false.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using SYNOLIO.Mobile.Client.Android.Widgets;
using GarvoTra.Client.Android;
using System.Threading.Tasks;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog
{
    using FragmentManager = global::AndroidX.Fragment.App.FragmentManager;
    using View = global::Android.Views.View;
    public class CustomConfirmDialog : MobileDialogFragment
    {
        protected Button btnCancel;
        protected Button btnOk;
        protected TextView btnNote;
        protected TaskCompletionSource<bool> TaskCompletionSource { get; set; }
        private const string StateKey = "CustomConfirmDialog_State";
        /// <summary>
        /// Backing store for every public text and flag property; OnCreate replaces it with the
        /// saved bundle when there is one.
        /// </summary>
        protected Bundle State = new Bundle();

        public string HeaderMessage
        {
            get => State.GetString(nameof(HeaderMessage));
            set => State.PutString(nameof(HeaderMessage), value);
        }

        public string HeaderTitle
        {
            get => State.GetString(nameof(HeaderTitle));
            set => State.PutString(nameof(HeaderTitle), value);
        }

        public string OkButtonText
        {
            get => State.GetString(nameof(OkButtonText));
            set => State.PutString(nameof(OkButtonText), value);
        }

        public string CancelButtonText
        {
            get => State.GetString(nameof(CancelButtonText));
            set => State.PutString(nameof(CancelButtonText), value);
        }

        public string NoteText
        {
            get => State.GetString(nameof(NoteText));
            set => State.PutString(nameof(NoteText), value);
        }
       
        /// <summary>
        /// GetBoolean yields false for an absent key, so the cancel button stays hidden unless this
        /// is set.
        /// </summary>
        public bool NeedCancelButton
        {
            get => State.GetBoolean(nameof(NeedCancelButton));
            set => State.PutBoolean(nameof(NeedCancelButton), value);
        }

        /// <summary>
        /// Only the title, message and cancel flag are set here; the button texts and note stay
        /// unset unless assigned before the view is created.
        /// </summary>
        public static CustomConfirmDialog NewInstance(string headerTitle, string headerBody, bool needCancelButton = false)
        {
            var dialog = new CustomConfirmDialog();

            dialog.SetStyle(
                    (int)global::Android.App.DialogFragmentStyle.NoTitle,
                    Resource.Style.DialogTheme);

            dialog.Cancelable = false;
            dialog.HeaderMessage = headerBody;
            dialog.HeaderTitle = headerTitle;
            dialog.NeedCancelButton = needCancelButton;

            return dialog;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutBundle(StateKey, State);
            base.OnSaveInstanceState(outState);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            // Runs before base.OnCreate and before the view is built, so the properties read
            // restored values.
            if (savedInstanceState != null)
            {
                State = savedInstanceState.GetBundle(StateKey);
            }

            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateContentView(LayoutInflater inflater, ViewGroup container,
                global::Android.OS.Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.dialog_confirm, null);
            Dialog.SetCanceledOnTouchOutside(false);
            Dialog.Window.SetBackgroundDrawableResource(Resource.Drawable.dialogBorder);

            // The title goes into the routeVisitConfirmationText view and the message into the
            // dialogTitle view.
            view.FindViewById<global::Android.Widget.TextView>(Resource.Id.routeVisitConfirmationText).Text = HeaderTitle;
            view.FindViewById<global::Android.Widget.TextView>(Resource.Id.dialogTitle).Text = HeaderMessage;

            this.btnOk = view.FindViewById<Button>(Resource.Id.confirmButton);
            btnOk.Click += (s, e) => OnOkClicked();
            // Example: a null or blank OkButtonText keeps the label from the layout, while
            // "Proceed" replaces it.
            this.btnOk.Text = string.IsNullOrWhiteSpace(OkButtonText) ? btnOk.Text : OkButtonText;

            this.btnCancel = view.FindViewById<Button>(Resource.Id.cancelButton);
            btnCancel.Text = string.IsNullOrWhiteSpace(CancelButtonText) ? btnCancel.Text : CancelButtonText;
            // Invisible keeps the cancel button's space in the layout, unlike the Gone used for
            // the note.
            btnCancel.Visibility = NeedCancelButton ? ViewStates.Visible : ViewStates.Invisible;
            btnCancel.Click += (s, e) => OnCancelClicked();

            this.btnNote = view.FindViewById<TextView>(Resource.Id.dialogNote);
            // With no note text the note view takes no space at all.
            btnNote.Visibility = string.IsNullOrWhiteSpace(NoteText) ? ViewStates.Gone : ViewStates.Visible;
            btnNote.Text = NoteText;

            return view;
        }

        protected virtual void OnOkClicked()
        {
            // Sets no result if ShowDialog was not used, since the task is only created there.
            this.TaskCompletionSource?.TrySetResult(true);
            this.Dismiss();
        }

        protected virtual void OnCancelClicked()
        {
            // TrySetResult ignores a second completion, so a late click cannot throw.
            this.TaskCompletionSource?.TrySetResult(false);
            this.Dismiss();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
        }

        public Task<bool> ShowDialog(FragmentManager supportFragmentManager)
        {
            // Later calls return the same task and do not show the dialog again.
            if (this.TaskCompletionSource == null)
            {
                this.TaskCompletionSource = new TaskCompletionSource<bool>();
                base.Show(supportFragmentManager, nameof(CustomConfirmDialog));
            }

            return this.TaskCompletionSource.Task;
        }
    }
}
