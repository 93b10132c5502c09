/*
 * Route job page for entering a whole-number quantity through a text field and step buttons that
 * add or subtract 1, 5 or 10 or reset to zero, never going below zero. Refresh runs on every
 * resume: it loads the starting value from the route job and attaches a text watcher that keeps
 * the field digits-only and reports each value through DataContext.QuantityChanged. The Next and
 * Back buttons ask for confirmation when a replenishment quantity exceeds the site order item
 * count with bulk movements enabled. Next does nothing on a collection that records tyres not
 * collected while the field is blank. In read-only state the page is disabled and button refreshes
 * stop.
 */
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Client.Android;
using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments;
using SYNOLIO.Mobile.GarvoTra.Entity;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using Java.Lang;
using Java.Util;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    public class QuantityPage : RouteJobDetailsPage
    {
        ImageButton add1Button;
        ImageButton sub1Button;
        Button add5Button;
        Button add10Button;
        Button sub5Button;
        Button sub10Button;
        Button zeroButton;
        EditText quantityText;
        TextView errorText;
        /// <summary>
        /// Kept so that Refresh can detach the watcher it attached on the previous resume before
        /// adding a new one.
        /// </summary>
        EventHandler<TextChangedEventArgs> quantityTextChangedHandler;
        /// <summary>
        /// The job context is the activity hosting the parent fragment, cast to IRouteJobContext.
        /// </summary>
        public override IRouteJobContext DataContext => ( IRouteJobContext ) ParentFragment.Activity;

        public override void DoPageBackSpecificOperations()
        {
        }

        public override void DoPageNextSpecificOperations()
        {
        }

        public override bool IsBackValid()
        {
            return true;
        }

        public override bool IsNextValid()
        {
            return true;
        }

        public override bool IsReadOnly()
        {
            // The page is editable only when the job has started, is actionable, has no valid
            // customer signature and its route group is not read-only; failing any one of these
            // makes it read-only.
            return !( DataContext.RouteJob.StartTime.HasValue && DataContext.RouteJob.IsActionable &&
                      !DataContext.RouteJob.IsCustomerSignatureValid && !this.DataContext.RouteJob.IsRouteGroupReadonly );
        }

        public override void OnResume()
        {
            base.OnResume();
            // Reloads the quantity from the route job each time the page becomes visible again.
            Refresh();
        }

        public override global::Android.Views.View OnCreateView( LayoutInflater inflater,
                                                  ViewGroup container,
                                                  Bundle savedInstanceState )
        {
            base.OnCreateView( inflater, container, savedInstanceState );
            var view = inflater.Inflate( Resource.Layout.QuantityDetailsPage, container, false );
            if (view != null)
            {
                quantityText = view.FindViewById<EditText>( Resource.Id.quantityTextView );
                errorText = view.FindViewById<TextView>( Resource.Id.errorTextView );

                add1Button = view.FindViewById<ImageButton>( Resource.Id.addOneButton );
                sub1Button = view.FindViewById<ImageButton>( Resource.Id.subOneButton );
                add5Button = view.FindViewById<Button>( Resource.Id.addFiveButton );
                sub5Button = view.FindViewById<Button>( Resource.Id.subFiveButton );
                add10Button = view.FindViewById<Button>( Resource.Id.addTenButton );
                sub10Button = view.FindViewById<Button>( Resource.Id.subTenButton );
                zeroButton = view.FindViewById<Button>( Resource.Id.zeroButton );
                add1Button.Click += ( s, e ) =>
                {
                    // A blank field counts as 0, so the first tap on an empty field gives 1.
                    var currentValue = string.IsNullOrWhiteSpace(quantityText.Text) ? "0" : quantityText.Text;
                    quantityText.Text = (int.Parse( currentValue) + 1).ToString();
                };
                add5Button.Click += ( s, e ) =>
                {
                    var currentValue = string.IsNullOrWhiteSpace(quantityText.Text) ? "0" : quantityText.Text;
                    quantityText.Text = ( int.Parse( currentValue ) + 5 ).ToString();
                };
                add10Button.Click += ( s, e ) =>
                {
                    var currentValue = string.IsNullOrWhiteSpace(quantityText.Text) ? "0" : quantityText.Text;
                    quantityText.Text = (int.Parse( currentValue) + 10).ToString();
                };
                zeroButton.Click += ( s, e ) =>
                {
                    quantityText.Text = "0";
                };
                sub1Button.Click += ( s, e ) =>
                {
                    var currentValue = string.IsNullOrWhiteSpace(quantityText.Text) ? "0" : quantityText.Text;
                    // Results below zero are clamped: 0 minus 1 shows 0 rather than -1, and the 5
                    // and 10 buttons below do the same, e.g. 3 minus 5 shows 0.
                    var result = int.Parse( currentValue ) - 1;
                    if(result >= 0)
                        quantityText.Text =  ( int.Parse( currentValue ) - 1 ).ToString();
                    else
                        quantityText.Text = "0";
                };
                sub10Button.Click += ( s, e ) =>
                {
                    var currentValue = string.IsNullOrWhiteSpace(quantityText.Text) ? "0" : quantityText.Text;
                    var result = int.Parse( currentValue ) - 10;
                    if ( result >= 0 )
                        quantityText.Text =  ( int.Parse( currentValue ) - 10 ).ToString();
                    else
                        quantityText.Text = "0";
                };
                sub5Button.Click += ( s, e ) =>
                {
                    var currentValue = string.IsNullOrWhiteSpace(quantityText.Text) ? "0" : quantityText.Text;
                    var result = int.Parse( currentValue ) - 5;
                    if ( result >= 0 )
                        quantityText.Text =  ( int.Parse( currentValue ) - 5 ).ToString();
                    else
                        quantityText.Text = "0";
                };

                view.FindViewById<Button>( Resource.Id.quantityPageNextButton ).Click += ( s, e ) =>
                {
                    // Blank text fails TryParse and leaves result at 0.
                    int.TryParse(quantityText.Text, out var result);
                    // For example, with 12 order items and bulk movements enabled, a replenishment
                    // quantity of 15 asks for confirmation instead of advancing directly.
                    if (this.DataContext?.RouteJob.JobType == JobType.Replenishment &&
                        result > this.DataContext?.RouteJob.SiteOrderItemsCount &&
                        (this.DataContext?.RouteJob.IsBulkMovementsEnabled ?? false))
                    {
                        this.MoveNextWithMessage(isNext: true);
                        return;
                    }

                    if(this.DataContext?.RouteJob.JobType == JobType.Collection)
                    {
                        // A blank field here means no not-collected quantity has been given, so
                        // the click does nothing and the error text shown by the watcher stays
                        // visible.
                        if((this.DataContext?.RouteJob.RecordTyresNotCollected ?? false) && string.IsNullOrWhiteSpace(this.quantityText.Text))
                            return;
                    }
                    OnNextPage( base.Resources.GetString( Resource.String.ItemScannedCorrectly ) );
                };

                view.FindViewById<Button>( Resource.Id.quantityPageBackButton ).Click += ( s, e ) =>
                {
                    int.TryParse(quantityText.Text, out var result);
                    // Same over-quantity check as Next; confirming goes back rather than forward.
                    if(this.DataContext?.RouteJob.JobType == JobType.Replenishment &&
                       result > this.DataContext?.RouteJob.SiteOrderItemsCount &&
                       (this.DataContext?.RouteJob.IsBulkMovementsEnabled ?? false))
                    {
                        this.MoveNextWithMessage(isNext: false);
                        return;
                    }
                    Back();
                };
            }

            return view;
        }

        public override void Refresh()
        {
            var routeJob = DataContext?.RouteJob;

            // Nothing is loaded until the view exists and a route job is available.
            if ( View != null && routeJob != null )
            {
                // Refresh runs on each OnResume, so the previously attached handler is detached
                // before the new one is attached.
                if (quantityTextChangedHandler != null)
                    quantityText.TextChanged -= quantityTextChangedHandler;
                quantityTextChangedHandler = (s, e) =>
                {
                    // When the text contains a non-digit, the last character is dropped, e.g.
                    // typing 'a' after '12' leaves '12'.
                    if (!new Regex("^[0-9]*$").Match(quantityText.Text).Success && !string.IsNullOrWhiteSpace(quantityText.Text))
                    {
                        quantityText.Text = quantityText.Text.Remove(quantityText.Text.Length - 1, 1);
                    }

                    if (DataContext != null)
                    {
                        // Blank text reports null and shows the error only for a collection that
                        // records tyres not collected; otherwise the field is reset to 0 and 0 is
                        // reported.
                        if (!string.IsNullOrEmpty(quantityText.Text))
                        {
                            errorText.Visibility = ViewStates.Gone;
                            DataContext.QuantityChanged?.Invoke(double.Parse(quantityText.Text));
                        }
                        else if( routeJob.JobType == JobType.Collection && routeJob.RecordTyresNotCollected)
                        {
                             errorText.Visibility = ViewStates.Visible;
                             DataContext.QuantityChanged?.Invoke(null);
                        }
                        else
                        {
                            quantityText.Text = "0";
                            DataContext.QuantityChanged?.Invoke(0);
                        }
                    }

                    RefreshButtons();
                };
                // Attached before the initial text is set below, so loading the starting value
                // also runs the watcher and reports it through QuantityChanged.
                quantityText.TextChanged += quantityTextChangedHandler;

                // Replenishment jobs describe their Destination container, Removal jobs their
                // Source container, and all other job types their Service container.
                var workType = routeJob.JobType.Equals( JobType.Replenishment ) ? ContainerWorkEntity.ContainerWorkType.Destination : routeJob.JobType.Equals(JobType.Removal)
                    ? ContainerWorkEntity.ContainerWorkType.Source : ContainerWorkEntity.ContainerWorkType.Service;

                var jobDescription = this.View.FindViewById<TextView>( Resource.Id.quantityPageRouteJobDescription );

                // A collection that records tyres not collected hides the job description and
                // starts from NotCollectedQuantity, or from a blank field when it has none.
                if( routeJob.JobType.Equals(JobType.Collection) && routeJob.RecordTyresNotCollected)
                {
                    jobDescription.Visibility = ViewStates.Gone;
                    if(routeJob.NotCollectedQuantity.HasValue)
                        quantityText.Text = routeJob.NotCollectedQuantity.ToString();
                    else
                        quantityText.Text = string.Empty;
                    
                }
                else
                {
                    jobDescription.Visibility = ViewStates.Visible;
                    jobDescription.Text = "Action: " + routeJob.ActionDescription + "   Container: " + GetContainerWorkItem(routeJob, workType);
                    // Otherwise the actual quantity is used when above 0; if not, the planned
                    // quantity with a minimum of 1 is used: planned 0 shows 1, planned 4 shows 4.
                    if(routeJob.ActualQuantity > 0)
                        quantityText.Text = routeJob.ActualQuantity.ToString();
                    else
                        quantityText.Text = routeJob.PlannedQuantity < 1 ? "1" : routeJob.PlannedQuantity.ToString();
                }
                // Runs on every refresh, so the locked state follows the route job's current
                // flags.
                SetReadOnlyMode();
            }
        }

        /// <summary>
        /// Confirmation dialog for an over-quantity replenishment; Yes moves forward or back
        /// according to isNext, and No closes the dialog without navigating.
        /// </summary>
        private void MoveNextWithMessage(bool isNext)
        {
            var confirmDialog = new global::Android.App.AlertDialog.Builder(Context);

            confirmDialog.SetTitle(this.Resources.GetString(Resource.String.QuantityDespatchedExceedsScheduled));
            confirmDialog.SetMessage(this.Resources.GetString(Resource.String.PleaseConfirmThatYouWishToContinue));
            confirmDialog.SetPositiveButton(Resource.String.Yes, (sender, o) =>
            {
                var dialog = confirmDialog.Create();
                if(isNext)
                    this.Next();
                else
                    this.Back();
                dialog.Dismiss();
            });
            confirmDialog.SetNegativeButton(Resource.String.No, (sender, o) =>
            {
                return;
            });
            confirmDialog.Show();
        }

        /// <summary>
        /// Returns the Description of the first container work item of the given type, or null when
        /// the job has none, which leaves the container part of the description blank.
        /// </summary>
        private string GetContainerWorkItem( RouteJobEntity routejob, ContainerWorkEntity.ContainerWorkType workType )
        {
            ContainerWorkEntity containerWork = null;
            if( routejob.ContainerWorkItems.Any( x => x.WorkType == workType ) )
            {
                containerWork = routejob.ContainerWorkItems.FirstOrDefault( x => x.WorkType == workType );
            }

            return containerWork?.Description;
        }

        private void RefreshButtons()
        {
            // In read-only mode the button states set by SetReadOnlyMode are left untouched.
            if( IsReadOnly() )
                return;

            // The decrement and zero buttons are enabled only for a quantity above 0, e.g. enabled
            // at 3 and disabled at 0 or blank.
            if( !string.IsNullOrWhiteSpace( quantityText.Text ) && int.Parse( quantityText.Text ) > 0 )
            {
                sub1Button.Enabled = true;
                sub5Button.Enabled = true;
                sub10Button.Enabled = true;
                zeroButton.Enabled = true;
            }
            else
            {
                sub1Button.Enabled = false;
                sub5Button.Enabled = false;
                sub10Button.Enabled = false;
                zeroButton.Enabled = false;
            }
        }

        protected override void SetReadOnlyMode()
        {
            // The helper receives the page root and the current read-only flag.
            var root = this.View.FindViewById<LinearLayout>( Resource.Id.commentDetailsPage );
            Client.Android.Util.ReadOnlyModeHelper.EnableDisablePage(root, IsReadOnly());
        }
    }
}
