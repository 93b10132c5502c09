/*
 * Shows an activity for editing a manifest label's container type, manifest container type, unit
 * of measure and tracking quantity. The caller must fill the three spinners with
 * SetContainerTypes, SetManifestContainerTypes and SetUnitsOfMeasure before SetLabel, because
 * SetLabel selects entries by searching those stored lists. The manifest container type and
 * unit-of-measure lists each get a blank entry at index 0, which stands for "none". Save rebuilds
 * the label from the spinner positions and passes it to the Save callback. Back and the action-bar
 * home button go to Cancel instead. Picking a container type fills the tracking quantity with that
 * type's size. The exception is the first pick after a label with a stored quantity, which shows
 * the stored value instead.
 */
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Activity;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.Entity.Util;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    public class ManifestEditView : MobileActivity, SYNOLIO.Mobile.GarvoTra.Client.View.IManifestEditView, SYNOLIO.Mobile.Client.View.ITruckMovingDialog, AdapterView.IOnItemSelectedListener
    {
        /// <summary>
        /// Assigned by the caller; when null, DoBack closes the activity itself.
        /// </summary>
        public System.Action Cancel { get; set; }

        /// <summary>
        /// Receives the edited label together with the state of the check-all box.
        /// </summary>
        public System.Action<ManifestLabelEntity, bool> Save { get; set; }

        /// <summary>
        /// After SetManifestContainerTypes, index 0 is the inserted blank entry; spinner positions
        /// map one-to-one onto this list.
        /// </summary>
        private IList<ManifestContainerTypeEntity> manifestContainerTypes = new List<ManifestContainerTypeEntity>();

        private IList<ContainerTypeEntity> containerTypes = new List<ContainerTypeEntity>();

        /// <summary>
        /// Same layout as the manifest container types: a blank entry at index 0 followed by the
        /// caller's units, in spinner order.
        /// </summary>
        private List<UnitOfMeasurement> unitsOfMeasure = new List<UnitOfMeasurement>();

        private ManifestLabelEntity manifestLabel;

        /// <summary>
        /// Set by SetLabel when the label already has a quantity, so that the next container-type
        /// selection shows that quantity instead of overwriting it with the container size.
        /// </summary>
        private bool displayExistingQuantity = false;
        /// <summary>
        /// Keeps at most two decimals and groups thousands; used both when reading and when writing
        /// the tracking-quantity field.
        /// </summary>
        private readonly string trackingQuantityFormat = "##,###,##0.##";

        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);
            // The layout must be inflated before any FindViewById call here or in the setters.
            SetContentView(Resource.Layout.manifest_label_view);

            Title = Resources.GetString(Resource.String.label);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            var save = FindViewById<Button>(Resource.Id.save);
            save.Click += (s, e) => OnSavePressed();

            var back = FindViewById<Button>(Resource.Id.back);
            back.Click += (s, e) => DoBack();

            Closed += (OnClosed);

            // Routes the system back gesture through DoBack, the same path as the on-screen back
            // button.
            OnBackPressedDispatcher.AddCallback(this, new BackPressedCallback(DoBack, true));
        }

        

        /// <summary>
        /// Does nothing unless Save is assigned; otherwise it copies the current spinner choices
        /// and quantity onto the label held from SetLabel.
        /// </summary>
        private void OnSavePressed()
        {
            if (Save != null)
            {
                var containerType = GetContainerType();
                var manifestContainerType = GetManifestContainerType();

                manifestLabel.ContainerTypeId = containerType.ContainerTypeId;
                manifestLabel.ContainerType = containerType.Description;
                manifestLabel.ManifestContainerTypeCode = manifestContainerType.Code;
                manifestLabel.TrackingQuantity = GetTrackingQuantity();
                var unitOfMeasure = GetUnitOfMeasure();
                // The unit is compared by reference with the first list entry, so choosing the
                // blank row stores null rather than the placeholder Barrels unit.
                manifestLabel.UnitOfMeasurement = ReferenceEquals(unitOfMeasure, unitsOfMeasure.FirstOrDefault()) ? null : unitOfMeasure;

                var all = CheckAll();

                // Ids of zero or below are saved as null, so a placeholder without a real id
                // clears the field.
                if (manifestContainerType.ManifestContainerTypeId > 0)
                {
                    manifestLabel.ManifestContainerTypeId = manifestContainerType.ManifestContainerTypeId;
                }
                else
                {
                    manifestLabel.ManifestContainerTypeId = null;
                }

                Save(manifestLabel, all);
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var itemId = item.ItemId;
            // Home only calls Cancel when it is set; unlike DoBack it never calls Close, and the
            // item is always passed on to the base class.
            if (itemId == global::Android.Resource.Id.Home)
            {
                if (Cancel != null)
                {
                    Cancel();
                }
            }

            return base.OnOptionsItemSelected(item);
        }

       

        private void OnClosed(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Cancel takes precedence; the activity closes itself only when no Cancel handler is
        /// assigned.
        /// </summary>
        private void DoBack()
        {
            if (Cancel != null)
            {
                Cancel();
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// Empty text yields null; otherwise the text is converted, formatted with the two-decimal
        /// pattern and converted back, so extra decimals are rounded away. For example, 1234.567
        /// formats as 1,234.57 in a culture using comma grouping.
        /// </summary>
        public decimal? GetTrackingQuantity()
        {
            decimal? trackingQuantity = null;

            var et = FindViewById<EditText>(Resource.Id.tracking_quantity);
            if (!string.IsNullOrEmpty(et.Text))
            {
                var quantityString = et.Text.ConvertToDecimal().ToString(trackingQuantityFormat);
                trackingQuantity = quantityString.ConvertToDecimal();
            }

            return trackingQuantity;
        }

        /// <summary>
        /// Formats with the same pattern; for example, 1500 shows as "1,500" and 0.5 as "0.5",
        /// since the digit before the decimal point is mandatory.
        /// </summary>
        public void SetTrackingQuantity(double trackingQuantity)
        {
            var et = FindViewById<EditText>(Resource.Id.tracking_quantity);
            et.Text = trackingQuantity.ToString(trackingQuantityFormat);
        }

        public bool CheckAll()
        {
            var cb = FindViewById<CheckBox>(Resource.Id.check_all);
            return cb.Checked;
        }

        public ManifestLabelEntity GetLabel()
        {
            return manifestLabel;
        }

        /// <summary>
        /// Stores the label and shows its text fields, then selects matching spinner entries from
        /// the already loaded lists. It does not write the quantity field; that happens in
        /// OnItemSelected.
        /// </summary>
        public void SetLabel(ManifestLabelEntity label)
        {
            manifestLabel = label;

            var manifestMaterialProfileTV = FindViewById<TextView>(Resource.Id.manifest_material_profile);
            manifestMaterialProfileTV.Text = manifestLabel.ManifestMaterialProfile;

            var materialTV = FindViewById<TextView>(Resource.Id.material);
            materialTV.Text = manifestLabel.Material;

            SetContainerType();
            SetManifestContainerType();
            SetUnitOfMeasure();

            // When no quantity exists the flag stays as it was, and selecting a container type
            // fills in that type's size.
            if (manifestLabel.TrackingQuantity.HasValue)
            {
                displayExistingQuantity = true;
            }
        }

        protected override void UpdateStatus(string message)
        {
            var tv = FindViewById<TextView>(Resource.Id.status);
            tv.Text = message;
        }

        /// <summary>
        /// SelectedItemPosition is -1 when nothing is selected; that, or any position beyond the
        /// list, returns null.
        /// </summary>
        public ContainerTypeEntity GetContainerType()
        {
            var list = FindViewById<Spinner>(Resource.Id.container_type_spinner);
            var index = list.SelectedItemPosition;

            if (index >= 0 && index < containerTypes.Count)
            {
                return containerTypes[index];
            }

            return null;
        }

        public ManifestContainerTypeEntity GetManifestContainerType()
        {
            var list = FindViewById<Spinner>(Resource.Id.manifest_container_type_spinner);
            var index = list.SelectedItemPosition;

            if (index >= 0 && index < manifestContainerTypes.Count)
            {
                return manifestContainerTypes[index];
            }

            return null;
        }

        public UnitOfMeasurement GetUnitOfMeasure()
        {
            var list = FindViewById<Spinner>(Resource.Id.unit_of_measure);
            var index = list.SelectedItemPosition;

            if (index >= 0 && index < unitsOfMeasure.Count)
            {
                return unitsOfMeasure[index];
            }

            return null;
        }

        /// <summary>
        /// Selects the first container type whose id matches the label; with no match the spinner
        /// keeps its current position.
        /// </summary>
        public void SetContainerType()
        {
            for (var i = 0; i < containerTypes.Count; i++)
            {
                var containerType = containerTypes[i];
                if (containerType.ContainerTypeId == manifestLabel.ContainerTypeId)
                {
                    var list = FindViewById<Spinner>(Resource.Id.container_type_spinner);
                    list.SetSelection(i);
                    break;
                }
            }
        }

        public void SetManifestContainerType()
        {
            // A label without a manifest container type id leaves the spinner where it is,
            // normally on the blank entry.
            if (manifestLabel.ManifestContainerTypeId != null)
            {
                for (var i = 1; i < manifestContainerTypes.Count; i++) // set index start to 1 to skip the blank ManifestContainerTypeId
                {
                    var manifestContainerType = manifestContainerTypes[i];
                    if (manifestContainerType.ManifestContainerTypeId == manifestLabel.ManifestContainerTypeId)
                    {
                        var list = FindViewById<Spinner>(Resource.Id.manifest_container_type_spinner);
                        list.SetSelection(i);
                        break;
                    }
                }
            }
        }

        public void SetUnitOfMeasure()
        {
            if (manifestLabel.UnitOfMeasurement != null)
            {
                for (var i = 1; i < unitsOfMeasure.Count; i++) // set index start to 1 to skip the blank UnitOfMeasure
                {
                    var unitOfMeasure = unitsOfMeasure[i];
                    // Matching is by UnitOfMeasure value. Because the blank entry also uses
                    // Barrels, starting at index 1 keeps a Barrels label from selecting the blank
                    // row.
                    if (unitOfMeasure.UnitOfMeasure == manifestLabel.UnitOfMeasurement.UnitOfMeasure)
                    {
                        var list = FindViewById<Spinner>(Resource.Id.unit_of_measure);
                        list.SetSelection(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the caller's list, so spinner position i is containerTypes[i]; descriptions become
        /// the displayed text.
        /// </summary>
        public void SetContainerTypes(IList<ContainerTypeEntity> containerTypes)
        {
            this.containerTypes = containerTypes;
            var containerTypeNames = this.containerTypes.Select(x => x.Description).ToList();

            var adapter = new ArrayAdapter<string>(this, global::Android.Resource.Layout.SimpleSpinnerItem,
                containerTypeNames);
            adapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);

            var spinner = FindViewById<Spinner>(Resource.Id.container_type_spinner);
            spinner.Adapter = adapter;
            spinner.OnItemSelectedListener = this;
        }

        public void SetManifestContainerTypes(IList<ManifestContainerTypeEntity> manifestContainerTypes)
        {
            // The blank entry is inserted into the caller's own list, so the caller sees it as
            // well.
            var blankManifestContainerType = new ManifestContainerTypeEntity();
            blankManifestContainerType.Code = string.Empty;
            manifestContainerTypes.Insert(0, blankManifestContainerType);
            this.manifestContainerTypes = manifestContainerTypes;
            var manifestContainerTypeCodes = this.manifestContainerTypes.Select(x => x.Code).ToList();

            var adapter = new ArrayAdapter<string>(this, global::Android.Resource.Layout.SimpleSpinnerItem,
                manifestContainerTypeCodes);
            adapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);

            var spinner = FindViewById<Spinner>(Resource.Id.manifest_container_type_spinner);
            spinner.Adapter = adapter;
            spinner.OnItemSelectedListener = this;
        }

        public void SetUnitsOfMeasure(List<UnitOfMeasurement> unitsOfMeasure)
        {
            // The placeholder needs a category and unit to be a valid object, but its empty
            // description makes it show as a blank row. It is inserted into the caller's list.
            var blankUnitOfMeasure = new UnitOfMeasurement
            {
                Category = UnitOfMeasureCategory.Volume,
                UnitOfMeasure = UnitOfMeasureType.Barrels,
                Description = string.Empty,
                Code = string.Empty,
            };
            blankUnitOfMeasure.Description = string.Empty;
            unitsOfMeasure.Insert(0, blankUnitOfMeasure);
            this.unitsOfMeasure = unitsOfMeasure;
            var unitsOfMeasureCodes = this.unitsOfMeasure.Select(x => x.Description).ToList();

            var adapter = new ArrayAdapter<string>(this, global::Android.Resource.Layout.SimpleSpinnerItem,
                unitsOfMeasureCodes);
            adapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);

            var spinner = FindViewById<Spinner>(Resource.Id.unit_of_measure);
            spinner.Adapter = adapter;
            spinner.OnItemSelectedListener = this;
        }

        /// <summary>
        /// Only the container-type spinner reacts; selections on the other two spinners are read
        /// later by OnSavePressed.
        /// </summary>
        public void OnItemSelected(AdapterView parent, global::Android.Views.View view, int position, long id)
        {
            // Check whether the even triggered by the on item selected or by the method call
            if (view != null)
            {
                // Change the tracking quantity value only when user changes the ContainerType setting

                if (parent != null && parent.Id == Resource.Id.container_type_spinner)
                {
                    // Consumed once: the stored quantity is shown on the first user-driven
                    // selection, and later selections fall back to the container size.
                    if (displayExistingQuantity)
                    {
                        var et = FindViewById<EditText>(Resource.Id.tracking_quantity);
                        // Uses the decimal's default ToString rather than the two-decimal pattern,
                        // so 1234.50 shows as "1234.50" without grouping.
                        et.Text = manifestLabel.TrackingQuantity.ToString();
                        displayExistingQuantity = false;
                    }
                    else
                    {
                        // Position indexes the same list the adapter was built from, so the
                        // selected row's size is shown, formatted as in SetTrackingQuantity.
                        SetTrackingQuantity(containerTypes[position].Size);
                    }
                }
            }
        }

        /// <summary>
        /// Clearing the selection leaves the quantity field and the label unchanged.
        /// </summary>
        public void OnNothingSelected(AdapterView parent)
        {
        }
    }
}
