/*
 * Shows a read-only summary of the current collection job before it is completed. OnCreateView
 * inflates the review layout, wires Back to the base page navigation and wires Next straight to
 * the context's Complete callback. OnResume then calls Refresh, which copies the job's site and
 * contact fields into text views and resolves the container type, collection type and material
 * names from lookup lists. Refresh also shows the photo count and lays out the two signature
 * sections. Refresh is virtual, and subclasses call it first and then adjust or add to the views
 * it has filled.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Collection.Fragments
{
    using View = global::Android.Views.View;

    /// <summary>
    /// The last wizard page for a collection job; its Refresh only reads the job and context and
    /// writes to views.
    /// </summary>
    public class CollectionReviewPage : CollectionJobDetailsPage
    {
        public CollectionReviewPage()
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The view is inflated with attachToRoot false because the fragment framework adds the
            // returned view to the container itself.
            var view = inflater.Inflate(Resource.Layout.FragmentCollectionReview, container, false);
            if (view != null)
            {
                var backButton = view.FindViewById<Button>(Resource.Id.BackButton);
                if (backButton != null)
                    backButton.Click += (s, e) => Back();

                var nextButton = view.FindViewById<Button>(Resource.Id.NextButton);
                if (nextButton != null)
                    nextButton.Click += (s, e) => DataContext.Complete?.Invoke();
            }
            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            Refresh();
        }

        public override void Refresh()
        {
            // Refresh can be reached before the view exists or after the page is detached, so it
            // does nothing unless both the view and its activity are present.
            if (View != null && Activity != null)
            {
                var containerTypes = new List<ContainerTypeEntity>();
                // The lookups are copied into local lists. AddRange throws on a null source, so
                // each Get call must return a sequence, which may be empty.
                containerTypes.AddRange(DataContext.GetContainerTypes());

                var actions = new List<ActionEntity>();
                actions.AddRange(DataContext.GetActions());

                var materials = new List<MaterialEntity>();
                materials.AddRange(DataContext.GetMaterials());

                var model = DataContext.CollectionJob;
                // These ids must exist in the inflated layout: a missing one makes FindViewById
                // return null and the assignment throw NullReferenceException.
                this.View.FindViewById<TextView>(Resource.Id.JobNoTextView).Text = model.TicketNo;
                this.View.FindViewById<TextView>(Resource.Id.SiteTextView).Text = model.SiteName;
                this.View.FindViewById<TextView>(Resource.Id.AddressTextView).Text = model.Address;
                this.View.FindViewById<TextView>(Resource.Id.TelephoneTextView).Text = model.TelNo;
                this.View.FindViewById<TextView>(Resource.Id.ContactNameTextView).Text = model.ContactName;
                this.View.FindViewById<TextView>(Resource.Id.MobileTextView).Text = model.ContactPhoneNumber;
                this.View.FindViewById<TextView>(Resource.Id.OtherTelephoneTextView).Text = model.ContactOtherPhoneNumber;
                this.View.FindViewById<TextView>(Resource.Id.CollectionInstructionsTextView).Text = model.Notes;

                // The lookup description takes priority over the text stored on the job. For
                // example, if the job has ContainerTypeId 7 and no lookup entry has id 7, the
                // job's own ContainerTypeDescription is shown instead. Actions and materials below
                // follow the same rule.
                var containerType = containerTypes.FirstOrDefault(c => c.ContainerTypeId == model.ContainerTypeId);
                if (containerType != null)
                    this.View.FindViewById<TextView>(Resource.Id.ReviewContainerTypeTextView).Text = containerType.Description;
                else
                    this.View.FindViewById<TextView>(Resource.Id.ReviewContainerTypeTextView).Text = model.ContainerTypeDescription;

                var action = actions.FirstOrDefault(a => a.ActionId == model.ActionId);
                if (action != null)
                    this.View.FindViewById<TextView>(Resource.Id.ReviewCollectionTypeTextView).Text = action.Description;
                else
                    this.View.FindViewById<TextView>(Resource.Id.ReviewCollectionTypeTextView).Text = model.ActionDescription;

                var material = materials.FirstOrDefault(m => m.MaterialId == model.MaterialId);
                if (material != null)
                    this.View.FindViewById<TextView>(Resource.Id.MaterialTypeTextView).Text = material.Description;
                else
                    this.View.FindViewById<TextView>(Resource.Id.MaterialTypeTextView).Text = model.MaterialDescription;

                var photoTextView = this.View.FindViewById<TextView>(Resource.Id.PhotosTextView);
                if (photoTextView != null)
                    photoTextView.Text = this.DataContext.Photos.Count.ToString();

                var customerSignatureContainer = this.View.FindViewById<LinearLayout>(Resource.Id.CustomerSignatureView);
                var driverSignatureContainer = this.View.FindViewById<LinearLayout>(Resource.Id.DriverSignatureView);
                // Both signature sections are hidden at the start of every refresh, so only the
                // sections the current job requires are shown.
                customerSignatureContainer.Visibility = ViewStates.Gone;
                driverSignatureContainer.Visibility = ViewStates.Gone;

                if (model.CustomerSignatureRequirement != RequirementLevelEnum.NotRequired)
                {
                    customerSignatureContainer.Visibility = ViewStates.Visible;
                    // A signature counts as captured only when its byte array is non-null and
                    // non-empty. Its bytes are then decoded with BitmapFactory into the image
                    // view, and the no-capture panel is hidden.
                    if (model.CustomerSignature != null && model.CustomerSignature.Length > 0)
                    {
                        this.View.FindViewById<LinearLayout>(Resource.Id.CustomerSignatureNoCaptureView).Visibility = ViewStates.Gone;
                        this.View.FindViewById<ImageView>(Resource.Id.ReviewCustomerSignatureImageView).Visibility = ViewStates.Visible;
                        var image = global::Android.Graphics.BitmapFactory
                            .DecodeByteArray(model.CustomerSignature, 0, model.CustomerSignature.Length);
                        this.View.FindViewById<ImageView>(Resource.Id.ReviewCustomerSignatureImageView).SetImageBitmap(image);
                    }
                    else if (model.CustomerSignatureNotCapturedReasonId.HasValue)
                    {
                        // With no captured signature, the recorded not-captured reason id is
                        // matched against the context's reason list by GetId(). If no reason
                        // matches, the image and no-capture views keep their current visibility.
                        var reason = DataContext.GetNoSignatureReasons().FirstOrDefault(x => x.GetId() == model.CustomerSignatureNotCapturedReasonId);
                        if (reason != null)
                        {
                            this.View.FindViewById<ImageView>(Resource.Id.ReviewCustomerSignatureImageView).Visibility = ViewStates.Gone;
                            this.View.FindViewById<LinearLayout>(Resource.Id.CustomerSignatureNoCaptureView).Visibility = ViewStates.Visible;
                            this.View.FindViewById<TextView>(Resource.Id.CustomerSignatureNoCaptureTextView).Text = reason.Description;
                        }
                    }
                }

                // The driver section follows the same steps as the customer section, using the
                // driver's requirement, signature bytes and not-captured reason.
                if (model.DriverSignatureRequirement != RequirementLevelEnum.NotRequired)
                {
                    driverSignatureContainer.Visibility = ViewStates.Visible;
                    if (model.DriverSignature != null && model.DriverSignature.Length > 0)
                    {
                        this.View.FindViewById<LinearLayout>(Resource.Id.DriverSignatureNoCaptureView).Visibility = ViewStates.Gone;
                        this.View.FindViewById<ImageView>(Resource.Id.ReviewDriverSignatureImageView).Visibility = ViewStates.Visible;
                        byte[] signature = model.DriverSignature;
                        var image = global::Android.Graphics.BitmapFactory
                            .DecodeByteArray(signature, 0, signature.Length);
                        this.View.FindViewById<ImageView>(Resource.Id.ReviewDriverSignatureImageView).SetImageBitmap(image);
                    }
                    else if (model.DriverSignatureNotCapturedReasonId.HasValue)
                    {
                        var reason = DataContext.GetNoSignatureReasons().FirstOrDefault(x => x.GetId() == model.DriverSignatureNotCapturedReasonId);
                        if (reason != null)
                        {
                            this.View.FindViewById<ImageView>(Resource.Id.ReviewDriverSignatureImageView).Visibility = ViewStates.Gone;
                            this.View.FindViewById<LinearLayout>(Resource.Id.DriverSignatureNoCaptureView).Visibility = ViewStates.Visible;
                            this.View.FindViewById<TextView>(Resource.Id.DriverSignatureNoCaptureTextView).Text = reason.Description;
                        }
                    }
                }
            }
        }

        public override bool IsBackValid()
        {
            return true;
        }

        /// <summary>
        /// This page reports Next as invalid; completion happens only through the Complete callback
        /// wired in OnCreateView.
        /// </summary>
        public override bool IsNextValid()
        {
            return false;
        }
    }
}
