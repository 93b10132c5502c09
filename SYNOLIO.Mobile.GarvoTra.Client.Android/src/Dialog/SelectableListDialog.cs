/*
 * Shows a list of strings in a dialog with an optional text filter, and reports the entry the user
 * tapped to the hosting activity when the Select button is pressed. The names live in a Bundle so
 * they can travel through saved instance state. The selection and the filter text are restored in
 * OnCreate before OnCreateContentView builds the list. The item click handler rebuilds the same
 * filtered list the adapter shows, so that a tapped position maps to a name. Dismiss tells the
 * host first, then hides the soft keyboard before closing.
 */
using Android.OS;
using Android.Views;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter;
using SYNOLIO.Mobile.Client.Android.Widgets;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog
{
    public class SelectableListDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
    {
        #region Interfaces

        /// <summary>
        /// The hosting activity must implement this; NewInstance rejects any other context.
        /// </summary>
        public interface ISelectableListDialogContext
        {
            /// <summary>
            /// Called only from the Select button, and only when an item was tapped; it is always
            /// followed by OnDialogDismissed.
            /// </summary>
            void OnItemSelected(string selectedItem);
            void OnDialogDismissed();
        }

        #endregion Interfaces

        const string StateKey = "SelectableListDialog_State";

        private Bundle state = new Bundle();
        /// <summary>
        /// The getter reads the list back from the state bundle under "names", so after state is
        /// replaced in OnCreate it returns the restored list.
        /// </summary>
        protected IList<string> names
        {
            get
            {
                return state.GetStringArrayList("names");
            }

            private set
            {
                state.PutStringArrayList("names", value);
            }
        }

        protected ISelectableListDialogContext SelectableListDialogContext
        {
            get
            {
                return (ISelectableListDialogContext)ParentContext;
            }
        }

        global::Android.Widget.ListView listView;
        global::Android.Widget.EditText filterTextView;

        private string selectedItem = string.Empty;
        private string filterText = string.Empty;
        private bool hideFilterTextView = false;

        /// <summary>
        /// The context check runs before any dialog is built, so a wrong host fails at once with
        /// ArgumentException. The names are copied into a list when stored.
        /// </summary>
        public static SelectableListDialog NewInstance(global::Android.App.Activity context, string dialogTitle, IEnumerable<string> names, bool hideFilterTextView = false)
        {
            if (!(context is ISelectableListDialogContext))
            {
                throw new ArgumentException("Context must be ISelectableListDialogContext");
            }


            var dialog = new SelectableListDialog();
            dialog.Title = dialogTitle;
            dialog.names = names.ToList();
            dialog.hideFilterTextView = hideFilterTextView;
            dialog.IsKeyboardAddedFromTheChild = hideFilterTextView;

            return dialog;
        }

        /// <summary>
        /// The names are written twice: inside the state bundle and as a separate string array.
        /// OnCreate reads both.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutBundle(StateKey, state);
            outState.PutStringArray("names", names.ToArray());
            outState.PutString("selectedItem", selectedItem);
            outState.PutString("filterText", filterText);
            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// Restoring happens before base.OnCreate, so the fields are set before the content view is
        /// built.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            if (savedInstanceState != null)
            {
                state = savedInstanceState.GetBundle(StateKey);
                names = savedInstanceState.GetStringArray("names").ToList();
                selectedItem = savedInstanceState.GetString("selectedItem");
                filterText = savedInstanceState.GetString("filterText");
            }
            base.OnCreate(savedInstanceState);
        }

        public override global::Android.Views.View OnCreateContentView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Get layout
            var layout = inflater.Inflate(Resource.Layout.DialogSelectableList, null);

            // List view
            if (layout != null)
            {
                listView = layout.FindViewById<global::Android.Widget.ListView>(Resource.Id.DialogSelectableListView);
                

                // The adapter receives its own copy of the names, and the filter handler replaces
                // it through SetItems.
                var listAdapter = new SelectableListDialogAdapter(ParentContext, names.ToList(), false);
                listView.Adapter = listAdapter;
                listView.ItemClick += (s, e) =>
                {
                    // Maps the tapped row to a name by filtering the names again. For example,
                    // with names Apple, Banana, Grape and filter "ap", the list is Apple, Grape,
                    // so position 1 gives Grape. An empty filter matches every name.
                    selectedItem = names.Where(n => n.ToLower().Contains(filterText)).ToList()[e.Position];
                };

                filterTextView = layout.FindViewById<global::Android.Widget.EditText>(Resource.Id.DialogSelectableFilterText);

                if (hideFilterTextView)
                {
                    global::Android.Widget.LinearLayout filterLayout = layout.FindViewById<global::Android.Widget.LinearLayout>(Resource.Id.lilayFilter);
                    filterLayout.Visibility = global::Android.Views.ViewStates.Gone;
                }

                // Empty text resets the adapter to the full list. Otherwise the lowercased text is
                // kept in filterText, which the click handler also uses, and the names are matched
                // case-insensitively.
                filterTextView.TextChanged += (s, e) =>
                {
                    if(string.IsNullOrEmpty(e.Text.ToString()))
                    {
                        filterText = string.Empty;
                        listView.ClearTextFilter();
                        listAdapter.SetItems(names.ToList());
                    }
                    else
                    {
                        filterText = e.Text.ToString().ToLower();
                        listView.ClearTextFilter();
                        listAdapter.SetItems(names.Where(n => n.ToLower().Contains(filterText)).ToList());
                    }
                   
                };
                // Setting the restored text raises TextChanged, which reapplies the saved filter
                // to the adapter.
                filterTextView.Text = filterText;

                listAdapter.NotifyDataSetChanged();
            }
            Cancelable = false;

            // Buttons are added only on first creation. The tags "CANCEL" and "YES" must match the
            // cases in DialogButtonClicked.
            if (savedInstanceState == null)
            {
                AddButton(ParentContext.Resources.GetString(Resource.String.std_lbl_Cancel), "CANCEL", true);
                AddButton(ParentContext.Resources.GetString(Resource.String.std_lbl_Select), "YES", true);
            }

            return layout;
        }

        protected override IMobileDialogEventListener DialogEventListener
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Both buttons dismiss the dialog. "YES" reports to the host only when selectedItem is not
        /// empty, so pressing Select without tapping an item just closes the dialog.
        /// </summary>
        public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
        {
            switch (buttonTag)
            {
                case "YES":
                    if (!string.IsNullOrEmpty(selectedItem))
                        SelectableListDialogContext.OnItemSelected(selectedItem);

                    this.Dismiss();
                    break;

                case "CANCEL":
                    this.Dismiss();
                    break;
            }
        }

        /// <summary>
        /// The host is notified before the keyboard is hidden and before base.Dismiss runs. The
        /// keyboard is hidden only when the filter field's hierarchy holds focus.
        /// </summary>
        public override void Dismiss()
        {
            SelectableListDialogContext.OnDialogDismissed();

            if (filterTextView.FindFocus() != null)
            {
                global::Android.Views.InputMethods.InputMethodManager imm = (global::Android.Views.InputMethods.InputMethodManager)Dialog.OwnerActivity.GetSystemService(global::Android.Content.Context.InputMethodService);
                imm.HideSoftInputFromWindow(filterTextView.WindowToken, global::Android.Views.InputMethods.HideSoftInputFlags.NotAlways);
            }

            base.Dismiss();
        }
    }
}
