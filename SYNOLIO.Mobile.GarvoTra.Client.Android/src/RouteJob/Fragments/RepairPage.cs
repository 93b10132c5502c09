/*
 * Shows and edits the repair container of a route job inside a pager whose parent fragment's
 * activity acts as the data context. OnCreateView builds on the base scan page's layout and
 * forwards tag, serial number, notes and warranty edits to callbacks on that context, while
 * Refresh copies the job back into the fields. OnResume subscribes to serial-number validation
 * changes and then refreshes; OnPause removes that subscription and the warranty handler, so the
 * two must stay paired. Next is gated by IsNextValid, and Back is never blocked.
 */
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using System;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments
{
    using View = global::Android.Views.View;
    public class RepairPage : ScanPage
    {
        /// <summary>
        /// Position of this page in the job's pager; the overview page comes first.
        /// </summary>
        public enum IndexValue
        {
            CONTAINER = 1
        }

        private TextView jobNumberText;
        private LinearLayout jobNumberLayout;

        /// <summary>
        /// Resolved on every access by casting the parent fragment's activity, so it is only usable
        /// while this page is attached under a parent.
        /// </summary>
        public IRouteJobRepairContainerContext DataContext
        {
            get
            {
                return (IRouteJobRepairContainerContext)ParentFragment.Activity;
            }
        }

        TextView containerTypeText { get; set; }

        /// <summary>
        /// Starts empty in OnCreateView and is replaced by the context's list on each Refresh; used
        /// to look up a readable description for the container's type id.
        /// </summary>
        System.Collections.Generic.List<ContainerTypeEntity> containerTypes { get; set; }

        CheckBox isWarrantyRepair { get; set; }

        public RepairPage() {}

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);
            // Ensures the list is non-null before Refresh has run.
            containerTypes = new System.Collections.Generic.List<ContainerTypeEntity>();

            if (view != null)
            {
                containerTypeText = view.FindViewById<TextView>(Resource.Id.containerType);
                isWarrantyRepair = view.FindViewById<CheckBox>(Resource.Id.isWarrantyRepair);

                LinearLayout llWarrantyCheckBox = view.FindViewById<LinearLayout>(Resource.Id.warrantyCheckBox_LinearLayout);

                if (llWarrantyCheckBox != null)
                {
                    // The warranty checkbox row is made visible here; the repair page is where the
                    // warranty flag is edited.
                    llWarrantyCheckBox.Visibility = ViewStates.Visible;
                }

                jobNumberLayout = view.FindViewById<LinearLayout>(Resource.Id.job_number_LinearLayout);
                jobNumberText = view.FindViewById<TextView>(Resource.Id.job_number_text);
                Button btnNext = view.FindViewById<Button>(Resource.Id.Next);
                // Next only moves on when IsNextValid passes, which may show an error toast
                // instead.
                btnNext.Click += (s, e) =>
                {
                    if (IsNextValid())
                    {
                        Next();
                    }
                };

                Button btnBack = view.FindViewById<Button>(Resource.Id.Back);
                btnBack.Click += (s, e) =>
                {
                    if (IsBackValid())
                    {
                        Back();
                    }
                };

                AutoCompleteTextView repairedTag = view.FindViewById<AutoCompleteTextView>(Resource.Id.repairedTag);
                repairedTag.TextChanged += (s, e) =>
                {
                    // Each keystroke pushes the new tag to the context first, so the Next button's
                    // enabled state is computed against the updated value.
                    DataContext?.RepairedTagChanged.Invoke(e.Text.ToString());
                    btnNext.Enabled = IsSerialNoOrTagMandatoryAndNotEmpty(ContainerWorkEntity.ContainerWorkType.REPAIR);
                };

                AutoCompleteTextView repairedSerialNumber = view.FindViewById<AutoCompleteTextView>(Resource.Id.repairedSerialNumber);
                repairedSerialNumber.TextChanged += (s, e) =>
                {
                    DataContext?.RepairedSerialNumberChanged.Invoke(e.Text.ToString());
                    btnNext.Enabled = IsSerialNoOrTagMandatoryAndNotEmpty(ContainerWorkEntity.ContainerWorkType.REPAIR);
                };
            }

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            if (DataContext != null)
            {
                DataContext.RepairedSerialNumberValidationChanged += OnRepairedSerialNumberValidationChanged;
            }

            Refresh();
        }

        public override void Refresh()
        {
            if (View != null && Activity != null)
            {
                // Reloaded on each refresh so the description lookup below sees the context's
                // current types.
                containerTypes = DataContext?.GetContainerTypes();

                RouteJobEntity job = DataContext?.RouteJob;
                if (job != null)
                {
                    ContainerWorkEntity container = job.GetContainerWorkItem(ContainerWorkEntity.ContainerWorkType.REPAIR);
                    // The predicate also checks for a null container, so with no repair item every
                    // element fails and containerType is null.
                    ContainerTypeEntity containerType = containerTypes.FirstOrDefault(x => container != null && x.GetId() == container.ContainerTypeId);

                    jobNumberText.Text = job.JobReference;
                    jobNumberLayout.Visibility = job.JobReference.ToVisibility();

                    if (container != null)
                    {
                        SetTag(container.Tag);
                        SetSerialNo(container.SerialNumber);
                        SetExpectedTag(container.ExpectedTag);
                        SetExpectedSerialNumber(container.ExpectedSerialNumber);
                        SetContainerNotes(container.Notes);

                        if (containerType != null)
                        {
                            SetContainerType(containerType.Description);
                        }
                        else
                        {
                            SetContainerType(container.Description);
                        }

                        if (container.IsInWarranty.HasValue)
                        {
                            // A null IsInWarranty leaves the checkbox in whatever state it already
                            // has.
                            isWarrantyRepair.Checked = container.IsInWarranty.Value;
                        }

                        // Attached only after the checkbox is set from the entity, so loading the
                        // stored value does not fire WarrantyChanged back to the context.
                        isWarrantyRepair.CheckedChange += OnWarrantyCheckChanged;
                    }
                }

                SetReadOnlyMode();
            }
        }

        public override void OnPause()
        {
            if (this.DataContext != null)
            {
                DataContext.RepairedSerialNumberValidationChanged -= OnRepairedSerialNumberValidationChanged;
            }

            // isWarrantyRepair is only assigned when a view was created, so the detach is skipped
            // otherwise.
            if (View != null && Activity != null)
            {
                isWarrantyRepair.CheckedChange -= OnWarrantyCheckChanged;
            }

            base.OnPause();
        }

        public override bool IsNextValid()
        {
            // By operator precedence this reads (job present and serial/tag tracking disabled) or
            // read-only; either case passes without checks. For example, a read-only page passes
            // even when tracking is on.
            if (DataContext?.RouteJob != null && !DataContext.RouteJob.IsAssetTrackingUsingSerialOrTagEnabled || IsReadOnly())
            {
                return true;
            }

            // With tracking on, a job with no repair item fails without a toast, while a present
            // item must pass the serial/tag check or an error toast is shown.
            ContainerWorkEntity repairItem = DataContext?.RouteJob.GetContainerWorkItem(ContainerWorkEntity.ContainerWorkType.REPAIR);
            if (repairItem != null)
            {
                if (!IsSerialNoOrTagMandatoryAndNotEmpty(ContainerWorkEntity.ContainerWorkType.REPAIR))
                {
                    ShowToast(Resources.GetString(Resource.String.route_and_job_validation_tag_or_serial_no_mandatory), IToastDuration.Long, IToastType.Error);
                    return false;
                }

                return true;
            }

            return false;
        }

        public override bool IsBackValid()
        {
            return true;
        }

        /// <summary>
        /// Overrides the base page's notes hook so notes typed here go to the repaired container's
        /// notes callback.
        /// </summary>
        protected override void OnContainerNotesChanged(object sender, TextChangedEventArgs e)
        {
            DataContext?.RepairedContainerNotesChanged.Invoke(e.Text.ToString());
        }

        private void OnWarrantyCheckChanged(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // The null-conditional invoke means a context without a warranty callback simply
            // ignores the change.
            DataContext?.WarrantyChanged?.Invoke(e.IsChecked);
        }

        private void OnRepairedSerialNumberValidationChanged()
        {
            // The repaired serial validation is only pushed into the field while the page is
            // attached and the context reports inventory validation as enabled.
            if (View != null && Activity != null && DataContext != null && DataContext.GetInventoryValidationEnabled())
            {
                SetSerialNoValidation(DataContext.GetRepairedSerialValidation());
            }
        }
    }
}
