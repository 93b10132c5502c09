/*
 * Lists the information flags of a route item in a three-column table of level, description and
 * whether an action is prevented. NewInstance resolves the three localized level labels, orders
 * the flags by level, and stores the resulting label, description and yes/no strings as parallel
 * lists in a Bundle. OnSaveInstanceState and OnCreate carry that Bundle across recreation.
 * OnCreateContentView then builds a header row and one row per flag, colouring each level cell by
 * comparing its text with the stored labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android.Widgets;
using AndroidX.Core.Content;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Collection.Fragments
{
    using View = global::Android.Views.View;

    public class RouteItemFlagDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
    {
        #region Constants

        private const string CancelButtonTag = "BUTTON_CANCEL";
        private const string StateKey = "RouteItemFlag_State";

        #endregion

        /// <summary>
        /// Backing store for the labels and the three parallel lists below; OnCreate replaces it
        /// with the saved copy after recreation.
        /// </summary>
        private Bundle state = new Bundle();

        /// <summary>
        /// The localized level labels are kept in state because GetLevelView identifies a row's
        /// level by comparing its text with them.
        /// </summary>
        protected string Critical
        {
            get { return state.GetString("Critical"); }
            set { state.PutString("Critical", value); }
        }
        protected string Important
        {
            get { return state.GetString("Important"); }
            set { state.PutString("Important", value); }
        }
        protected string Information
        {
            get { return state.GetString("Information"); }
            set { state.PutString("Information", value); }
        }
        /// <summary>
        /// Levels, Descriptions and PreventsActions are read by the same index in
        /// OnCreateContentView, so entry i of each describes the same flag.
        /// </summary>
        protected IList<string> Levels
        {
            get { return state.GetStringArrayList("Levels"); }
            set { state.PutStringArrayList("Levels", value); }
        }
        protected IList<string> Descriptions
        {
            get { return state.GetStringArrayList("Descriptions"); }
            set { state.PutStringArrayList("Descriptions", value); }
        }
        protected IList<string> PreventsActions
        {
            get { return state.GetStringArrayList("PreventsActions"); }
            set { state.PutStringArrayList("PreventsActions", value); }
        }

        public RouteItemFlagDialog() : base()
        {
        }

        public static RouteItemFlagDialog NewInstance(Activity context, IRouteItemEntity routeItem)
        {
            var dialog = new RouteItemFlagDialog();
            // The title is the customer site name, a dash, then the flag details title resource.
            dialog.Title = routeItem.CustomerSiteName + " - " + string.Format(context.Resources.GetString(Resource.String.ShowFlagDetailsTitle));
            dialog.Critical = context.Resources.GetString(Resource.String.ShowFlagDetailsLevel2);
            dialog.Important = context.Resources.GetString(Resource.String.ShowFlagDetailsLevel1);
            dialog.Information = context.Resources.GetString(Resource.String.ShowFlagDetailsLevel0);
            dialog.Levels = new List<string>();
            dialog.Descriptions = new List<string>();
            dialog.PreventsActions = new List<string>();
            // Flags are ordered by descending Level value, so higher levels are listed first.
            var orderedFlags = routeItem.InformationFlags.OrderByDescending(f => f.Level);
            foreach (var flag in orderedFlags)
            {
                dialog.Descriptions.Add(flag.Description);
                // Each flag's level is turned into its localized label, which is also what later
                // decides the cell colour.
                switch (flag.Level)
                {
                    case FlagLevel.Critical:
                        dialog.Levels.Add(dialog.Critical);
                        break;
                    case FlagLevel.Important:
                        dialog.Levels.Add(dialog.Important);
                        break;
                    case FlagLevel.Informational:
                        dialog.Levels.Add(dialog.Information);
                        break;
                }
                // The action prevention column holds localized Yes or No text rather than a
                // boolean.
                if (flag.IsActionPrevented)
                {
                    dialog.PreventsActions.Add(context.Resources.GetString(Resource.String.Yes));
                }
                else
                {
                    dialog.PreventsActions.Add(context.Resources.GetString(Resource.String.No));
                }
            }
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

        public override View OnCreateContentView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Builds the table: a header row, a row with blank cells, one row per stored flag,
            // then another row with blank cells.
            var view = inflater.Inflate(Resource.Layout.flagdetails_dialog, null, false);
            var flagLinearLayout = view.FindViewById<LinearLayout>(Resource.Id.flagdetails_llRoot);
            flagLinearLayout.RemoveAllViews();
            flagLinearLayout.AddView(GetHeaderRow());
            flagLinearLayout.AddView(GetRow("", "", ""));
            // The loop length comes from Levels and indexes Descriptions and PreventsActions at
            // the same position.
            for (int i = 0; i < Levels.Count; i++)
            {
                flagLinearLayout.AddView(GetRow(Levels[i], Descriptions[i], PreventsActions[i]));
            }
            flagLinearLayout.AddView(GetRow("", "", ""));
            // Buttons
            if (savedInstanceState == null)
            {
                // Cancel is added only on first creation, not when the dialog is rebuilt from
                // saved state.
                AddButton(ParentContext.Resources.GetString(Resource.String.CompleteLoad_Cancel), CancelButtonTag, true);
            }

            // Unlike the job dialogs this one is cancelable, so back or an outside touch also
            // closes it.
            Cancelable = true;

            return view;
        }

        protected override MobileDialogFragment.IMobileDialogEventListener DialogEventListener => this;

        /// <summary>
        /// Only the Cancel tag closes the dialog; other tags are ignored.
        /// </summary>
        public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
        {
            if (buttonTag == CancelButtonTag)
            {
                Dismiss();
            }
        }

        private void OnDeleteClick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The header uses the same column weights as data rows; the level column is single-line,
        /// and the other two may wrap.
        /// </summary>
        private LinearLayout GetHeaderRow()
        {
            var rowLayout = GetRowLayout();
            rowLayout.AddView(GetTextView(ParentContext.Resources.GetString(Resource.String.ShowFlagDetailsFlagLevel), true));
            rowLayout.AddView(GetTextView(ParentContext.Resources.GetString(Resource.String.ShowFlagDetailsDescription), true, 1, true));
            rowLayout.AddView(GetTextView(ParentContext.Resources.GetString(Resource.String.ShowFlagDetailsActionPrevention), true, 1, true));
            return rowLayout;
        }

        /// <summary>
        /// Each row has three equal-weight columns, so each takes a third of the width, and only
        /// the level cell is coloured.
        /// </summary>
        private LinearLayout GetRow(string Level, string Description, string PreventsAction)
        {
            var rowLayout = GetRowLayout();
            rowLayout.AddView(GetLevelView(Level));
            rowLayout.AddView(GetTextView(Description, false, 1, true));
            rowLayout.AddView(GetTextView(PreventsAction, false, 1, true));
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

        /// <summary>
        /// Matches the text against the Critical label first, then Important; any other text,
        /// including the Information label, is shown in green.
        /// </summary>
        private TextView GetLevelView(string Text)
        {
            var textView = GetTextView(Text);
            if (Text == Critical)
            {
                textView.SetTextColor(new Color(ContextCompat.GetColor(ParentContext, Resource.Color.theme_DarkRed)));
            }
            else if (Text == Important)
            {
                textView.SetTextColor(new Color(ContextCompat.GetColor(ParentContext, Resource.Color.theme_DarkYellow)));
            }
            else
            {
                textView.SetTextColor(new Color(ContextCompat.GetColor(ParentContext, Resource.Color.theme_Green)));
            }
            return textView;
        }

        /// <summary>
        /// Width 0 with the given weight shares the row's width between its columns in proportion
        /// to their weights.
        /// </summary>
        private TextView GetTextView(string Text, bool isHeader = false, int weight = 1, bool wrapText = false)
        {
            var textView = new TextView(ParentContext);
            textView.LayoutParameters = new LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.WrapContent, weight);
            textView.SetTextAppearance(ParentContext, Resource.Style.TextView_Medium);
            textView.Gravity = GravityFlags.CenterHorizontal;
            textView.SetPadding(4, 0, 4, 0);
            textView.Text = Text;
            if (!wrapText)
            {
                // move text to single line to maintain size
                textView.SetSingleLine();
            }
            // The header style is applied after the medium style, so it overrides that base
            // appearance for header cells.
            if (isHeader)
                textView.SetTextAppearance(ParentContext, Resource.Style.TextView_Medium_Header);
            return textView;
        }
    }
}
