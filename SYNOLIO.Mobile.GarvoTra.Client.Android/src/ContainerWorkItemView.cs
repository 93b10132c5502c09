/*
 * Displays one container work item of a route job, lets the user edit its tag, serial number,
 * notes, container type and return location, and lists its disposals. Data is pushed in by
 * SetRouteJob, SetContainerWorkItem, SetContainerTypes and SetReturnLocations. Every edit is
 * reported back through the Action callbacks instead of being written to the entity here.
 * OnCreateActivity caches the controls in fields that the other methods use, so it must have run
 * before the setters that fill the spinners. Each resume calls Refresh, which fills the screen
 * once both the work item and route job are set, then adjusts tracking rows, match icons,
 * disposals and finally the read-only state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android;
using AndroidX.Core.Content;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Exception = System.Exception;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    public class ContainerWorkItemView : MobileActionBarActivity, IContainerWorkItemView
    {
        /// <summary>
        /// Edit callbacks, each skipped while null. The text ones also fire when Refresh assigns
        /// the entity's values to the fields, because setting EditText.Text raises TextChanged.
        /// </summary>
        public System.Action<string> TagChanged { get; set; }
        public System.Action<string> SerialChanged { get; set; }
        public System.Action<string> ContainerNotesChanged { get; set; }
        /// <summary>
        /// Receives the entity at the selected spinner position.
        /// </summary>
        public System.Action<ContainerTypeEntity> ContainerTypeChanged { get; set; }
        /// <summary>
        /// Receives null when the first location position is chosen, otherwise the entity at the
        /// chosen position.
        /// </summary>
        public System.Action<TipLocationEntity> ReturnLocationChanged { get; set; }

        private ImageButton done;
        private EditText notes;
        private EditText serial;
        private TextView expectedSerial;
        private ImageView serialMatch;
        private EditText tag;
        private TextView expectedTag;
        private ImageView tagMatch;
        private Spinner containerType;
        private Spinner location;
        private LinearLayout disposals;

        /// <summary>
        /// Source of the read-only check and the fallback tracking mode; Refresh does nothing while
        /// it is null.
        /// </summary>
        private RouteJobEntity routeJob;
        private ContainerWorkEntity containerWorkItem;

        /// <summary>
        /// Kept in the same order as the spinner entries, so a spinner position indexes this list
        /// directly.
        /// </summary>
        private List<ContainerTypeEntity> containerTypes;
        /// <summary>
        /// Same order as the location spinner entries; the selection handler indexes it by spinner
        /// position.
        /// </summary>
        private List<TipLocationEntity> returnLocations;

        /// <summary>
        /// The up arrow enabled in OnCreateActivity arrives as Home and is handled like the device
        /// back button.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // Necessary to handle back button.
                case global::Android.Resource.Id.Home:
                    base.OnBackPressed();
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        public void SetRouteJob(RouteJobEntity routeJob)
        {
            this.routeJob = routeJob;
        }

        public void SetContainerWorkItem(ContainerWorkEntity item)
        {
            containerWorkItem = item;
        }

        /// <summary>
        /// Stores the types and fills the spinner on the UI thread, then preselects the item's
        /// current type when the item is already set. Setting the adapter and selection can raise
        /// ItemSelected, whose handler builds the title from containerWorkItem, so the item should
        /// be set first.
        /// </summary>
        public void SetContainerTypes(List<ContainerTypeEntity> containerTypes)
        {
            this.containerTypes = containerTypes;

            RunOnUiThread(() =>
            {
                // Only descriptions are shown, in source order, so spinner position i still maps
                // to containerTypes[i].
                var containerTypesDisplayList = this.containerTypes.Select(x => x.Description).ToList();
                var adapter = new ArrayAdapter<string>(
               this,
               global::Android.Resource.Layout.SimpleSpinnerItem,
               containerTypesDisplayList
           );

                adapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);
                containerType.Adapter = adapter;

                if (containerWorkItem != null)
                {
                    var containerTypeIndex = this.containerTypes.FindIndex(x => x.ContainerTypeId == containerWorkItem.ContainerTypeId);
                    containerType.SetSelection(containerTypeIndex);
                }
            });
        }

        /// <summary>
        /// Works like SetContainerTypes, but for the return-location spinner and its list.
        /// </summary>
        public void SetReturnLocations(List<TipLocationEntity> returnLocations)
        {
            this.returnLocations = returnLocations;

            RunOnUiThread(() =>
            {
                var returnLocationsDisplayList = this.returnLocations.Select(x => x.Description).ToList();

                var adapter = new ArrayAdapter<string>(
               this,
               global::Android.Resource.Layout.SimpleSpinnerItem,
               returnLocationsDisplayList
           );

                adapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);
                location.Adapter = adapter;

                // A location is preselected only when the route job and its InventoryStoreId are
                // both set; otherwise the spinner stays on its first entry.
                if (this.routeJob != null)
                {
                    if (this.routeJob.InventoryStoreId != null)
                    {
                        var returnLocationsIndex = this.returnLocations.FindIndex(x => x.TipLocationId == this.routeJob.InventoryStoreId.Value);
                        location.SetSelection(returnLocationsIndex + 1);
                    }
                }
            });
        }

        /// <summary>
        /// Inflates the layout, caches every control used later and attaches the handlers; the edit
        /// handlers only report changes and refresh the match icons.
        /// </summary>
        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SetContentView(Resource.Layout.container_collection);


            done = FindViewById<ImageButton>(Resource.Id.done);
            tag = FindViewById<EditText>(Resource.Id.txt_tagValue);
            expectedTag = FindViewById<TextView>(Resource.Id.lbl_tagExpectedValue);
            tagMatch = FindViewById<ImageView>(Resource.Id.img_tagMatch);
            serial = FindViewById<EditText>(Resource.Id.txt_serialValue);
            expectedSerial = FindViewById<TextView>(Resource.Id.lbl_serialExpectedValue);
            serialMatch = FindViewById<ImageView>(Resource.Id.img_serialMatch);
            notes = FindViewById<EditText>(Resource.Id.txt_notesValue);

            containerType = FindViewById<Spinner>(Resource.Id.spn_containerTypeValue);
            location = FindViewById<Spinner>(Resource.Id.spn_locationValue);
            disposals = FindViewById<LinearLayout>(Resource.Id.Disposals);

            // Done just leaves the screen; edits have already been reported as they happened.
            done.Click += (s, e) =>
            {
                OnBackPressed();
            };

            // Each tag change is reported and the match icon is re-evaluated against the expected
            // tag.
            tag.TextChanged += (s, e) =>
            {
                if (this.TagChanged != null)
                {
                    this.TagChanged(e.Text.ToString());
                }
                this.RefreshTagMatch();
            };
            serial.TextChanged += (s, e) =>
            {
                if (this.SerialChanged != null)
                {
                    this.SerialChanged(e.Text.ToString());
                }
                this.RefreshSerialMatch();
            };
            notes.TextChanged += (s, e) =>
            {
                if (this.ContainerNotesChanged != null)
                {
                    this.ContainerNotesChanged(e.Text.ToString());
                }
            };

            // Reports the chosen type and retitles the screen as group and type description: group
            // Bins with type 240L gives "Bins - 240L". This reads containerWorkItem, which must
            // already be set.
            containerType.ItemSelected += (s, e) =>
            {
                if (this.ContainerTypeChanged != null)
                {
                    this.ContainerTypeChanged(this.containerTypes[e.Position]);
                }

                this.Title = containerWorkItem.GroupName + " - " + this.containerTypes[e.Position].Description;
            };
            location.ItemSelected += (s, e) =>
            {
                // Position 0 is treated as no location and reported as null; any later position
                // indexes returnLocations directly.
                if (e.Position > 0)
                {
                    if (this.ReturnLocationChanged != null)
                    {
                        this.ReturnLocationChanged(this.returnLocations[e.Position]);
                    }

                }
                else
                {
                    if (this.ReturnLocationChanged != null)
                    {
                        this.ReturnLocationChanged(null);
                    }
                }
            };
        }

        /// <summary>
        /// Refills the screen from the entity every time the activity returns to the foreground.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            Refresh();
        }

        /// <summary>
        /// Assumes the layout always has lblStatus.
        /// </summary>
        protected override void UpdateStatus(string message)
        {
            FindViewById<TextView>(Resource.Id.lblStatus).Text = message;
        }

        private void Refresh()
        {
            RunOnUiThread(() =>
            {
                // Nothing is filled until both the work item and the route job are set.
                if (containerWorkItem != null && routeJob != null)
                {
                    this.Title = containerWorkItem.GroupName + " - " + containerWorkItem.Description;
                    this.tag.Text = containerWorkItem.Tag;
                    this.expectedTag.Text = containerWorkItem.ExpectedTag;
                    this.serial.Text = containerWorkItem.SerialNumber;
                    this.expectedSerial.Text = containerWorkItem.ExpectedSerialNumber;
                    this.notes.Text = containerWorkItem.Notes;

                    FindViewById<TextView>(Resource.Id.lbl_containerGroupValue).Text =
                        containerWorkItem.GroupName;
                    FindViewById<TextView>(Resource.Id.lbl_containerMaterialValue).Text =
                        containerWorkItem.MaterialDescription;
                    FindViewById<TextView>(Resource.Id.lbl_siteAreaValue).Text = containerWorkItem.SiteArea;

                    // Collection/disposal specific controls.
                    switch (containerWorkItem.WorkType)
                    {
                        // Only disposal work reveals the location section; for other work types
                        // the section keeps the visibility from the layout.
                        case ContainerWorkEntity.ContainerWorkType.Disposal:
                            FindViewById<LinearLayout>(Resource.Id.Location).Visibility = ViewStates.Visible;
                            break;
                    }

                    // The completion time is shown in short time format when a timestamp exists
                    // and hidden otherwise.
                    var completedTimeLayout = FindViewById<LinearLayout>(Resource.Id.CompletedTime);
                    if (completedTimeLayout != null)
                    {
                        if (containerWorkItem.CompletedTimestamp != null)
                        {
                            completedTimeLayout.Visibility = ViewStates.Visible;
                            completedTimeLayout.FindViewById<TextView>(Resource.Id.lbl_completedTime).Text =
                                containerWorkItem.CompletedTimestamp.Value.ToShortTimeString();
                        }
                        else
                        {
                            completedTimeLayout.Visibility = ViewStates.Gone;
                        }
                    }
                    // Tracking rows and match icons come after the text fields are filled, because
                    // the match checks read those fields.
                    this.RefreshContainerTracking();
                    
                    this.RefreshTagMatch();
                    this.RefreshSerialMatch();

                    this.RefreshDisposals();

                    // Applied last so the read-only state acts on controls that are already
                    // populated; it only ever disables them.
                    this.SetReadOnlyMode();
                }
            });
        }

        /// <summary>
        /// Shows either the tag rows or the serial rows, never both, or hides all four. The
        /// container type's identification type decides when that type is found. Otherwise,
        /// including before SetContainerTypes has supplied a list, the route job's default tracking
        /// decides. An expected-value row is shown only when its expected value is not blank.
        /// </summary>
        private void RefreshContainerTracking()
        {
            RunOnUiThread(() =>
            {
                if (containerWorkItem != null && routeJob != null)
                {
                    var tagLayout = FindViewById<LinearLayout>(Resource.Id.TagTracking);
                    var expectedTagLayout = FindViewById<LinearLayout>(Resource.Id.ExpectedTagTracking);
                    var serialLayout = FindViewById<LinearLayout>(Resource.Id.SerialTracking);
                    var expectedSerialLayout = FindViewById<LinearLayout>(Resource.Id.ExpectedSerialTracking);

                    // The null-conditional lookup lets this run before the types are loaded and
                    // fall through to the route job default.
                    var containerType = this.containerTypes?.FirstOrDefault(ct => ct.ContainerTypeId == this.containerWorkItem.ContainerTypeId);
                    if (containerType != null)
                    {
                        switch (containerType.IdentificationType)
                        {
                            case ContainerTypeIdentificationType.SerialOnly:
                            case ContainerTypeIdentificationType.TagOrSerial:
                                expectedSerialLayout.Visibility = string.IsNullOrWhiteSpace(this.containerWorkItem.ExpectedSerialNumber) ? ViewStates.Gone : ViewStates.Visible;
                                serialLayout.Visibility = ViewStates.Visible;
                                tagLayout.Visibility = ViewStates.Gone;
                                expectedTagLayout.Visibility = ViewStates.Gone;
                                break;
                            case ContainerTypeIdentificationType.TagOnly:
                            case ContainerTypeIdentificationType.TagAndSerial:
                                expectedTagLayout.Visibility = string.IsNullOrWhiteSpace(this.containerWorkItem.ExpectedTag)
                                    ? ViewStates.Gone
                                    : ViewStates.Visible;
                                tagLayout.Visibility = ViewStates.Visible;
                                serialLayout.Visibility = ViewStates.Gone;
                                expectedSerialLayout.Visibility = ViewStates.Gone;
                                break;
                            default:
                                tagLayout.Visibility = ViewStates.Gone;
                                expectedTagLayout.Visibility = ViewStates.Gone;
                                serialLayout.Visibility = ViewStates.Gone;
                                expectedSerialLayout.Visibility = ViewStates.Gone;
                                break;
                        }
                    }
                    else
                    {
                        switch (routeJob.DefaultAssetTracking)
                        {
                            case AssetTrackingType.TagOnly:
                                expectedTagLayout.Visibility = string.IsNullOrWhiteSpace(this.containerWorkItem.ExpectedTag)
                                    ? ViewStates.Gone
                                    : ViewStates.Visible;
                                tagLayout.Visibility = ViewStates.Visible;
                                serialLayout.Visibility = ViewStates.Gone;
                                expectedSerialLayout.Visibility = ViewStates.Gone;
                                break;
                            case AssetTrackingType.SerialOnly:
                                expectedSerialLayout.Visibility = string.IsNullOrWhiteSpace(this.containerWorkItem.ExpectedSerialNumber) ? ViewStates.Gone : ViewStates.Visible;
                                serialLayout.Visibility = ViewStates.Visible;
                                tagLayout.Visibility = ViewStates.Gone;
                                expectedTagLayout.Visibility = ViewStates.Gone;
                                break;
                            default:
                                tagLayout.Visibility = ViewStates.Gone;
                                expectedTagLayout.Visibility = ViewStates.Gone;
                                serialLayout.Visibility = ViewStates.Gone;
                                expectedSerialLayout.Visibility = ViewStates.Gone;
                                break;
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Shows a tick or a cross only when both the expected and entered tags are non-blank, and
        /// hides the icon otherwise. The comparison is exact and case-sensitive, so "AB12" against
        /// "ab12" or "AB12 " shows the cross.
        /// </summary>
        private void RefreshTagMatch()
        {
            RunOnUiThread(() =>
            {
                if (!string.IsNullOrWhiteSpace(this.expectedTag.Text) && !string.IsNullOrWhiteSpace(this.tag.Text))
                {
                    this.tagMatch.Visibility = ViewStates.Visible;

                    if (this.tag.Text == this.expectedTag.Text)
                    {
                        this.tagMatch.Background =
                            ContextCompat.GetDrawable(this, Resource.Drawable.success_image_background);
                        this.tagMatch.SetImageResource(Resource.Drawable.tick_icon);
                    }
                    else
                    {
                        this.tagMatch.Background =
                            ContextCompat.GetDrawable(this, Resource.Drawable.error_image_background);
                        this.tagMatch.SetImageResource(Resource.Drawable.close_icon);
                    }
                }
                else
                {
                    this.tagMatch.Visibility = ViewStates.Gone;
                }
            });
        }

        /// <summary>
        /// Same rule as RefreshTagMatch, applied to the serial fields.
        /// </summary>
        private void RefreshSerialMatch()
        {
            RunOnUiThread(() =>
            {
                if (!string.IsNullOrWhiteSpace(this.expectedSerial.Text) && !string.IsNullOrWhiteSpace(this.serial.Text))
                {
                    this.serialMatch.Visibility = ViewStates.Visible;

                    if (this.serial.Text == this.expectedSerial.Text)
                    {
                        this.serialMatch.Background =
                            ContextCompat.GetDrawable(this, Resource.Drawable.success_image_background);
                        this.serialMatch.SetImageResource(Resource.Drawable.tick_icon);
                    }
                    else
                    {
                        this.serialMatch.Background =
                            ContextCompat.GetDrawable(this, Resource.Drawable.error_image_background);
                        this.serialMatch.SetImageResource(Resource.Drawable.close_icon);
                    }
                }
                else
                {
                    this.serialMatch.Visibility = ViewStates.Gone;
                }
            });
        }

        /// <summary>
        /// Rebuilds the disposal list from scratch each time, so repeated refreshes do not
        /// duplicate rows; Disposals must not be null. It touches views safely only because Refresh
        /// calls it inside its UI-thread block.
        /// </summary>
        private void RefreshDisposals()
        {
            this.disposals.RemoveAllViews();

            foreach (var disposal in this.containerWorkItem.Disposals)
            {
                // Inflated without a parent and attached afterwards by AddView.
                var disposalView = this.LayoutInflater.Inflate(Resource.Layout.container_collection_disposal, null);

                disposalView.FindViewById<TextView>(Resource.Id.lbl_disposalTicketValue).Text = disposal.Ticket;
                disposalView.FindViewById<TextView>(Resource.Id.lbl_containerMaterialValue).Text =
                    disposal.Material;
                // A null weight or volume shows as empty text, and its row is hidden below when
                // the value is null or empty.
                disposalView.FindViewById<TextView>(Resource.Id.lbl_disposalWeight).Text =
                    disposal.Weight ?? string.Empty;
                disposalView.FindViewById<TextView>(Resource.Id.lbl_disposalVolume).Text =
                    disposal.Volume ?? string.Empty;
                disposalView.FindViewById<TextView>(Resource.Id.lbl_completedTime).Text = disposal.Time;

                if (string.IsNullOrEmpty(disposal.Volume))
                {
                    disposalView.FindViewById<LinearLayout>(Resource.Id.LayoutVolume).Visibility = ViewStates.Gone;
                }

                if (string.IsNullOrEmpty(disposal.Weight))
                {
                    disposalView.FindViewById<LinearLayout>(Resource.Id.LayoutWeight).Visibility = ViewStates.Gone;
                }

                this.disposals.AddView(disposalView);
            }
        }

        /// <summary>
        /// Disables every input when the route job has not started (no StartTime) or the item is
        /// complete. Nothing re-enables them here, so once disabled they stay disabled for this
        /// activity. The done button is not touched and still leaves the screen.
        /// </summary>
        private void SetReadOnlyMode()
        {
            if (routeJob.StartTime == null || containerWorkItem.IsComplete)
            {
                this.notes.Enabled = false;
                this.tag.Enabled = false;
                this.serial.Enabled = false;
                this.location.Enabled = false;
                this.containerType.Enabled = false;
            }
        }
    }
}
