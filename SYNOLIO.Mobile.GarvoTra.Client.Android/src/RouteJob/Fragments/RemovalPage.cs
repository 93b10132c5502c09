/*
 * RemovalPage is the route-job page where a driver records the container being removed: its tag or
 * serial number, its container type and notes. It builds on ScanPage and talks to the hosting
 * activity through IRouteJobRemovalContext. OnCreateView wires the controls so that each edit is
 * pushed to that context at once. Refresh reads the removal work item back into the controls.
 * OnResume subscribes to serial-validation updates and refreshes the page, and OnPause
 * unsubscribes again. Typed tags and serials are checked against the job's associated containers,
 * and IsNextValid decides whether the user may move on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;

using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android.Adapter;
using static Android.Resource;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments
{
    using View = global::Android.Views.View;
    public class RemovalPage : ScanPage
    {
        /// <summary>
        /// Position of this page in the job's pager; the overview page comes first.
        /// </summary>
        public enum IndexValue
        {
            CONTAINER = 1
        }

        /// <summary>
        /// Hides the base member and casts the parent fragment's activity on every access, so that
        /// activity must implement IRouteJobRemovalContext. When the activity is null the cast
        /// gives null, which is why later code uses null-conditional calls.
        /// </summary>
        public new IRouteJobRemovalContext DataContext => (IRouteJobRemovalContext)ParentFragment.Activity;
        private Spinner containerTypeSpinner { get; set; }
        /// <summary>
        /// Backs the container-type spinner. The ItemSelected handler indexes into it by position,
        /// and SetContainerTypes replaces it whenever the page refreshes.
        /// </summary>
        private IList<ContainerTypeEntity> containerTypes { get; set; }
        /// <summary>
        /// Root view kept from OnCreateView so that OnRadioButtonChanged, which runs outside view
        /// creation, can still find the error labels.
        /// </summary>
        View view;

        public RemovalPage()
            : base()
        {
            // Subscribed in the constructor so that every switch between tag and serial mode
            // rechecks the error labels for the newly chosen field.
            RadioButtonChangedAction += (i) => { OnRadioButtonChanged(i); };
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = base.OnCreateView(inflater, container, savedInstanceState);
            // Starts as an empty list so the spinner's bounds check works even before Refresh
            // supplies the real container types.
            containerTypes = new List<ContainerTypeEntity>();

            if (view != null)
            {
                containerTypeSpinner = view.FindViewById<Spinner>(Resource.Id.spinnerContainerType);
                if (containerTypeSpinner != null)
                {
                    containerTypeSpinner.Visibility = ViewStates.Gone;
                    containerTypeSpinner.ItemSelected += (s, e) =>
                    {
                        // A position outside the list clears the removed container type by passing
                        // null to the context.
                        if (e.Position >= 0 && e.Position < containerTypes.Count)
                        {
                            var containerType = containerTypes[e.Position];
                            var containerWorkEntity = DataContext.RouteJob.GetContainerWorkItem(ContainerWorkEntity.ContainerWorkType.Removal);
                            // The change is reported only when the chosen type differs from the
                            // removal work item's type. When Refresh calls SetContainerType with
                            // the stored id, the selection event matches and does not trigger
                            // another RefreshFragment. If there is no removal work item, nothing
                            // is reported.
                            if (containerWorkEntity != null && containerType.ContainerTypeId != containerWorkEntity.ContainerTypeId)
                            {
                                DataContext?.RemovedContainerTypeChanged(containerType);
                                RefreshFragment();
                            }
                        }
                        else
                        {
                            DataContext?.RemovedContainerTypeChanged(((ContainerTypeEntity)null));
                        }
                    };
                }

                var btnNext = view.FindViewById<Button>(Resource.Id.button_next);
                // Next and Back run only when their validity checks pass; IsNextValid shows its
                // own warning toast when it blocks.
                btnNext.Click += (s, e) =>
                {
                    if (IsNextValid())
                    {
                        Next();
                    }
                };

                var btnBack = view.FindViewById<Button>(Resource.Id.button_back);
                btnBack.Click += (s, e) =>
                {
                    if (IsBackValid())
                    {
                        Back();
                    }
                };

                var tagTextBox = view.FindViewById<AutoCompleteTextView>(Resource.Id.editTextTag);
                var serialTextBox = view.FindViewById<AutoCompleteTextView>(Resource.Id.editTextSerialNumber);

                // Autocomplete suggestions are attached only when the job has associated
                // containers. Blank tags and serials are filtered out, so a field gets a list only
                // when at least one real value exists.
                if (DataContext.RouteJob.AssociatedContainers?.Count > 0)
                {
                    var tags = DataContext.RouteJob.AssociatedContainers.Where(x => !string.IsNullOrWhiteSpace(x.Tag));
                    var serials = DataContext.RouteJob.AssociatedContainers.Where(x => !string.IsNullOrWhiteSpace(x.SerialNumber));

                    if (tags != null && tags.Count() > 0)
                    {
                        var adapter = new ArrayAdapter<string>(this.Context, Resource.Layout.autocomplete_item, tags.Select(x => x.Tag).ToList());
                        tagTextBox.Adapter = adapter;
                        // Adds a drop-down arrow at the end of the box to show that a suggestion
                        // list is available.
                        tagTextBox.SetCompoundDrawablesRelativeWithIntrinsicBounds(null, null, Resources.GetDrawable(Resource.Drawable.baseline_arrow_drop_down_black_48), null);
                    }
                    if (serials != null && serials.Count() > 0)
                    {
                        var adapter = new ArrayAdapter<string>(this.Context, Resource.Layout.autocomplete_item, serials.Select(x => x.SerialNumber).ToList());
                        serialTextBox.Adapter = adapter;
                        serialTextBox.SetCompoundDrawablesRelativeWithIntrinsicBounds(null, null, Resources.GetDrawable(Resource.Drawable.baseline_arrow_drop_down_black_48), null);
                    }
                }


                // With a threshold of 1, suggestions start filtering after the first typed
                // character.
                tagTextBox.Threshold = 1;

                // Touching an empty box opens the full suggestion list, focuses the box and shows
                // the keyboard. When it already has text, the touch is marked unhandled so the
                // widget's default touch handling runs.
                tagTextBox.Touch += (s, e) =>
                {
                    if (string.IsNullOrWhiteSpace(tagTextBox.Text))
                    {
                        tagTextBox.ShowDropDown();
                        tagTextBox.RequestFocus();

                        ShowKeyboard(tagTextBox);
                    }
                    else
                    {
                        e.Handled = false;
                    }
                };

                tagTextBox.FocusChange += (s, e) =>
                {
                    if (!e.HasFocus)
                    {
                        HideKeyboard(tagTextBox);
                    }
                };

                // Each edit updates the tag error label, stores the tag in the context and
                // re-enables Next only when the mandatory serial-or-tag rule for removal is met.
                tagTextBox.TextChanged += (s, e) =>
                {
                    CheckForTagError(view, e.Text.ToString());

                    DataContext?.RemovedTagChanged(e.Text.ToString());
                    btnNext.Enabled = IsSerialNoOrTagMandatoryAndNotEmpty(ContainerWorkEntity.ContainerWorkType.Removal);
                };

                // Same threshold as the tag box: suggestions appear after one character.
                serialTextBox.Threshold = 1;

                // Mirrors the tag box: an empty box opens its full list with the keyboard,
                // otherwise default touch handling runs.
                serialTextBox.Touch += (s, e) =>
                {
                    if (string.IsNullOrWhiteSpace(serialTextBox.Text))
                    {
                        serialTextBox.ShowDropDown();
                        serialTextBox.RequestFocus();

                        ShowKeyboard(serialTextBox);
                    }
                    else
                    {
                        e.Handled = false;
                    }
                };

                serialTextBox.FocusChange += (s, e) =>
                {
                    if (!e.HasFocus)
                    {
                        HideKeyboard(serialTextBox);
                    }
                };

                // Note the argument order (text, view) here, which is the reverse of
                // CheckForTagError.
                serialTextBox.TextChanged += (s, e) =>
                {
                    CheckForSerialError(e.Text.ToString(), view);

                    DataContext?.RemovedSerialNumberChanged(e.Text.ToString());
                    btnNext.Enabled = IsSerialNoOrTagMandatoryAndNotEmpty(ContainerWorkEntity.ContainerWorkType.Removal);
                };
            }

            return view;
        }

        private void ShowKeyboard(AutoCompleteTextView serialNumber)
        {
            var inputManager = (global::Android.Views.InputMethods.InputMethodManager)Context.GetSystemService(global::Android.Content.Context.InputMethodService);
            // The Implicit flag asks for the keyboard without forcing it, as a focus-driven
            // request.
            inputManager.ShowSoftInput(serialNumber, global::Android.Views.InputMethods.ShowFlags.Implicit);
        }

        private void HideKeyboard(AutoCompleteTextView serialNumber)
        {
            var inputManager = (global::Android.Views.InputMethods.InputMethodManager)Context.GetSystemService(global::Android.Content.Context.InputMethodService);
            // NotAlways hides the keyboard unless it was explicitly forced open.
            inputManager.HideSoftInputFromWindow(serialNumber.WindowToken, global::Android.Views.InputMethods.HideSoftInputFlags.NotAlways);
        }

        /// <summary>
        /// When the mode changes, the inactive field's error label is hidden and the active field's
        /// current text is checked again. This way only the error for the field in use can be
        /// shown.
        /// </summary>
        private void OnRadioButtonChanged(RouteJobInputFieldMode mode)
        {
            if (view != null)
            {
                if (mode == RouteJobInputFieldMode.UseSerialNumber)
                {
                    view.FindViewById<TextView>(Resource.Id.textViewTagError).Visibility = ViewStates.Gone;
                    var serialNumber = view.FindViewById<AutoCompleteTextView>(Resource.Id.editTextSerialNumber).Text;
                    CheckForSerialError(serialNumber, view);
                }
                else if (mode == RouteJobInputFieldMode.UseTag)
                {
                    view.FindViewById<TextView>(Resource.Id.textViewSerialError).Visibility = ViewStates.Gone;
                    CheckForTagError(view, view.FindViewById<AutoCompleteTextView>(Resource.Id.editTextTag).Text);
                }
            }
        }

        /// <summary>
        /// The error label is shown only when serial mode is active, the text is not blank, the job
        /// has associated containers and none of them has exactly this serial number. The ==
        /// comparison is case-sensitive: with serials "A1" and "B2", typing "a1" shows the error.
        /// Every other case hides the label.
        /// </summary>
        private void CheckForSerialError(string text, View view)
        {
            if (DataContext.RouteJobInputField == RouteJobInputFieldMode.UseSerialNumber && !string.IsNullOrWhiteSpace(text))
            {
                if (DataContext.RouteJob.AssociatedContainers?.Count > 0)
                {
                    if (!DataContext.RouteJob.AssociatedContainers.Any(x => x.SerialNumber == text))
                    {
                        view.FindViewById<TextView>(Resource.Id.textViewSerialError).Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        view.FindViewById<TextView>(Resource.Id.textViewSerialError).Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    view.FindViewById<TextView>(Resource.Id.textViewSerialError).Visibility = ViewStates.Gone;
                }
            }
            else
            {
                view.FindViewById<TextView>(Resource.Id.textViewSerialError).Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Same rule as CheckForSerialError, applied to tags in tag mode: for example, with tags
        /// "T1" and "T2", typing "T3" shows the tag error.
        /// </summary>
        private void CheckForTagError(View view, string text)
        {
            if (DataContext.RouteJobInputField == RouteJobInputFieldMode.UseTag && !string.IsNullOrWhiteSpace(text))
            {
                if (DataContext.RouteJob.AssociatedContainers?.Count > 0)
                {
                    if (!DataContext.RouteJob.AssociatedContainers.Any(x => x.Tag == text))
                    {
                        view.FindViewById<TextView>(Resource.Id.textViewTagError).Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        view.FindViewById<TextView>(Resource.Id.textViewTagError).Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    view.FindViewById<TextView>(Resource.Id.textViewTagError).Visibility = ViewStates.Gone;
                }
            }
            else
            {
                view.FindViewById<TextView>(Resource.Id.textViewTagError).Visibility = ViewStates.Gone;
            }
        }

        public override void OnResume()
        {
            base.OnResume();

            if (DataContext != null)
            {
                // The subscription here is paired with the unsubscribe in OnPause, so the handler
                // is attached at most once per resume.
                DataContext.RemovedSerialNumberValidationChanged += OnRemovedSerialNumberValidationChanged;
            }
            Refresh();
        }

        public override void Refresh()
        {
            // Refresh does nothing until the fragment has a view and is attached to an activity.
            if (View != null && Activity != null)
            {
                // The container types are loaded first so that SetContainerType, further down, can
                // find the stored type's position in the list.
                SetContainerTypes(DataContext?.GetContainerTypes());

                var routeJob = DataContext?.RouteJob;

                if (routeJob != null)
                {
                    var removalContainer = routeJob.GetContainerWorkItem(ContainerWorkEntity.ContainerWorkType.Removal);
                    if (removalContainer != null)
                    {

                        SetTag(removalContainer.Tag);
                        SetSerialNo(removalContainer.SerialNumber);
                        SetExpectedTag(removalContainer.ExpectedTag);
                        SetExpectedSerialNumber(removalContainer.ExpectedSerialNumber);
                        SetContainerNotes(removalContainer.Notes);
                        SetContainerType(removalContainer.ContainerTypeId);

                        // The radio-button state is set only when a removal work item exists;
                        // read-only mode below is applied in every case.
                        SetRadioButton(View);
                    }
                }

                SetReadOnlyMode();
            }
        }

        public override void OnPause()
        {
            if (DataContext != null)
            {
                DataContext.RemovedSerialNumberValidationChanged -= OnRemovedSerialNumberValidationChanged;
            }

            base.OnPause();
        }

        public override bool IsNextValid()
        {
            // && binds tighter than ||, so the check passes at once either when the job exists
            // with serial-or-tag asset tracking disabled, or when the page is read-only.
            if (DataContext?.RouteJob != null && !DataContext.RouteJob.IsAssetTrackingUsingSerialOrTagEnabled || IsReadOnly())
                return true;

            var removalContainer = DataContext?.RouteJob.GetContainerWorkItem(ContainerWorkEntity.ContainerWorkType.Removal);
            // If a removal work item exists but the required serial number or tag is empty, a
            // warning toast is shown and navigation is blocked.
            if (removalContainer != null && !IsSerialNoOrTagMandatoryAndNotEmpty(ContainerWorkEntity.ContainerWorkType.Removal))
            {
                ShowToast(Resources.GetString(Resource.String.error_serial_no_tag_mandatory_for_serialised_asset), IToastDuration.Long, IToastType.Warning);
                return false;
            }

            //Validation
            if (DataContext?.RouteJob != null)
            {
                // When the app configuration makes a yard location mandatory, a tracked asset with
                // no InventoryStoreId blocks Next with a warning toast.
                if (SYNOLIO.Mobile.Client.ApplicationManager.Instance.GetConfiguration().IsYardLocationMandatory && DataContext.RouteJob.IsAssetTrackingUsingSerialOrTagEnabled && DataContext?.RouteJob?.InventoryStoreId == null)
                {
                    ShowToast(Resources.GetString(Resource.String.error_yard_location_mandatory_for_serialised_asset), IToastDuration.Long, IToastType.Warning);
                    return false;
                }
                return true;
            }

            // Without a route job there is nothing to validate against, so Next is refused.
            return false;
        }

        public override bool IsBackValid()
        {
            return true;
        }

        /// <summary>
        /// The first call creates the adapter, which shows each type's Description. Later calls
        /// only notify the existing adapter that its data changed. The spinner must already have
        /// been found in OnCreateView.
        /// </summary>
        protected void SetContainerTypes(List<ContainerTypeEntity> containerTypes)
        {
            this.containerTypes = containerTypes;
            if (containerTypeSpinner.Adapter == null)
            {
                var adapter = new ObjectToStringArrayAdapter<ContainerTypeEntity>(ParentFragment.Activity, Layout.SimpleSpinnerItem, this.containerTypes, (x) => x.Description);
                adapter.SetDropDownViewResource(Layout.SimpleSpinnerDropDownItem);
                containerTypeSpinner.Adapter = adapter;
            }
            else
            {
                (containerTypeSpinner.Adapter as ObjectToStringArrayAdapter<ContainerTypeEntity>).NotifyDataSetChanged();
            }
        }

        protected override void OnContainerNotesChanged(object sender, global::Android.Text.TextChangedEventArgs e)
        {
            // Notes edits are forwarded to the context as removal notes rather than to the base
            // page's handling.
            DataContext?.RemovedContainerNotesChanged(e.Text.ToString());
        }

        private void SetContainerType(int containerTypeId)
        {
            // FindIndex returns -1 when no type has this id; in that case the spinner keeps its
            // current selection.
            var position = containerTypes.ToList().FindIndex(x => x.ContainerTypeId == containerTypeId);
            if (position >= 0)
            {
                containerTypeSpinner.SetSelection(position);
            }
        }

        private void OnRemovedSerialNumberValidationChanged()
        {
            // The validation result is applied only while the page is attached and the context
            // reports inventory validation as enabled.
            if (View != null && Activity != null && DataContext != null && DataContext.GetInventoryValidationEnabled())
            {
                SetSerialNoValidation(DataContext.GetRemovedSerialValidation());
            }
        }
    }
}
