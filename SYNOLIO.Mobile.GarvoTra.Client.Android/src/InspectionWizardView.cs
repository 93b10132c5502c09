/*
 * Reuses the route item image gallery screen as an inspection wizard step. After the base setup it
 * changes the title, relabels the add photo button as a next button, and shows the message box
 * button, which passes true to the inherited Cancel callback.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Controller;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android.Util;
using SYNOLIO.Mobile.Client.Android.Widgets.Image;
using SYNOLIO.Mobile.Client.IO;
using AndroidX.ViewPager.Widget;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    public class InspectionWizardView : RouteItemImageGalleryView, IInspectionWizardView
    {
        #region Override Methods

        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);
            this.Title = this.Resources.GetString(Resource.String.fails_Title);

            var ActiveButton = this.FindViewById<Button>(Resource.Id.buttonWorkInstructionsAddPhoto);
            ActiveButton.Text = this.Resources.GetString(Resource.String.overview_tooltip_next);

            var CancelButton = this.FindViewById<Button>(Resource.Id.messagebox_button);
            CancelButton.Visibility = ViewStates.Visible;
            // Each click calls the inherited Cancel with true.
            CancelButton.Click += (sender, e) => Cancel.Invoke(true);
        }

        #endregion Override Methods
    }
}
