/*
 * Builds, in code, one row for a single diagnostics test result. On the left is a coloured circle
 * holding the result label, and beside it the test name sits above a scrolling line of result
 * details. The result value chooses both the circle's text and its background drawable.
 * SystemDiagnosticsView calls this once per test and adds each returned row to a section list.
 */
using Android.Content;

using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.Entity;
using GarvoTra.Client.Android;


namespace SYNOLIO.Mobile.Client.Android
{
    public class SystemDiagnosticsTestResultView
    {
        /// <summary>
        /// Returns a new horizontal LinearLayout on each call, and the caller must add it to a
        /// parent. Nothing is cached, so the same entity can be rendered again.
        /// </summary>
        public LinearLayout CreateSystemDiagnosticsTestResultView (SystemDiagnosticsTestEntity testResult, Context context)
        {
            var systemDiagnosticsTestResultLayout = new LinearLayout(context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
                {
                    BottomMargin = 10,
                    TopMargin = 10,
                    LeftMargin = 10,
                    RightMargin = 10,
                },
                Orientation = Orientation.Horizontal,
            };

            // The icon is a fixed 128 by 128 box in raw pixels, since the layout params take pixel
            // sizes, and it is centred so the text sits inside the oval.
            var systemDiagnosticsIcon = new TextView(context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(128, 128),
                Gravity = GravityFlags.Center,
            };

            //based on result type
            switch (testResult.Result)
            {
                // Pending shows a fixed placeholder text on grey instead of the enum name.
                case TestResultEnum.Pending:
                    systemDiagnosticsIcon.Text = "????";
                    systemDiagnosticsIcon.SetBackgroundResource(Resource.Drawable.grey_oval);
                    break;
                case TestResultEnum.Information:
                    systemDiagnosticsIcon.Text = testResult.Result.ToString();
                    systemDiagnosticsIcon.SetBackgroundResource(Resource.Drawable.blue_oval);
                    break;
                case TestResultEnum.Warning:
                    systemDiagnosticsIcon.Text = testResult.Result.ToString();
                    systemDiagnosticsIcon.SetBackgroundResource(Resource.Drawable.orange_oval);
                    break;
                case TestResultEnum.Critical:
                    systemDiagnosticsIcon.Text = testResult.Result.ToString();
                    systemDiagnosticsIcon.SetBackgroundResource(Resource.Drawable.red_oval);
                    break;
                case TestResultEnum.Success:
                    systemDiagnosticsIcon.Text = testResult.Result.ToString();
                    systemDiagnosticsIcon.SetBackgroundResource(Resource.Drawable.green_oval);
                    break;
                // Any value not listed above shows its enum name on the same grey background as
                // Pending.
                default:
                    systemDiagnosticsIcon.Text = testResult.Result.ToString();
                    systemDiagnosticsIcon.SetBackgroundResource(Resource.Drawable.grey_oval);
                    break;
            }

            var diagnosticsLayout = new LinearLayout(context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent),
                Orientation = Orientation.Vertical,
            };

            // Left padding of 8 pixels separates the text column from the icon.
            diagnosticsLayout.SetPadding(8, 0, 0, 0);
            // Name and details each get height 0 with weight 1, so they split the column's height
            // equally. Bottom and top gravity pull the two lines toward the middle of the row.
            var diagnosticName = new TextView(context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 0, 1.0f),
                Gravity = GravityFlags.Bottom,
                Typeface = Typeface.DefaultBold,
                Text = testResult.Name,
            };

            var diagnosticResultTextView = new TextView(context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 0, 1.0f),
                Gravity = GravityFlags.Top,
                Text = testResult.ResultInformation,
            };

            // A marquee with a repeat limit of -1 scrolls long result text on one line without
            // end. The view has to be selected for Android to run the marquee.
            diagnosticResultTextView.Ellipsize = global::Android.Text.TextUtils.TruncateAt.Marquee;
            diagnosticResultTextView.SetMarqueeRepeatLimit(-1);
            diagnosticResultTextView.SetSingleLine(true);
            diagnosticResultTextView.SetHorizontallyScrolling(true);
            diagnosticResultTextView.Selected = true;

            diagnosticsLayout.AddView(diagnosticName);
            diagnosticsLayout.AddView(diagnosticResultTextView);

            systemDiagnosticsTestResultLayout.AddView(systemDiagnosticsIcon);
            systemDiagnosticsTestResultLayout.AddView(diagnosticsLayout);

            return systemDiagnosticsTestResultLayout;
        }
    }
}
