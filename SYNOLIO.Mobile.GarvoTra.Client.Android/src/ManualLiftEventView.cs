/*
 * Android activity for entering a lift weight by hand. The weight box's text is parsed on every
 * change into the weight field that GetWeight returns, while SetRouteVisit shows the visit's site,
 * address, container type and material. The presenter supplies the Save callback, and status
 * messages are written on the UI thread.
 */
using System;

using Android.App;
using Android.OS;
using Android.Widget;

using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    public class ManualLiftEventView : MobileActionBarActivity, IManualLiftEventView
    {
        /// <summary>
        /// Last successfully parsed weight; it keeps its previous value when new text fails to
        /// parse.
        /// </summary>
        private decimal weight = 0.0M;

        private RouteVisitEntity visit;

        public Action Save { get; set; }

        public Action Cancel { get; set; }

        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);

            SetContentView(Resource.Layout.ManualLiftEventView_Tablet);

            Title = Resources.GetString(Resource.String.Title_ViewManualLiftEvent);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            var save = FindViewById<Button>(Resource.Id.ManualLiftEventView_Save);
            save.Click += (s, e) =>
            {
                Save?.Invoke();
            };

            var weightText = FindViewById<EditText>(Resource.Id.ManualLiftEventView_Weight);

            weightText.SetFilters(new global::Android.Text.IInputFilter[] { new MaxValueDecimalDigitsInputFilter(0,  10000, 4) });

            weightText.TextChanged += (s, e) =>
            {
                decimal newWeightValue;

                // Text is parsed with US number rules whatever the device culture, e.g. 12.5 gives
                // 12.5; empty text sets the weight to 0, and unparsable text is replaced with the
                // last good weight, which raises TextChanged again.
                if (e.Text.ToString() != String.Empty)
                {
                    if (decimal.TryParse(e.Text.ToString(), System.Globalization.NumberStyles.Any, 
                        System.Globalization.CultureInfo.GetCultureInfo("en-US"), out newWeightValue))
                    {
                        weight = newWeightValue;
                    }
                    else
                    {
                        weightText.Text = weight.ToString();
                    }
                }
                else
                {
                    weight = 0;
                }
            };
        }

        public decimal GetWeight()
        {
            return weight;
        }

        public void SetRouteVisit(RouteVisitEntity routeVisit)
        {
            visit = routeVisit;

            // Field updates are posted to the UI thread; a null visit leaves the details panel as
            // it was.
            RunOnUiThread(() =>
            {
                LinearLayout visitDetails = FindViewById<LinearLayout>(Resource.Id.ManualLiftEventView_VisitDetails);

                if (visit != null)
                {
                    FindViewById<TextView>(Resource.Id.ManualLiftEventView_SiteName).Text = visit.CustomerSiteName;
                    FindViewById<TextView>(Resource.Id.ManualLiftEventView_Address).Text = visit.Address;
                    FindViewById<TextView>(Resource.Id.ManualLiftEventView_ContainerType).Text = visit.ContainerTypeDescription;
                    FindViewById<TextView>(Resource.Id.ManualLiftEventView_Material).Text = visit.MaterialDescription;

                    visitDetails.Visibility = global::Android.Views.ViewStates.Visible;
                }
            });
        }

        public override bool OnOptionsItemSelected(global::Android.Views.IMenuItem item)
        {
            switch (item.ItemId)
            {
                case global::Android.Resource.Id.Home:
                    // Home routes through OnBackPressed; after any item the options menu is
                    // invalidated so it is rebuilt.
                    OnBackPressed();
                    break;
            }

            this.InvalidateOptionsMenu();

            return base.OnOptionsItemSelected(item);
        }

        protected override void UpdateStatus(string message)
        {
            // Posted to the UI thread so the status can be updated from calls made on other
            // threads.
            RunOnUiThread(() =>
            {
                FindViewById<TextView>(Resource.Id.ManualLiftEventView_StatusText).Text = message;
            });
        }
    }
}
