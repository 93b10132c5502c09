/*
 * Builds the final wizard page. It has two buttons: one goes back a page, the other completes the
 * job through the data context. A summary is filled in each time the page is entered, and it
 * prefers live context data over values stored on the job.
 */
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Fragments
{
    using View = global::Android.Views.View;

    /// <summary>
    /// Last page of a container job wizard: shows what was entered and completes the job.
    /// </summary>
    public class ReviewPageFragment : ContainerJobDetailsPageFragment
    {
        public static ReviewPageFragment NewReviewPageInstance(string title)
        {
            var fragment = new ReviewPageFragment
            {
                Arguments = new Bundle()
            };

            return NewReviewPageInstance(fragment, title);
        }

        /// <summary>
        /// Lets a subclass create its own instance and still get the title setup that NewInstance
        /// applies. The as cast gives null if NewInstance returns some other type.
        /// </summary>
        protected static ReviewPageFragment NewReviewPageInstance(ReviewPageFragment fragment, string title)
        {
            return NewInstance(fragment, title) as ReviewPageFragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.container_job_review_page, container, false);

            view.FindViewById<Button>(Resource.Id.containerReviewBackButton).Click += (s, e) => OnBack();
            // This page runs no checks of its own before CompleteJob.
            view.FindViewById<Button>(Resource.Id.containerReviewCompleteButton).Click += (s, e) => DataContext.CompleteJob();

            return view;
        }

        public override void OnEntered()
        {
            base.OnEntered();

            var job = DataContext.ContainerJob;
            // The view may not exist yet when the wizard enters the page, and without a job there
            // is nothing to show.
            if (View == null || job == null)
                return;

            // Looks the type up in the current container type list and falls back to the
            // description stored on the job when no type id matches.
            View.FindViewById<TextView>(Resource.Id.containerReviewContainerType).Text = DataContext.GetContainerTypes().FirstOrDefault(ct => ct.ContainerTypeId == job.ContainerTypeId)?.Description ?? job.ContainerTypeDescription;
            View.FindViewById<TextView>(Resource.Id.containerReviewMaterial).Text = DataContext.GetSelectedMaterial()?.Description ?? job.MaterialDescription;
            // Shows the first non-null of the delivered, removed and container serials; only null
            // is skipped. Example: DeliveredSerialNo null and RemovedSerialNo set shows the
            // removed serial.
            View.FindViewById<TextView>(Resource.Id.containerReviewSerialNo).Text = job.DeliveredSerialNo ?? job.RemovedSerialNo ?? job.ContainerSerialNo;
            View.FindViewById<TextView>(Resource.Id.containerReviewTag).Text = job.ContainerTag;
            View.FindViewById<TextView>(Resource.Id.containerReviewNotes).Text = job.Notes;
        }
    }
}
