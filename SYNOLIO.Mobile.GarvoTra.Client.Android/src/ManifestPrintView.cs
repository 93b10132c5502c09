/*
 * Android activity screen for printing a manifest. The presenter fills four spinners (material
 * profiles, container types, manifest container types and units of measure) and the job details
 * through the Set methods. It then reads the user's choices back through the Get methods and acts
 * through the Print, Cancel, PrinterSetup and OnViewClosed callbacks it assigns. Each spinner's
 * list is kept in a field, so a selected position maps back to its entity by index. Choosing a
 * material profile shows its material and selects the container type with the same id, and
 * choosing a container type writes that type's size into the tracking quantity box, so container
 * types need to be set before a profile is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;

using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Entity.Util;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    /// <summary>
    /// Acts as its own item-selected listener for all four spinners; OnItemSelected tells them
    /// apart by the spinner's view id.
    /// </summary>
    public class ManifestPrintView : MobileActivity, IManifestPrintView, global::Android.Widget.AdapterView.IOnItemSelectedListener
    {
        /// <summary>
        /// Positions in the material profile spinner equal indexes in this list, since no
        /// placeholder entry is added to it.
        /// </summary>
        private IList<CustomerSiteManifestMaterialProfileEntity> _profiles = new List<CustomerSiteManifestMaterialProfileEntity>();

        private IList<ContainerTypeEntity> containerTypes = new List<ContainerTypeEntity>();

        /// <summary>
        /// After SetManifestContainerTypes this holds the blank entry at index 0 followed by the
        /// caller's items.
        /// </summary>
        private IList<ManifestContainerTypeEntity> manifestContainerTypes = new List<ManifestContainerTypeEntity>();

        private List<UnitOfMeasurement> unitsOfMeasure = new List<UnitOfMeasurement>();

        /// <summary>
        /// Custom format with group separators, at least one integer digit and at most two
        /// decimals, e.g. 1234.5 shows as 1,234.5 and 0.456 as 0.46 under a culture with comma
        /// groups and a dot decimal.
        /// </summary>
        private readonly string trackingQuantityFormat = "##,###,##0.##";

        private JobEntity _job;

        public Action OnViewClosed { get; set; }

        public Action Cancel { get; set; }

        public Action Print { get; set; }

        public Action PrinterSetup { get; set; }

        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);

            SetContentView(Resource.Layout.PrintManifestView);

            Title = Resources.GetString(Resource.String.Title_ViewManifestPrint);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            var printButton = FindViewById<Button>(Resource.Id.ManifestPrintView_PrintButton);
            printButton.Click += (s, e) =>
            {
                Print?.Invoke();
            };

            var backButton = FindViewById<Button>(Resource.Id.ManifestPrintView_Back);
            backButton.Click += (s, e) => { DoBack(); };
            // The activity's Closed event is relayed through OnClosed, which reads OnViewClosed
            // when the event fires, so whichever callback is set at that moment runs.
            Closed += OnClosed;

            // The system back action goes through DoBack just like the on-screen Back button, so
            // both honour Cancel.
            OnBackPressedDispatcher.AddCallback(this, new BackPressedCallback(DoBack, true));
        }

        private void OnClosed(object sender, EventArgs e)
        {
            OnViewClosed?.Invoke();
        }

        protected override void UpdateStatus(string message)
        {
            var status = FindViewById<TextView>(Resource.Id.ManifestPrintView_StatusText);
            status.Text = message;
        }

        public override bool OnCreateOptionsMenu(global::Android.Views.IMenu menu)
        {
            return base.OnCreateOptionsMenu(menu);
        }
        /// <summary>
        /// Home, the up arrow enabled above, runs Cancel and the printer setup item runs
        /// PrinterSetup; every item, handled or not, still reaches the base implementation.
        /// </summary>
        public override bool OnOptionsItemSelected(global::Android.Views.IMenuItem item)
        {
            switch (item.ItemId)
            {
                case global::Android.Resource.Id.Home:
                    Cancel?.Invoke();
                    break;
                case Resource.Id.action_menu_printer_setup:
                    PrinterSetup?.Invoke();
                    break;
                default:
                    return base.OnOptionsItemSelected(item);
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// With a Cancel callback set, closing is left to it; only when none is set does the
        /// activity close itself.
        /// </summary>
        private void DoBack()
        {
            if (Cancel != null)
            {
                Cancel.Invoke();
                return;
            }
            Close();
        }

        public CustomerSiteManifestMaterialProfileEntity GetMaterialProfile()
        {
            var list = FindViewById<Spinner>(Resource.Id.ManifestPrintView_MaterialProfileSpinner);
            var selectedIndex = list.SelectedItemPosition;
            // A position outside the list, such as the -1 an empty spinner reports, yields null.
            if (selectedIndex >= 0 && selectedIndex < _profiles.Count)
            {
                return _profiles[selectedIndex];
            }
            return null;
        }

        public decimal? GetTrackingQuantity()
        {
            decimal? result = null;
            var text = FindViewById<EditText>(Resource.Id.ManifestPrintView_TrackingQuantity);
            // An empty box gives null rather than zero.
            if (!String.IsNullOrEmpty(text.Text))
            {
                // The text is parsed, rounded to two decimals by formatting with
                // trackingQuantityFormat, and parsed again, e.g. 12.345 becomes 12.35 under a
                // dot-decimal culture; how group separators in the intermediate string are read
                // depends on ConvertToDecimal.
                var intermediateStr = text.Text.ConvertToDecimal().ToString(trackingQuantityFormat);
                result = intermediateStr.ConvertToDecimal();
            }
            return result;
        }


        public void SetTrackingQuantity(double trackingQuantity)
        {
            var text = FindViewById<EditText>(Resource.Id.ManifestPrintView_TrackingQuantity);
            // Whole values show without decimals, e.g. 20.0 as 20, and zero shows as 0.
            text.Text = trackingQuantity.ToString(trackingQuantityFormat);
        }

        public int GetCount()
        {
            int result = 0;
            var text = FindViewById<EditText>(Resource.Id.ManifestPrintView_Count);
            if (!String.IsNullOrEmpty(text.Text))
            {
                // Convert.ToInt32 throws FormatException for non-integer text and
                // OverflowException beyond the Int32 range.
                result = Convert.ToInt32(text.Text);
            }
            return result;
        }

        public void SetCount(int count)
        {
            var text = FindViewById<EditText>(Resource.Id.ManifestPrintView_Count);
            // Zero or negative counts leave the box empty, which GetCount reads back as 0.
            text.Text = count > 0 ? count.ToString() : "";
        }

        public void SetJob(JobEntity job)
        {
            _job = job;
            FindViewById<TextView>(Resource.Id.ManifestPrintView_CustomerName).Text = job.CustomerName;
            FindViewById<TextView>(Resource.Id.ManifestPrintView_CustomerCode).Text = job.ARAccountCode;
            FindViewById<TextView>(Resource.Id.ManifestPrintView_SiteName).Text = job.SiteName;
            FindViewById<TextView>(Resource.Id.ManifestPrintView_Address).Text = job.Address;
        }

        public void SetManifestContainerTypes(IList<ManifestContainerTypeEntity> manifestContainerTypes)
        {
            // A blank entry with an empty Code is inserted into the caller's list itself, so each
            // call adds one more; unlike the unit of measure spinner, GetManifestContainerType
            // returns this blank entity at position 0 instead of null.
            manifestContainerTypes.Insert(0, new ManifestContainerTypeEntity() { Code = string.Empty });
            this.manifestContainerTypes = manifestContainerTypes;
            var data = manifestContainerTypes.Select(x => x.Code).ToArray();

            var adapter = new ArrayAdapter<string>(this, global::Android.Resource.Layout.SimpleSpinnerItem, data);
            adapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);

            var listView = FindViewById<Spinner>(Resource.Id.ManifestPrintView_ManifestContainerType);
            listView.Adapter = adapter;
            listView.OnItemSelectedListener = this;
        }

        public void SetUnitsOfMeasure(List<UnitOfMeasurement> unitsOfMeasure)
        {
            var emptyUnitOfMeasurement = new UnitOfMeasurement()
            {
                Category = UnitOfMeasureCategory.Weight,
                UnitOfMeasure = UnitOfMeasureType.Other,
                Description = string.Empty,
                Code = string.Empty
            };
            // The caller's list is changed in place with a blank Weight/Other entry at index 0;
            // GetUnitOfMeasure at position 0 returns null, not this placeholder.
            unitsOfMeasure.Insert(0, emptyUnitOfMeasurement);

            this.unitsOfMeasure = unitsOfMeasure;
            var data = this.unitsOfMeasure.Select(x => x.Description).ToArray();

            var adapter = new ArrayAdapter<string>(this, global::Android.Resource.Layout.SimpleSpinnerItem, data);
            adapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);

            var listView = FindViewById<Spinner>(Resource.Id.ManifestPrintView_UnitOfMeasure);
            listView.Adapter = adapter;
            listView.OnItemSelectedListener = this;
        }

        public void SetContainerTypes(IList<ContainerTypeEntity> containerTypes)
        {
            // No blank entry is added here, so OnItemSelected can index containerTypes with the
            // spinner position directly.
            this.containerTypes = containerTypes;

            var data = this.containerTypes.Select(x => x.Description).ToArray();

            var adapter = new ArrayAdapter<string>(this, global::Android.Resource.Layout.SimpleSpinnerItem, data);
            adapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);

            var listView = FindViewById<Spinner>(Resource.Id.ManifestPrintView_ContainerType);
            listView.Adapter = adapter;
            listView.OnItemSelectedListener = this;
        }

        public ContainerTypeEntity GetContainerType()
        {
            var list = FindViewById<Spinner>(Resource.Id.ManifestPrintView_ContainerType);
            var selectedIndex = list.SelectedItemPosition;
            if (selectedIndex >= 0 && selectedIndex < containerTypes.Count)
            {
                return containerTypes[selectedIndex];
            }
            return null;
        }

        public ManifestContainerTypeEntity GetManifestContainerType()
        {
            var list = FindViewById<Spinner>(Resource.Id.ManifestPrintView_ManifestContainerType);
            var selectedIndex = list.SelectedItemPosition;
            if (selectedIndex >= 0 && selectedIndex < manifestContainerTypes.Count)
            {
                return manifestContainerTypes[selectedIndex];
            }
            return null;
        }

        public UnitOfMeasurement GetUnitOfMeasure()
        {
            var list = FindViewById<Spinner>(Resource.Id.ManifestPrintView_UnitOfMeasure);
            var selectedIndex = list.SelectedItemPosition;
            if (selectedIndex > 0 && selectedIndex < unitsOfMeasure.Count)
            {
                return unitsOfMeasure[selectedIndex];
            }
            return null;
        }

        public void SetMaterialProfile(CustomerSiteManifestMaterialProfileEntity profile)
        {
            int index = 0;
            // Selection is matched by ManifestMaterialProfileId; with no match the spinner keeps
            // its current selection, and a null profile throws NullReferenceException once any
            // profile is loaded.
            for (index = 0; index < _profiles.Count; ++index)
            {
                var entity = _profiles[index];
                if (entity.ManifestMaterialProfileId == profile.ManifestMaterialProfileId)
                {
                    var list = FindViewById<Spinner>(Resource.Id.ManifestPrintView_MaterialProfileSpinner);
                    list.SetSelection(index);
                    break;
                }
            }
            // Called even when nothing matched, so the material text and container type follow
            // whatever profile is now selected without waiting for the spinner's listener.
            RefreshProfileAttributes();
        }

        public void SetMaterialProfiles(IList<CustomerSiteManifestMaterialProfileEntity> profiles)
        {
            _profiles = profiles;
            var data = _profiles.Select(x => x.Description).ToArray();

            var adapter = new ArrayAdapter<string>(this, global::Android.Resource.Layout.SimpleSpinnerItem, data);
            adapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);

            var listView = FindViewById<Spinner>(Resource.Id.ManifestPrintView_MaterialProfileSpinner);
            listView.Adapter = adapter;
            listView.OnItemSelectedListener = this;
        }

        public void OnItemSelected(AdapterView parent, global::Android.Views.View view, int position, long id)
        {
            // Events with no view or no parent are ignored; manifest container type and unit of
            // measure choices need no reaction here and are only read later through their getters.
            if (view != null && parent != null)
            {
                switch (parent.Id)
                {
                    case Resource.Id.ManifestPrintView_MaterialProfileSpinner:
                        RefreshProfileAttributes();
                        break;

                    case Resource.Id.ManifestPrintView_ContainerType:
                        // Overwrites any typed tracking quantity with the chosen container's Size,
                        // e.g. a size of 20 puts 20 in the box.
                        SetTrackingQuantity(containerTypes[position].Size);
                        break;

                    default:
                        break;
                }
            }
        }

        private void RefreshProfileAttributes()
        {
            var list = FindViewById<Spinner>(Resource.Id.ManifestPrintView_MaterialProfileSpinner);
            var selectedIndex = list.SelectedItemPosition;
            if (selectedIndex >= 0 && selectedIndex < _profiles.Count)
            {
                var profile = _profiles[selectedIndex];
                FindViewById<TextView>(Resource.Id.ManifestPrintView_Material).Text = profile.Material;
                // selectedIndex is reused as the loop counter; when the container type selection
                // changes, Android calls OnItemSelected for that spinner, which then sets the
                // tracking quantity, and with no match the container type stays as it was.
                for (selectedIndex = 0; selectedIndex < containerTypes.Count; selectedIndex++)
                {
                    var type = containerTypes[selectedIndex];
                    if (type.ContainerTypeId == profile.ContainerTypeId)
                    {
                        var containerTypeSpinner = FindViewById<Spinner>(Resource.Id.ManifestPrintView_ContainerType);
                        containerTypeSpinner.SetSelection(selectedIndex);
                        break;
                    }
                }
            }
        }

        public void OnNothingSelected(AdapterView parent)
        {
        }
    }
}
