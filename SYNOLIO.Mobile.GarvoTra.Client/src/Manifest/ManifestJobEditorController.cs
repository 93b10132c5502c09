/*
 * Controller for a collection job editor that tracks manifest labels. It lists the job's labels
 * grouped by material profile with scanned counts, marks labels as scanned from camera or
 * Bluetooth barcodes, and opens the edit, detail and print screens. Each user action arrives
 * through a view event wired in AttachView and goes out as Broadcast messages that load or save
 * entities and then refresh the list. Every activation tells any earlier Bluetooth poll loop to
 * stop, disconnects the scanner and starts a new loop if configured; deactivation and closing stop
 * it again. Scanner data comes back into the same scan handler that camera scans use.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Manifest.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Bluetooth;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

namespace SYNOLIO.Mobile.GarvoTra.Client.Manifest
{
    public class ManifestJobEditorController : JobEditorController<IManifestJobEditorView>
    {
        /// <summary>
        /// When InitialPage equals this value, the first activation switches the view straight to
        /// the manifest page.
        /// </summary>
        public const string Page_Manifest = "MANIFEST";

        /// <summary>
        /// Typed view of the base Job; it reads as null if Job holds some other entity type.
        /// </summary>
        protected CollectionJobEntity ManifestJob
        {
            set
            {
                this.Job = value;
            }
            get
            {
                return this.Job as CollectionJobEntity;
            }
        }
        /// <summary>
        /// Gates RefreshManifestLabels: when false, the label list is never loaded and any refresh
        /// callback never runs.
        /// </summary>
        public Boolean IsManifestRequired { get; set; }
        /// <summary>
        /// Runs once after the next activation's label refresh and is then cleared; it holds the
        /// deferred not-found dialog for camera scans.
        /// </summary>
        private Action NextActivateAction;
        /// <summary>
        /// Last filtered and sorted label list shown in the view; every refresh replaces it with a
        /// new list.
        /// </summary>
        private IList<ManifestLabelEntity> manifestLabels = new List<ManifestLabelEntity>();
        /// <summary>
        /// Stop request for the poll loop, read only by the loop's while condition.
        /// </summary>
        private Boolean _killBluetoothConnectionThread;
        /// <summary>
        /// Marks the one loop thread allowed to keep running; a loop whose thread no longer matches
        /// exits at its next check, even if the stop flag has since been reset.
        /// </summary>
        private volatile Thread? _bluetoothConnectionThread;

        public ManifestJobEditorController(IBroadcastController broadcastController, IToaster toaster) : base(broadcastController, toaster)
        {
        }

        public override void AttachView(IManifestJobEditorView viewType)
        {
            base.AttachView(viewType);

            // Every user action in the editor enters through these seven view events.
            viewType.BarcodeScanning += this.OnBarcodeScanning;
            viewType.ResetScannedLabel += this.OnResetScannedLabel;
            viewType.LabelClicked += this.OnLabelClicked;
            viewType.EditLabel += this.OnEditLabel;
            viewType.DeleteLabel += this.OnDeleteLabel;
            viewType.PrintLabels += this.OnPrintLabels;
            viewType.BarcodeScanComplete += this.OnBarcodeScanComplete;
        }

        protected override void OnFirstActivated(object sender, EventArgs e)
        {
            base.OnFirstActivated(sender, e);

            // Bluetooth is requested only when the feature is enabled and a device name is set,
            // and the result of the request is ignored.
            if (GarvoTraConfigurationCollection.Instance.BluetoothBarcodeDeviceEnabled && !String.IsNullOrEmpty(GarvoTraConfigurationCollection.Instance.BluetoothBarcodeDevice))
                this.Broadcast(new EnableBluetoothMessage(this, (success) =>
                {
                }));

            if (InitialPage == Page_Manifest)
                this.View.ActivateManifestPage();
        }

        protected override void OnClosed(object? sender, EventArgs e)
        {
            this.KillBluetoothConnectionThread();
            this.KillBluetoothConnection();

            base.OnClosed(sender, e);
        }

        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);

            // Stopping first keeps one loop current: the flag ends the old loop, and the new
            // thread then replaces the current-thread reference.
            this.KillBluetoothConnectionThread();
            this.KillBluetoothConnection();

            // Gives the disconnect and the old loop time to wind down before a new loop starts.
            // The old loop may still be sleeping; it exits when it wakes, as it is no longer the
            // current loop.
            Thread.Sleep(500);

            // Only the enabled flag is checked here; a missing device name is reported later by
            // InitBluetoothConnection.
            if (GarvoTraConfigurationCollection.Instance.BluetoothBarcodeDeviceEnabled)
                this.StartBluetoothConnectionThread();

            this.View.SetIsManifestRequired(this.IsManifestRequired);

            this.RefreshManifestLabels();

            // The action is cleared after it runs, so it fires on one activation only.
            if (this.NextActivateAction != null)
            {
                this.NextActivateAction();
                this.NextActivateAction = null;
            }
        }

        protected override void OnDeactivated(object? sender, EventArgs e)
        {
            // Deactivation and closing both stop the loop and disconnect the scanner.
            this.KillBluetoothConnectionThread();
            this.KillBluetoothConnection();

            base.OnDeactivated(sender, e);
        }

        protected override void OnSave()
        {
            base.OnSave();

            // Close is passed as the save message's callback, so the editor closes when the job
            // save reports back, not straight away.
            this.Broadcast(new SaveEntityMessage<CollectionJobEntity>(this.ManifestJob, () =>
            {
                this.Close();
            }, null));
        }

        private void OnResetScannedLabel(ManifestLabelEntity manifestLabelEntity)
        {
            // Reloads the label by id and clears ScannedDate on that stored copy rather than on
            // the list item, then saves it and refreshes the list.
            this.Broadcast(new GetEntityByIdMessage<ManifestLabelEntity>(manifestLabelEntity.ManifestLabelId, false, (label) =>
            {
                label.ScannedDate = null;
                this.Broadcast(new SaveEntityMessage<ManifestLabelEntity>(label, null, null));
                this.RefreshManifestLabels();
            }));
        }

        private void OnEditLabel(ManifestLabelEntity manifestLabel)
        {
            IDictionary<string, object> data = new Dictionary<string, object>();
            data.Add("ManifestLabel", manifestLabel);
            this.Broadcast(new ShowControllerMessage<ManifestEditController>(this, data, false));
        }

        private void OnDeleteLabel(ManifestLabelEntity manifestLabel)
        {
            // Soft delete: the label stays stored, but the refresh filter drops it because
            // IsDeleted is set. Both timestamps are taken in UTC.
            manifestLabel.IsDeleted = true;
            manifestLabel.DeletedDate = System.DateTime.UtcNow;
            manifestLabel.EditedDate = System.DateTime.UtcNow;
            this.Broadcast(new SaveEntityMessage<ManifestLabelEntity>(manifestLabel, null, null));
            this.RefreshManifestLabels();
        }

        private void OnLabelClicked(ManifestLabelEntity manifestLabelEntity)
        {
            // Fetches the stored label first, so the profile details screen gets its current
            // ManifestMaterialProfileId under the ManifestProfileId key.
            this.Broadcast(new GetEntityByIdMessage<ManifestLabelEntity>(manifestLabelEntity.ManifestLabelId, false, (label) =>
           {
               Dictionary<string, object> data = new Dictionary<string, object>() { { "ManifestProfileId", label.ManifestMaterialProfileId } };

               this.Broadcast(new ShowControllerMessage<ManifestProfileDetailsController>(this, data, false, null, null));
           }));
        }

        private void OnBarcodeScanning()
        {
            this.View.StartBarcodeScanner();
        }

        private void OnBarcodeScanComplete(String barcode, bool isCameraScanner)
        {
            this.Broadcast(new NotificationMessage(String.Format(SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.BarcodeScanned, barcode)));

            this.Broadcast(new GetAllEntitiesMessage<ManifestLabelEntity>(true, (labels) =>
            {
                // A label matches when it belongs to the job's customer site, is assigned to this
                // job or to no job, and its LabelId equals the barcode ignoring case. For example,
                // barcode abc12 matches label ABC12. The first match wins.
                ManifestLabelEntity foundLabel = labels.FirstOrDefault(x => x.CustomerSiteId == this.Job.CustomerSiteId && (x.JobId == this.Job.JobId || x.JobId == null) && x.LabelId.ToUpper() == barcode.ToUpper());

                if (foundLabel != null)
                {
                    // Scanning claims an unassigned label for this job by writing JobId, and it
                    // stamps local time rather than the UTC used when deleting.
                    foundLabel.ScannedDate = DateTime.Now;
                    foundLabel.JobId = this.Job.JobId;
                    this.Broadcast(new SaveEntityMessage<ManifestLabelEntity>(foundLabel, null, null));

                    // Scrolling is passed as the refresh callback, so it runs after the view has
                    // received the new list that contains the label.
                    Action action = new Action(() => this.View.ScrollToLabel(foundLabel));

                    this.RefreshManifestLabels(action);
                }
                else
                {
                    Action showMessageAction = () =>
                    {
                        String message = String.Format(SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.ManifestLabelNotFound, barcode.ToUpper());

                        this.Broadcast(new ShowMessageDialogMessage(this, SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.Error, message));
                    };

                    // Camera scans defer the error to the next activation through
                    // NextActivateAction; scans from the Bluetooth path show it at once.
                    if(isCameraScanner)
                        this.NextActivateAction = showMessageAction;
                    else
                        showMessageAction();
                }
            }, null));
        }

        private void OnPrintLabels()
        {
            // The print screen receives the whole job under the Job key.
            Dictionary<string, object> data = new Dictionary<string, object>() { { "Job", this.Job } };

            this.Broadcast(new ShowControllerMessage<ManifestPrintController>(this, data, false, null, null));
        }

        private void RefreshManifestLabels(Action callback = null)
        {
            if (this.IsManifestRequired)
            {
                this.Broadcast(new GetAllEntitiesMessage<ManifestLabelEntity>(true, (labels) =>
                {
                    this.manifestLabels = new List<ManifestLabelEntity>();
                    // Uses the same site and job rule as scan matching, and also leaves out
                    // deleted labels.
                    var enumerable = labels.Where(x => x.CustomerSiteId == this.Job.CustomerSiteId && !x.IsDeleted && (x.JobId == null || x.JobId == this.Job.JobId));

                    if (enumerable != null)
                    {
                        foreach (var label in enumerable)
                            this.manifestLabels.Add(label);
                    }

                    // Groups labels by profile, puts unscanned labels before scanned ones within
                    // each profile (false sorts before true), then orders by ManifestLabelId.
                    this.manifestLabels = this.manifestLabels.OrderBy(x => x.ManifestMaterialProfile).ThenBy(x => x.HasBeenScanned).ThenBy(x => x.ManifestLabelId).ToList();

                    int totalCount = this.manifestLabels.Count;
                    int totalScannedCount = this.manifestLabels.Count(x => x.HasBeenScanned);
                    var summaryList = new List<Tuple<string, int, int>>();

                    // Builds one tuple per profile as (profile, scanned, total) and replaces the
                    // immutable tuple on each further label. For example, labels A scanned, A
                    // unscanned and B scanned give (A,1,2) and (B,1,1), with 2 of 3 scanned
                    // overall.
                    foreach (ManifestLabelEntity label in this.manifestLabels)
                    {
                        Tuple<string, int, int>? summaryTuple = summaryList.FirstOrDefault(x => x.Item1 == label.ManifestMaterialProfile);

                        if (summaryTuple != null)
                        {
                            int scannedCount = summaryTuple.Item2 + ((label.HasBeenScanned) ? 1 : 0);
                            int count = summaryTuple.Item3 + 1;
                            int index = summaryList.IndexOf(summaryTuple);
                            summaryList[index] = new Tuple<string, int, int>(label.ManifestMaterialProfile, scannedCount, count);
                        }
                        else
                        {
                            summaryTuple = new Tuple<string, int, int>(label.ManifestMaterialProfile, ((label.HasBeenScanned) ? 1 : 0), 1);
                            summaryList.Add(summaryTuple);
                        }
                    }

                    this.View.SetManifestLabelSummary(totalScannedCount, totalCount, summaryList);
                    this.View.SetScannedManifestLabels(this.manifestLabels);

                    // The callback runs only after both view updates.
                    if (callback != null)
                        callback();
                }, null));
            }
        }

        // A Thread that checks every 10 seconds if Bluetooth connects to the scaner.  If not connected, it will auto reconnect

        private void StartBluetoothConnectionThread()
        {
            // Resetting the flag here does not revive an earlier loop, because only the current
            // loop thread keeps running.
            this._killBluetoothConnectionThread = false;

            Thread t;
            t = new Thread(new ThreadStart(delegate
            {
                this.CheckBluetoothConnectionThread();
            }));

            t.IsBackground = true;
            // The thread is registered before Start so that the loop's first identity check sees
            // itself; registering it afterwards could make the new loop exit at once.
            this._bluetoothConnectionThread = t;
            t.Start();
        }

        private void CheckBluetoothConnectionThread()
        {
            // The loop has two ways out: the stop flag, or a newer thread having replaced this one
            // in _bluetoothConnectionThread.
            while (!this._killBluetoothConnectionThread && Thread.CurrentThread == this._bluetoothConnectionThread)
            {
                try
                {
                    // First check if Bluetooth is connected.  If not, retry connecting

                    this.Broadcast(new BluetoothConnectedMessage(this, (isConnected) =>
                    {
                        // Reconnects only when the check reports false; a scanner that is already
                        // connected is left alone.
                        if (!isConnected)
                            this.InitBluetoothConnection();
                    }));
                }
                catch (Exception ex)
                {
                    // Failures are reported as notifications, and the loop keeps polling.
                    this.Broadcast(new NotificationMessage(ex, "CheckBluetoothConnectionThread"));
                }

                // Both exit conditions are checked only after this sleep, so a stop request can
                // take up to ten seconds to end the loop.
                Thread.Sleep(10 * 1000);
            }
        }

        public void KillBluetoothConnectionThread()
        {
            // Only raises the flag; it neither waits for the loop nor disconnects, so callers pair
            // it with KillBluetoothConnection.
            this._killBluetoothConnectionThread = true;
        }

        private void KillBluetoothConnection()
        {
            // Asks for the connection state first and sends a disconnect only when connected.
            this.Broadcast(new BluetoothConnectedMessage(this, (isConnected) =>
            {
                if (isConnected)
                    this.Broadcast(new BluetoothDisconnectMessage(this, null));
            }));
        }

        private void InitBluetoothConnection()
        {
            // First check if the device exists

            String? deviceName = GarvoTraConfigurationCollection.Instance.BluetoothBarcodeDevice;

            // Only null is rejected here; an empty name still goes on to the connect request.
            if (deviceName == null)
            {
                this.Broadcast(new NotificationMessage(SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.BluetoothBarcodeScannerNotConfigured));
                return;
            }

            this.Broadcast(new BluetoothEnabledMessage(this, enabled =>
            {
                if (enabled)
                {
                    // Incoming scanner bytes are decoded with Encoding.Default and passed to the
                    // camera scan handler. They are flagged as not from the camera, so a missing
                    // label is reported immediately.
                    Action<byte[]> dataReceived = data =>
                    {
                        var barcode = Encoding.Default.GetString(data);

                        this.OnBarcodeScanComplete(barcode, false);
                    };

                    // The connect result is not used; the poll loop checks the state again on its
                    // next pass.
                    Action<Boolean> connected = isConnected =>
                    {
                    };

                    this.Broadcast(new BluetoothConnectMessage(this, null, deviceName, connected, dataReceived));
                }
                else
                    this.Broadcast(new NotificationMessage(SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.BluetoothNotEnabled));
            }));
        }
    }
}
