/*
 * Base fragment for one step in the route job pager. Each subclass supplies IsNextValid and
 * IsBackValid, which the hosting details fragment calls before it lets the pager leave the page,
 * plus side effects to run when the page is left in each direction. Back and Next move the parent
 * ViewPager by one position, and that movement triggers the validation. The title is stored in the
 * fragment's arguments bundle, so it survives when the fragment manager re-creates the fragment.
 */
using System;
using System.Globalization;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Entity;

using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments
{
    using Fragment = AndroidX.Fragment.App.Fragment;
    using View = global::Android.Views.View;
    public abstract class RouteJobDetailsPage : Fragment
    {
        public abstract void Refresh();

        public abstract bool IsBackValid();

        public abstract bool IsNextValid();

        public abstract bool IsReadOnly();

        public string Title
        {
            // Both constructors make sure Arguments exists, so reading it is safe; the value is
            // null until a title is set.
            get => Arguments.GetString("Title");
            set => Arguments.PutString("Title", value);
        }

        /// <summary>
        /// Assumes the page sits in a parent fragment whose activity implements IRouteJobContext;
        /// the cast throws for any other activity type.
        /// </summary>
        public virtual IRouteJobContext DataContext => (IRouteJobContext)ParentFragment.Activity;

        public abstract void DoPageNextSpecificOperations();

        public abstract void DoPageBackSpecificOperations();

        protected RouteJobDetailsPage()
        {
            Arguments ??= new Bundle();
        }

        protected RouteJobDetailsPage(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Arguments ??= new Bundle();
        }

        protected ViewPager GetParent()
        {
            // Returns null unless the page's view was placed directly in a ViewPager.
            return View.Parent as ViewPager;
        }

        public void Back()
        {
            DataContext.HideRouteJobKeyboard();
            // Changing CurrentItem fires the host's PageSelected handler, which may move the pager
            // back if IsBackValid fails. At index 0, subtracting 1 leaves the pager on the first
            // page.
            GetParent().CurrentItem -= 1;
        }

        public void Next()
        {
            DataContext.HideRouteJobKeyboard();
            // Forward moves are checked the same way, through IsNextValid on this page.
            GetParent().CurrentItem += 1;
        }

        protected abstract void SetReadOnlyMode();

        public string FormatWithCurrency(decimal amount)
        {
            // Formats with the current region's currency symbol and the current culture's N2
            // pattern. For example, 1234.5 becomes the symbol followed by "1,234.50" under an
            // English culture.
            return $"{RegionInfo.CurrentRegion.CurrencySymbol} {amount:N2}";
        }

        protected void OnNextPage(string message)
        {
            // A confirmation dialog appears only when the job has some customer signature
            // requirement; otherwise the page advances straight away.
            if (DataContext != null && DataContext.RouteJob.CustomerSignatureRequirement != RequirementLevelEnum.NotAvailable)
            {

                AlertDialog.Builder alert = new(ParentFragment.Activity, Resource.Style.Theme_AlertDialog_Elemos_Light);
                alert.SetTitle(2131822455);
                alert.SetMessage(message);
                var dialog = alert.Create();
                // Choosing OK advances through Next, so the move is still validated by the host
                // fragment.
                alert.SetPositiveButton(Resource.String.Dialog_Ok, (sender, e) =>
                {
                    Next();
                });
                // Cancel only closes the dialog and leaves the pager where it is.
                alert.SetNegativeButton(Resource.String.Dialog_Cancel, (sender, e) =>
                {

                });
                // The dialog can't be dismissed by back or outside taps, so the user must choose
                // one of the two buttons.
                alert.SetCancelable(false);
                alert.Create();
                alert.Show();
            }
            else
            {
                Next();
            }
        }

        /// <summary>
        /// Detaching and then re-attaching the same fragment makes the fragment manager destroy and
        /// re-create this page's view.
        /// </summary>
        protected void RefreshFragment()
        {
            try
            {
                var fragmentTransaction = FragmentManager.BeginTransaction();
                fragmentTransaction.Detach(this);
                fragmentTransaction.Attach(this);
                fragmentTransaction.Commit();
            }
            catch (Exception)
            {
                throw;
            }
        }

        protected void ShowToast(string message, IToastDuration duration = IToastDuration.Long, IToastType type = IToastType.Standard)
        {
            // A new Toaster is created for each message, with a long duration and the standard
            // type by default.
            new Toaster().ShowToast(message, duration, type);
        }
    }
}
