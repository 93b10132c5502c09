/*
 * Lets the user pick one reason from a list and set an apply-to-all flag. ReasonListAdapter draws
 * each reason with a marker that is visible only on its SelectedReason, and a row tap moves that
 * selection. On confirm, ReasonSelectionDialog copies the adapter's selection into its own
 * SelectedReason and completes the ShowDialog task with true. On cancel it clears the selection
 * and completes with false. Reasons are stored through the base class's GetState and SaveState,
 * and the title is shown as the dialog message.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android.Widgets;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog
{
    using View = global::Android.Views.View;
    public class ReasonListAdapter : BaseAdapter<ReasonEntity>
    {
        Context context;
        /// <summary>
        /// AddRange copies the caller's elements into this list, so later changes to the caller's
        /// list do not reach the adapter.
        /// </summary>
        List<ReasonEntity> items = new List<ReasonEntity>();

        public ReasonListAdapter(List<ReasonEntity> reason, Context context)
        {
            items.AddRange(reason);
            this.context = context;
        }

        /// <summary>
        /// Compared with each row's item using == to decide which row shows the marker.
        /// </summary>
        public ReasonEntity SelectedReason { get; set; }

        public override ReasonEntity this[int position]
        {
            get
            {
                return items[position];
            }
        }
        
        public override int Count => items.Count;

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            // An exception while binding a row is swallowed, and the view is returned as it
            // stands, possibly only partly filled.
            try
            {
                // Recycled rows are reused; a layout is inflated only when no view is passed in.
                if (view == null)
                {
                    LayoutInflater inflater = LayoutInflater.From(context);
                    view = inflater.Inflate(Resource.Layout.dialog_reasonselection_row, null, false);
                }

                TextView titleView = view.FindViewById<TextView>(Resource.Id.Dialog_Row_TextView_DescriptionValue);
                titleView.Text = this[position].Description;

                TextView imgCheck = view.FindViewById<TextView>(Resource.Id.Dialog_Row_TextView_Selected);
                // Invisible rather than Gone keeps the marker's space, so the text does not shift
                // when the selection moves.
                imgCheck.Visibility = SelectedReason == this[position] ? ViewStates.Visible : ViewStates.Invisible;

                // The handler reads the row's position from the tag at click time, because a
                // recycled view is given a new position on each bind.
                view.Tag = position;
                view.Click += (sender, e) =>
                 {
                     SelectedReason = this[(int)(sender as View).Tag];
                     // Redraws all rows so the marker moves from the old selection to the new one.
                     NotifyDataSetChanged();
                 };
            }
            catch (Exception)
            {
            }
            return view;
        }
    }

    public class ReasonSelectionDialog : MobileDialogFragment
    {
        /// <summary>
        /// Created by the first ShowDialog call; the buttons complete it.
        /// </summary>
        TaskCompletionSource<bool> TaskCompletionSource { get; set; }

        private List<ReasonEntity> reasons;
        public List<ReasonEntity> Reasons
        {
            get { return GetState<List<ReasonEntity>>(nameof(Reasons), ref reasons); }
            set { SaveState(nameof(Reasons), value, ref reasons); }
        }

        /// <summary>
        /// A value set before showing is preselected in the adapter. After confirm it holds the
        /// adapter's choice, and after cancel it is null.
        /// </summary>
        public ReasonEntity SelectedReason { get; set; }
        public bool ApplyToAll { get; set; }

        public static ReasonSelectionDialog NewInstance(List<ReasonEntity> reasons, string title)
        {
            var dialog = new ReasonSelectionDialog();
            dialog.SetStyle(StyleNoTitle, Resource.Style.PalletsDialog);
            dialog.Cancelable = false;
            dialog.Reasons = reasons;
            dialog.Title = title;
            return dialog;
        }

        public override View OnCreateContentView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.dialog_reasonselection, null, false);
            Dialog.SetCanceledOnTouchOutside(false);
            Dialog.Window.SetBackgroundDrawableResource(Resource.Drawable.dialog_content_background);

            view.FindViewById<TextView>(Resource.Id.Dialog_TextView_Message).Text = Title;
            // ApplyToAll mirrors the checkbox and is left untouched on cancel.
            view.FindViewById<CheckBox>(Resource.Id.Dialog_CheckBox_ApplyToAll).CheckedChange += (s, e) => ApplyToAll = e.IsChecked;

            ListView lvReason = view.FindViewById<ListView>(Resource.Id.Dialog_ListView_Reasons);
            ReasonListAdapter adapter = new ReasonListAdapter(Reasons, Context);
            // Seeding the adapter makes a preset reason appear checked when the list first draws.
            adapter.SelectedReason = SelectedReason;
            lvReason.Adapter = adapter;

            view.FindViewById<Button>(Resource.Id.Dialog_Button_Cancel).Click += (s, e) =>
            {
                SelectedReason = null;
                TaskCompletionSource?.TrySetResult(false);
                Dismiss();
            };

            view.FindViewById<Button>(Resource.Id.Dialog_Button_Confirm).Click += (s, e) =>
            {
                // Confirm completes with true even if no row was tapped; SelectedReason then keeps
                // the preset value, which may be null.
                SelectedReason = (lvReason.Adapter as ReasonListAdapter).SelectedReason;
                TaskCompletionSource?.TrySetResult(true);
                Dismiss();
            };

            return view;
        }

        /// <summary>
        /// Shows the fragment once; repeated calls return the same task.
        /// </summary>
        public Task<bool> ShowDialog(AndroidX.Fragment.App.FragmentManager supportFragmentManager)
        {
            if (TaskCompletionSource == null)
            {
                TaskCompletionSource = new TaskCompletionSource<bool>();
                Show(supportFragmentManager, "ConfirmRouteVisitDialog");
            }
            return TaskCompletionSource.Task;
        }
    }
}
