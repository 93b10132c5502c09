/*
 * Prints a chosen number of manifest labels on a Bluetooth printer and records each printed label
 * as an entity. On activation it tears down any earlier connection and polling thread and starts a
 * background thread that reconnects to the configured printer every 10 seconds. It also loads
 * manifest container types, units, the job's customer-site material profiles and container types
 * into the view. Printing fills a ZPL template taken from system configuration with profile and
 * job values, writes one copy per label and saves a ManifestLabelEntity for each successful write.
 * Deactivation and closing stop polling and disconnect, and deactivation keeps the selected
 * profile and count for the next activation.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.UnitOfMeasure;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Bluetooth;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public class ManifestPrintController : GarvoTraBaseController<IManifestPrintView>
    {
        /// <summary>
        /// _count and _selectedProfile are read from the view in OnDeactivated and pushed back into
        /// it in OnActivated.
        /// </summary>
        int _count;
        /// <summary>
        /// KillBluetoothConnectionThread clears this and it is set after
        /// StartBluetoothConnectionThread; _killBluetoothConnectionThread is the flag the polling
        /// loop checks before each pass.
        /// </summary>
        bool _isBluetoothThreadStarted;
        bool _killBluetoothConnectionThread;
        CustomerSiteManifestMaterialProfileEntity _selectedProfile;
        List<CustomerSiteManifestMaterialProfileEntity> _profiles = new List<CustomerSiteManifestMaterialProfileEntity>();

        public ManifestPrintController(IBroadcastController broadcastController, IToaster toaster) : base(broadcastController, toaster)
        {
        }

        IList<ContainerTypeEntity> containerTypes = new List<ContainerTypeEntity>();
        IList<ManifestContainerTypeEntity> manifestContainerTypes = new List<ManifestContainerTypeEntity>();
        List<UnitOfMeasurement> unitsOfMeasure = new List<UnitOfMeasurement>();

        public CustomerSiteManifestMaterialProfileEntity CustomerSiteManifestMaterialProfile { get; set; }
        /// <summary>
        /// Job must be set before activation, because profile filtering, the label template and the
        /// saved labels all read it.
        /// </summary>
        public JobEntity Job { get; set; }
        public ScheduleEntity Schedule { get; set; }

        public override void AttachView(IManifestPrintView viewType)
        {
            View.Cancel += OnCancel;
            View.Print += OnPrint;
        }

        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);
            KillBluetoothConnectionThread();
            KillBluetoothConnection();

            // time for the old one to go
            Thread.Sleep(500);

            // KillBluetoothConnectionThread has just cleared _isBluetoothThreadStarted, so the
            // printer device setting alone decides whether polling starts; the result of the
            // enable request is neither awaited nor used.
            if (!_isBluetoothThreadStarted && !string.IsNullOrEmpty(GarvoTraConfigurationCollection.Instance.BluetoothPrinterDevice))
            {
                Broadcast(new EnableBluetoothMessage(this, (success) =>
                {
                }));
                StartBluetoothConnectionThread();
                _isBluetoothThreadStarted = true;
            }
            LoadManifestContainerTypes();
            View.SetManifestContainerTypes(manifestContainerTypes);
            LoadUnitsOfMeasure();
            View.SetUnitsOfMeasure(unitsOfMeasure);
            LoadManifestProfiles();
            View.SetMaterialProfiles(_profiles);
            LoadContainerTypes();
            View.SetContainerTypes(containerTypes);
            if (_selectedProfile != null) View.SetMaterialProfile(_selectedProfile);
            if (Job != null)
            {
                View.SetJob(Job);
                // The schedule supplies the accumulation start date in PrintLabels when the job
                // has no JobDate.
                Broadcast(new GetEntityByIdMessage<CollectionScheduleEntity>(Job.ScheduleId, false, (schedule) =>
                {
                    Schedule = schedule;
                }));
            }
            View.SetCount(_count);
        }

        protected override void OnClosed(object sender, EventArgs e)
        {
            KillBluetoothConnectionThread();
            KillBluetoothConnection();

            base.OnClosed(sender, e);
        }

        protected override void OnDeactivated(object sender, EventArgs e)
        {
            KillBluetoothConnectionThread();
            KillBluetoothConnection();
            _selectedProfile = View.GetMaterialProfile();
            _count = View.GetCount();
            base.OnDeactivated(sender, e);
        }

        void CheckBluetoothConnectionThread()
        {
            // The flag is checked once per pass, so after it is raised the loop can keep running
            // for up to the 10-second sleep before it ends. Each pass asks whether the printer is
            // connected and reconnects if it is not, and an exception is reported as a
            // notification without stopping the loop.
            while (!_killBluetoothConnectionThread)
            {
                try
                {
                    Broadcast(new BluetoothConnectedMessage(this, (isConnected) =>
                    {
                        if (!isConnected) InitBluetoothConnection();
                    }));
                }
                catch (Exception ex)
                {
                    Broadcast(new NotificationMessage(ex, nameof(CheckBluetoothConnectionThread)));
                }

                Thread.Sleep(10000);
            }
        }

        void InitBluetoothConnection()
        {
            // Nothing happens without a configured address or while Bluetooth is disabled. The
            // empty read and disconnect handlers mean incoming data and drop notices are ignored,
            // which leaves reconnection to the polling loop.
            var deviceAddress = GarvoTraConfigurationCollection.Instance.BluetoothPrinterDeviceAddress;
            if (!string.IsNullOrEmpty(deviceAddress))
            {
                Broadcast(new BluetoothEnabledMessage(this, (enabled) =>
                {
                    if (enabled)
                    {
                        Action<byte[]> read = (data) => { };
                        Action<bool> onDisconnect = (isConnected) => { };
                        Broadcast(new BluetoothConnectMessage(this, deviceAddress, null, onDisconnect, read));
                    }
                }));
            }
        }

        void KillBluetoothConnection()
        {
            // A disconnect is sent only when the connection check reports connected.
            Broadcast(new BluetoothConnectedMessage(this, (isConnected) =>
            {
                if (isConnected)
                {
                    Broadcast(new BluetoothDisconnectMessage(this, null));
                }
            }));
        }

        void KillBluetoothConnectionThread()
        {
            // This only raises the flag and clears the started marker; the thread itself is not
            // waited on.
            _killBluetoothConnectionThread = true;
            _isBluetoothThreadStarted = false;
        }

        void LoadContainerTypes()
        {
            Broadcast(new GetAllEntitiesMessage<ContainerTypeEntity>(true, (containerTypes) =>
            {
                this.containerTypes = containerTypes;
            }));
        }

        void LoadManifestContainerTypes()
        {
            Broadcast(new GetAllEntitiesMessage<ManifestContainerTypeEntity>(true, (manifestContainerTypes) =>
            {
                this.manifestContainerTypes = manifestContainerTypes;
            }));
        }

        void LoadUnitsOfMeasure()
        {
            // This is the same weight-and-volume list, sorted by Description, that the edit screen
            // offers.
            unitsOfMeasure.Clear();

            unitsOfMeasure.AddRange(UnitOfMeasureHelper.UOMs.Where(x => x.Category == UnitOfMeasureCategory.Weight));
            unitsOfMeasure.AddRange(UnitOfMeasureHelper.UOMs.Where(x => x.Category == UnitOfMeasureCategory.Volume));
            unitsOfMeasure = unitsOfMeasure.OrderBy(x => x.Description).ToList();
        }

        void LoadManifestProfiles()
        {
            Broadcast(new GetAllEntitiesMessage<CustomerSiteManifestMaterialProfileEntity>(true, (profiles) =>
            {
                // filter to only this job's customer site
                List<CustomerSiteManifestMaterialProfileEntity> finalProfiles = new List<CustomerSiteManifestMaterialProfileEntity>();
                // Profiles for other customer sites are dropped, and the field is replaced by the
                // new list.
                finalProfiles.AddRange(profiles.Where(x => x.CustomerSiteId == Job.CustomerSiteId));
                _profiles = finalProfiles;
            }));
        }

        void OnCancel()
        {
            Close();
        }

        void OnPrint()
        {
            // The selected container type's id is written into the selected profile object
            // itself, and SaveLabelEntity later copies it to each label.
            var count = View.GetCount();
            var profile = View.GetMaterialProfile();
            var containerType = View.GetContainerType();
            if (profile != null && containerType != null)
            {
                profile.ContainerTypeId = containerType.ContainerTypeId;
            }
            // A count of zero or less shows an error and nothing is printed; without a profile
            // nothing is printed either.
            if (count > 0)
            {
                if (profile == null) return;
                Broadcast(new BluetoothConnectedMessage(this, (isConnected) =>
                {
                    if (!isConnected)
                    {
                        Broadcast(new ShowMessageDialogMessage(this, strings.Error, SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.ManifestPrint_NoBluetooth));
                    }
                    else
                    {
                        PrintLabels(count, profile);
                    }
                }));
            }
            else
            {
                Broadcast(new ShowMessageDialogMessage(this, strings.Error, SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.ManifestPrintCountError));
            }
        }

        /// <summary>
        /// These are the placeholders looked for in the ZPL template, and PrintLabels swaps each
        /// one for a profile or job value. A placeholder the template does not contain changes
        /// nothing.
        /// </summary>
        const string ZPLToken_EPACodes = "##EPA_CODES##";
        const string ZPLToken_StateCodes = "##STATE_CODES##";
        const string ZPLToken_DOTShippingName = "##DOT_SHIPPING_NAME##";
        const string ZPLToken_MaterialName = "##MATERIAL_NAME##";
        const string ZPLToken_Barcode = "##BARCODE##";
        const string ZPLToken_ProfileNum = "##PROFILE_NUM##";
        const string ZPLToken_EPAID = "##EPA_ID##";
        const string ZPLToken_SiteName = "##SITE_NAME##";
        const string ZPLToken_SiteAddress = "##SITE_ADDRESS##";
        const string ZPLToken_SitePhone = "##SITE_PHONE##";
        const string ZPLToken_ReceiptNum = "##RECEIPT_NUM##";
        const string ZPLToken_Handling = "##HANDLING##";
        const string ZPLToken_AccumStartDate = "##ACCUM_STARTDATE##";


        void PrintLabels(int count, CustomerSiteManifestMaterialProfileEntity profile)
        {
            Broadcast(new GetAllEntitiesMessage<SystemConfigurationEntity>(true, (sysconfigs) =>
            {
                // The template is the first configuration entry with the manifest-label key and a
                // non-empty value; without one an error dialog is shown and the screen stays open.
                SystemConfigurationEntity zplConfig = null;
                foreach (var config in sysconfigs)
                {
                    if (config.Name == SystemConfigurationEntity.Key_ManifestLabelZPL && !string.IsNullOrEmpty(config.Value))
                    {
                        zplConfig = config;
                        break;
                    }
                }
                if (zplConfig != null)
                {
                    for (int i = 0; i < count; i++)
                    {
                        // Each copy starts from a freshly HTML-decoded template because Replace
                        // returns new strings, and a null field value removes its placeholder.
                        var zpl = WebUtility.HtmlDecode(zplConfig.Value);
                        zpl = zpl.Replace(ZPLToken_EPACodes, profile.HazMatCodes);
                        zpl = zpl.Replace(ZPLToken_StateCodes, profile.StateCodes);
                        zpl = zpl.Replace(ZPLToken_DOTShippingName, profile.ShippingName);
                        zpl = zpl.Replace(ZPLToken_MaterialName, profile.Material);
                        zpl = zpl.Replace(ZPLToken_ProfileNum, profile.Description);
                        zpl = zpl.Replace(ZPLToken_EPAID, profile.WasteCarrierLicenceNumber);
                        zpl = zpl.Replace(ZPLToken_SiteName, Job.SiteName);
                        zpl = zpl.Replace(ZPLToken_SiteAddress, Job.Address);
                        zpl = zpl.Replace(ZPLToken_SitePhone, profile.CustomerSitePhone);
                        zpl = zpl.Replace(ZPLToken_ReceiptNum, Job.ScheduleId.ToString());
                        zpl = zpl.Replace(ZPLToken_Handling, profile.SpecialHandlingInstructions);
                        // JobDate takes precedence over the schedule's ScheduledDate, and either
                        // is written in the current culture's short date format; when neither
                        // exists the date placeholder stays in the printed ZPL.
                        if (Schedule != null || Job.JobDate.HasValue)
                        {
                            zpl = zpl.Replace(ZPLToken_AccumStartDate, Job.JobDate.HasValue ? Job.JobDate.Value.ToString("d") : Schedule.ScheduledDate.ToString("d"));
                        }
                        int number = i + 1;
                        // The barcode joins the customer site id, the local time to the second in
                        // 14 digits and the 1-based copy number. For site 42 and copy 3 it is 42,
                        // then the timestamp, then 3, so copies printed in the same second differ
                        // only by that trailing number.
                        string uniqueid = string.Format("{0}{1}{2}", Job.CustomerSiteId, DateTime.Now.ToString("yyyyMMddHHmmss"), number);
                        zpl = zpl.Replace(ZPLToken_Barcode, uniqueid);

                        // The connection is checked again for each copy; if it has dropped, that
                        // copy is skipped without a message and the loop goes on.
                        Broadcast(new BluetoothConnectedMessage(this, (isConnected) =>
                        {
                            if (isConnected)
                            {
                                // ASCII encoding turns any non-ASCII character in the filled
                                // template into a question mark.
                                var data = Encoding.ASCII.GetBytes(zpl);
                                Broadcast(new BluetoothWriteMessage(this, data, (success) =>
                                {
                                    if (success)
                                    {
                                        // save label
                                        var entity = new ManifestLabelEntity() { LabelId = uniqueid, Number = number };
                                        // Only a write reported as successful creates a label
                                        // record, and the record carries the same id that the
                                        // barcode printed.
                                        SaveLabelEntity(entity, profile);
                                    }
                                    else
                                    {
                                        Broadcast(new ShowMessageDialogMessage(this, strings.Error, SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.ManifestPrint_CommsError));
                                    }
                                }));
                            }
                        }));
                        // pause for printer
                        Thread.Sleep(500);
                    }
                    // Close runs once the loop has finished, whatever the individual writes
                    // reported.
                    Close();
                }
                else
                {
                    Broadcast(new ShowMessageDialogMessage(this, strings.Error, SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.ManifestPrint_NoZPLConfig));
                }
            }));
        }

        void SaveLabelEntity(ManifestLabelEntity label, CustomerSiteManifestMaterialProfileEntity profile)
        {
            // View values are read when each write succeeds, not when Print was pressed, and a
            // manifest container type id of zero or less is stored as null.
            ManifestContainerTypeEntity manifestContainerType = View.GetManifestContainerType();
            if (manifestContainerType.ManifestContainerTypeId > 0)
            {
                label.ManifestContainerTypeId = manifestContainerType.ManifestContainerTypeId;
            }
            else
            {
                label.ManifestContainerTypeId = null;
            }
            label.UnitOfMeasurement = View.GetUnitOfMeasure();
            label.TrackingQuantity = View.GetTrackingQuantity();
            label.ScannedDate = null;
            label.JobId = Job.JobId;
            label.CustomerSiteId = Job.CustomerSiteId;
            label.SiteName = Job.SiteName;
            label.ManifestMaterialProfile = profile.Description;
            label.ManifestMaterialProfileId = profile.ManifestMaterialProfileId;
            label.ContainerType = profile.ContainerType;
            // ContainerTypeId comes from the profile, which OnPrint overwrote with the container
            // type selected in the view.
            label.ContainerTypeId = profile.ContainerTypeId;
            label.Material = profile.Material;
            label.MaterialId = profile.MaterialId;
            Broadcast(new SaveEntityMessage<ManifestLabelEntity>(label, null));
        }

        void StartBluetoothConnectionThread()
        {
            // The flag is cleared before the thread starts so its first loop check passes, and
            // IsBackground keeps the thread from holding the process open.
            _killBluetoothConnectionThread = false;
            Thread thread = new Thread(() =>
            {
                CheckBluetoothConnectionThread();
            })
            {
                IsBackground = true
            };
            thread.Start();
        }
    }
}
