/*
 * Base class for the pages of a collection job's view pager. It keeps the page Title in the
 * fragment's Arguments bundle, reaches shared job state through the parent fragment's activity,
 * and moves between pages by changing the pager's current item. Subclasses supply Refresh and the
 * Back/Next checks.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Collection.View;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Collection.Fragments
{
    using Fragment = AndroidX.Fragment.App.Fragment;

    public abstract class CollectionJobDetailsPage : Fragment
    {
        public string Title
        {
            get { return this.Arguments.GetString("Title"); }
            set { this.Arguments.PutString("Title", value); }
        }

        /// <summary>
        /// The cast requires the activity hosting the parent fragment to implement
        /// ICollectionJobContext, and the page to be nested in a parent fragment.
        /// </summary>
        public virtual ICollectionJobContext DataContext => (ICollectionJobContext)this.ParentFragment.Activity;

        protected CollectionJobDetailsPage() : base()
        {
            // Making sure Arguments exists lets Title be read or set straight after construction.
            if (this.Arguments == null)
            {
                this.Arguments = new Bundle();
            }
        }

        protected CollectionJobDetailsPage(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            if (this.Arguments == null)
            {
                this.Arguments = new Bundle();
            }
        }

        /// <summary>
        /// The page's root view must be a direct child of the ViewPager for Back and Next to work.
        /// </summary>
        protected ViewPager GetParent()
        {
            return (this.View.Parent) as ViewPager;
        }

        public void Back()
        {
            // Steps one page back or forward by changing the pager's current item index.
            this.GetParent().CurrentItem--;
        }

        public void Next()
        {
            this.GetParent().CurrentItem++;
        }

        public abstract void Refresh();
        public abstract bool IsBackValid();
        public abstract bool IsNextValid();
    }
}
