/*
 * Builds a non-cancelable dialog with one button per disposal site, laid out two to a row. Tapping
 * a button asks the host activity to navigate to that site. The sites come from the host through
 * INavigationJumpListDialogContext, whose implementation NewInstance checks; a tap calls
 * NavigateToDisposalSite and then Dismiss. Dismiss is overridden so that the host's
 * CloseJumpListUI runs before every close, whether it comes from a site button, OK or Cancel. The
 * State bundle is saved and restored across recreation.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android.Widgets;
using InputTypes = Android.Text.InputTypes;
using Android.Graphics;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Collection.Fragments
{
    using View = global::Android.Views.View;

    /// <summary>
    /// Listens to its own dialog buttons through DialogEventListener.
    /// </summary>
    public class NavigationJumpListDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
    {
        /// <summary>
        /// The context requirements for this dialog.
        /// </summary>
        public interface INavigationJumpListDialogContext
        {
            void NavigateToDisposalSite(int disposalSiteId);
            void CloseJumpListUI();
            /// <summary>
            /// Called several times while the layout is built; a null or empty result places no
            /// site buttons.
            /// </summary>
            List<UiDisposalSupplierSiteEntity> GetUiDisposalSites();
        }

        protected INavigationJumpListDialogContext NavigationJumpListDialogContext => (INavigationJumpListDialogContext)ParentContext;

        private const string CancelButtonTag = "BUTTON_CANCEL";
        private const string OkButtonTag = "BUTTON_OK";
        /// <summary>
        /// Key under which State is nested inside the saved instance state.
        /// </summary>
        private const string StateKey = "NavigationJumpListState";
        private Bundle State = new Bundle();

        public NavigationJumpListDialog()
        {
        }

        /// <summary>
        /// Throws ArgumentException unless the activity implements the context interface. Only the
        /// title is set here; the sites are read from the context when the view is built.
        /// </summary>
        public static NavigationJumpListDialog NewInstance(Activity context, IList<SYNOLIO.Mobile.GarvoTra.Entity.DisposalSupplierSiteEntity> disposalSites)
        {
            if (!(context is INavigationJumpListDialogContext))
                throw new ArgumentException("Android.App.Activity.Context must implement INavigationJumpListDialogContext");
            
            var instance = new NavigationJumpListDialog() {
                Title = context.Resources.GetString(Resource.String.settings_history),
            };
            return instance;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutBundle(StateKey, State);
            base.OnSaveInstanceState(outState);
        }

        public override void OnCreate(Bundle? savedInstanceState)
        {
            if (savedInstanceState != null)
            {
                State = savedInstanceState.GetBundle(StateKey);
            }
            base.OnCreate(savedInstanceState);
        }

        public override global::Android.Views.View? OnCreateContentView(global::Android.Views.LayoutInflater inflater, global::Android.Views.ViewGroup? container, Bundle? savedInstanceState)
        {
            var dialogView = inflater.Inflate(Resource.Layout.navigation_jump_list_dialog, null, false);

            // A null result compares as false here and takes the else branch, the same as an empty
            // list.
            if (NavigationJumpListDialogContext.GetUiDisposalSites()?.Count > 0)
            {
                var tableLayout = dialogView.FindViewById<LinearLayout>(Resource.Id.tableLayout1);

                // Counts the buttons in the current row and the sites still to place.
                int buttonsInRow = 0;
                int sitesLeft = NavigationJumpListDialogContext.GetUiDisposalSites().Count;
                // The first row is created with the context cast to Activity; later rows use
                // ParentContext.
                LinearLayout linearLayout = new LinearLayout((Activity)NavigationJumpListDialogContext)
                {
                    LayoutParameters = new LinearLayout.LayoutParams(global::Android.Views.ViewGroup.LayoutParams.MatchParent, global::Android.Views.ViewGroup.LayoutParams.WrapContent),
                    Orientation = global::Android.Widget.Orientation.Horizontal
                };
                foreach (var site in NavigationJumpListDialogContext.GetUiDisposalSites())
                {
                    View view = inflater.Inflate(Resource.Layout.dispoal_site_button_layout, null);
                    Button jumpIconButton = view.FindViewById<Button>(Resource.Id.jump_icon_btn);

                    // A weight of 1 gives each button in a row an equal share of the width.
                    var layout = new LinearLayout.LayoutParams(global::Android.Views.ViewGroup.LayoutParams.MatchParent, global::Android.Views.ViewGroup.LayoutParams.MatchParent, weight: 1.0f);
                    layout.RightMargin = 8;
                    layout.LeftMargin = 8;
                    layout.BottomMargin = 32;
                    jumpIconButton.LayoutParameters = layout;

                    jumpIconButton.SetPadding(18, 18, 18, 18);
                    jumpIconButton.Text = site.SiteName;
                    // Each handler captures its own site, so a tap navigates to that site's
                    // SupplierSiteId and then closes through the overridden Dismiss.
                    jumpIconButton.Click += (object s, EventArgs e) =>
                    {
                        NavigationJumpListDialogContext.NavigateToDisposalSite(site.SupplierSiteId);
                        Dismiss();
                    };
                    linearLayout.AddView(jumpIconButton);
                    buttonsInRow++;
                    sitesLeft--;
                    if (sitesLeft == 0)
                    {
                        // Adds an invisible placeholder when the index is even so a lone last button
                        // keeps half the width; with three sites, the last has index 2 and gets a
                        // placeholder.
                        if (NavigationJumpListDialogContext.GetUiDisposalSites().IndexOf(site) % 2 == 0)
                        {
                            View blankButtonView = inflater.Inflate(Resource.Layout.dispoal_site_button_layout, null);
                            Button jumpIconBlankBtn = blankButtonView.FindViewById<Button>(Resource.Id.jump_icon_btn);
                            var blankLayout = new LinearLayout.LayoutParams(global::Android.Views.ViewGroup.LayoutParams.MatchParent, global::Android.Views.ViewGroup.LayoutParams.MatchParent, weight: 1.0f);
                            blankLayout.RightMargin = 8;
                            blankLayout.LeftMargin = 8;
                            blankLayout.BottomMargin = 32;
                            jumpIconBlankBtn.LayoutParameters = blankLayout;
                            jumpIconBlankBtn.SetPadding(18, 18, 18, 18);
                            // The placeholder is Invisible rather than Gone, so it still takes up
                            // its half of the row.
                            jumpIconBlankBtn.Visibility = ViewStates.Invisible;
                            jumpIconBlankBtn.Text = "Blank button";
                            linearLayout.AddView(jumpIconBlankBtn);
                            buttonsInRow++;
                        }
                    }
                    // A row is closed after two buttons, real or placeholder. With three sites,
                    // sites 0 and 1 fill the first row, and site 2 plus its placeholder fill the
                    // second. With two sites, the last index is 1, which is odd, so no placeholder
                    // is added.
                    if (buttonsInRow > 1)
                    {
                        buttonsInRow = 0;
                        tableLayout.AddView(linearLayout);
                        linearLayout = new LinearLayout(ParentContext)
                        {
                            LayoutParameters = new LinearLayout.LayoutParams(global::Android.Views.ViewGroup.LayoutParams.MatchParent, global::Android.Views.ViewGroup.LayoutParams.WrapContent),
                            Orientation = global::Android.Widget.Orientation.Horizontal
                        };
                    }
                }
            }
            else
            {
                var dontHaveJumpSiteTV = dialogView.FindViewById<TextView>(Resource.Id.dontHaveJumpSiteTV);
                dontHaveJumpSiteTV.Visibility = ViewStates.Invisible;
            }

            // Buttons are added only when there is no saved state, so recreation does not add them
            // again.
            if (savedInstanceState == null)
            {
                AddButton(ParentContext.Resources.GetString(Resource.String.cancel), CancelButtonTag, true);
               AddButton(ParentContext.Resources.GetString(Resource.String.ok), OkButtonTag, true);
            }

            Cancelable = false;

            return dialogView;
        }        

        protected override MobileDialogFragment.IMobileDialogEventListener DialogEventListener => this;

        /// <summary>
        /// OK and Cancel both just close the dialog, and null or unknown tags do nothing.
        /// </summary>
        public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
        {
            if (buttonTag == null) return;

            switch (buttonTag)
            {
                case OkButtonTag:

                    Dismiss();

                    break;
                case CancelButtonTag:

                    Dismiss();

                    break;
            }
        }

        private void OnDeleteClick(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Every dismissal, including the one after a site tap, notifies the host before the base
        /// class closes the dialog.
        /// </summary>
        public override void Dismiss()
        {
            NavigationJumpListDialogContext.CloseJumpListUI();
            base.Dismiss();
        }        
    }
}
