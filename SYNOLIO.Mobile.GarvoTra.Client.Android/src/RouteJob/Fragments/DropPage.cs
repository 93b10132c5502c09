/*
 * Runs the drop step of a route job on top of the shared scan page. The driver edits the delivered
 * container's tag, serial number, notes and type, and each edit is passed to the activity's
 * IRouteJobDropContext. OnCreateView wires the type spinner, the text fields and the navigation
 * buttons. OnResume subscribes to serial-number validation changes and calls Refresh, which
 * reloads the container types and copies the drop container's values into the fields; OnPause
 * removes the subscription. The spinner's selection handler reads containerTypes to turn a
 * position into a container type.
 */
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.Client.Android.Adapter;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments
{
    public class DropPage : ScanPage
    {
        public IRouteJobDropContext DataContext => (IRouteJobDropContext)ParentFragment.Activity;

        private Spinner containerTypeSpinner { get; set; }
        private List<ContainerTypeEntity> containerTypes { get; set; }

        public DropPage()
        {
        }

        public override global::Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
           
            // Starts empty so the selection handler's bounds check works before Refresh supplies
            // the real types.
            containerTypes = new List<ContainerTypeEntity>();

            if (view != null)
            {
                containerTypeSpinner = view.FindViewById<Spinner>(Resource.Id.containerTypeSpinner);
                if (containerTypeSpinner != null)
                {
                    containerTypeSpinner.Visibility = ViewStates.Gone;
                    containerTypeSpinner.ItemSelected += (object s, AdapterView.ItemSelectedEventArgs e) => 
                    {
                        // A position inside the list is reported to the context only when its type
                        // differs from the drop container's current type, and the page is then
                        // redrawn; any other position reports a null type. Refresh's SetSelection
                        // picks the container's own type, so this check keeps that selection from
                        // being reported as a change.
                        if ((e.Position >= 0) && (e.Position < containerTypes.Count))
                        {
                            var selectedContainer = containerTypes[e.Position];
                            var container = DataContext.RouteJob.GetContainerWorkItem(ContainerWorkEntity.ContainerWorkType.Drop);
                            if (container != null && selectedContainer.ContainerTypeId != container.ContainerTypeId)
                            {
                                this.DataContext?.DeliveredContainerTypeChanged(selectedContainer);
                                this.RefreshFragment();
                            }
                        }
                        else
                        {
                            this.DataContext?.DeliveredContainerTypeChanged(null);
                        }
                    };
                }
                
                // Establish event handlers for the buttons
                var nextButton = view.FindViewById<Button>(Resource.Id.next);
                nextButton.Click += (object s, EventArgs e) =>
                {
                    if (IsNextValid())
                    {
                        Next();
                    }
                };

                var backButton = view.FindViewById<Button>(Resource.Id.back);
                backButton.Click += (object s, EventArgs e) =>
                {
                    if (IsBackValid())
                    {
                        Back();
                    }
                };

                var containerTagEditText = view.FindViewById<AutoCompleteTextView>(Resource.Id.containerTag);
				// Every keystroke sends the tag to the context and re-checks whether Next may be
				// tapped, using the base page's rule for a mandatory serial number or tag.
				containerTagEditText.TextChanged += (s, e) =>
                {
                    this.DataContext?.DeliveredTagChanged(e.Text.ToString());
                    var nextButtonControl = view.FindViewById<Button>(Resource.Id.next);
                    nextButtonControl.Enabled = IsSerialNoOrTagMandatoryAndNotEmpty(ContainerWorkEntity.ContainerWorkType.Drop);
                };
                
                var containerSerialNoEditText = view.FindViewById<AutoCompleteTextView>(Resource.Id.containerSerialNo);
				// The serial number field follows the same pattern as the tag field: the context
				// is updated and Next is enabled or disabled.
				containerSerialNoEditText.TextChanged += (s, e) =>
                {
                    this.DataContext?.DeliveredSerialNumberChanged(e.Text.ToString());
                    var nextButtonControl = view.FindViewById<Button>(Resource.Id.next);
                    nextButtonControl.Enabled = IsSerialNoOrTagMandatoryAndNotEmpty(ContainerWorkEntity.ContainerWorkType.Drop);
                };
            }

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            // Subscribed here and removed in OnPause, so validation updates reach the page only
            // while it is resumed.
            if (DataContext != null)
            {
                this.DataContext.DeliveredSerialNumberValidationChanged += OnDeliveredSerialNumberValidationChanged;
            }

            Refresh();
        }

        public override void Refresh()
        {
            if (View != null && Activity != null)
            {
                // Container types are reloaded on each refresh before the container's type is
                // selected, because SetContainerType searches that list.
                SetContainerTypes(DataContext?.GetContainerTypes());
                var routeJob = DataContext?.RouteJob;
                if (routeJob != null)
                {
                    var container = routeJob.GetContainerWorkItem(ContainerWorkEntity.ContainerWorkType.Drop);

                    if (container != null)
                    {
                        SetTag(container.Tag);
                        SetSerialNo(container.SerialNumber);
                        SetExpectedTag(container.ExpectedTag);
                        SetExpectedSerialNumber(container.ExpectedSerialNumber);
                        SetContainerNotes(container.Notes);
                        SetContainerType(container.ContainerTypeId);
                        SetRadioButton(this.View);
						
                        // New jobs lock the container type; every other job type can change it.
                        if (routeJob.JobType == JobType.New)
                        {
                              containerTypeSpinner.Enabled = false;
                        }
                        else
                        {
                            containerTypeSpinner.Enabled = true;
                        }
                    }
                }
                
                SetReadOnlyMode();
            }
        }
        
        public override void OnPause()
        {
            if (DataContext != null)
            {
                this.DataContext.DeliveredSerialNumberValidationChanged -= OnDeliveredSerialNumberValidationChanged;
            }

            base.OnPause();
        }

        public override bool IsNextValid()
        {
            // Next passes at once when the job has not started, when the customer signature is
            // valid, or when serial or tag asset tracking is off. Only otherwise must the drop
            // container have a tag or serial number; for example, a started job with tracking on,
            // an invalid signature and both fields empty shows a toast and returns false. A
            // missing drop container returns false without a toast.
            var isCustomerSignatureValid = !this.DataContext.RouteJob.StartTime.HasValue || this.DataContext.RouteJob.IsCustomerSignatureValid;

            if ((this.DataContext?.RouteJob != null && !this.DataContext.RouteJob.IsAssetTrackingUsingSerialOrTagEnabled) || isCustomerSignatureValid)
            {
                return true;
            }

            var container = this.DataContext?.RouteJob.GetContainerWorkItem(ContainerWorkEntity.ContainerWorkType.Drop);
           
            if (container != null)
            {
                if (!this.IsSerialNoOrTagMandatoryAndNotEmpty(ContainerWorkEntity.ContainerWorkType.Drop))
                {
                    this.ShowToast(Resources.GetString(Resource.String.message_serial_no_or_tag_should_be_entered), IToastDuration.Medium, IToastType.Error);
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        public override bool IsBackValid()
        {
            return true;
        }
        
        protected void SetContainerTypes(List<ContainerTypeEntity> containerTypes)
        {
            this.containerTypes = containerTypes;
            // The adapter is built once around the type list; later calls only tell it that the
            // data changed.
            if (containerTypeSpinner.Adapter == null)
            {
                var adapter = new ObjectToStringArrayAdapter<ContainerTypeEntity>(this.ParentFragment.Activity, global::Android.Resource.Layout.SimpleSpinnerItem, this.containerTypes, x => x.Description);
                adapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);
                containerTypeSpinner.Adapter = adapter;
            }
            else
            {
                var adapter = containerTypeSpinner.Adapter as ObjectToStringArrayAdapter<ContainerTypeEntity>;
                adapter.NotifyDataSetChanged();
            }
        }

        protected override void OnContainerNotesChanged(object sender, TextChangedEventArgs e)
        {
            // Notes edits are passed to the context as the delivered container's notes.
            this.DataContext?.DeliveredContainerNotesChanged(e.Text.ToString());
        }

        private void SetContainerType(int containerTypeId)
        {
            // SelectedItem properties don't seem to be working in Xamarin Android
            // Find the index of the id instead
            var position = containerTypes.ToList().FindIndex(x => x.ContainerTypeId == containerTypeId);
            // An id that is not found gives -1, which leaves the current spinner selection
            // unchanged.
            if (position >= 0)
            {
                containerTypeSpinner.SetSelection(position);
            }
        }

        private void OnDeliveredSerialNumberValidationChanged()
        {
            // Raised by the context when delivered-serial validation changes. It does nothing if
            // the view or context is gone or inventory validation is off; otherwise it passes the
            // context's result to SetSerialNoValidation.
            if (this.View != null && Activity != null && this.DataContext != null)
            {
                if (DataContext.GetInventoryValidationEnabled())
                {
                    SetSerialNoValidation(DataContext.GetDeliveredSerialValidation());
                }
            }
        }
    }
}
