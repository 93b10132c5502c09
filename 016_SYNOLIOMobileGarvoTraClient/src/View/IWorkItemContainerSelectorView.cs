using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Client.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Persistance.Backup;
using SYNOLIO.Mobile.Client.RFID;
using SYNOLIO.Mobile.Client.RFID.ArmReader;
using SYNOLIO.Mobile.Client.Request.Dialog;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.Breaks;
using SYNOLIO.Mobile.GarvoTra.Client.Controller.AdhocAudit;
using SYNOLIO.Mobile.GarvoTra.Client.Manifest;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Client.Sync;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Client.VehicleCheck;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity.LocalPersistence;
using SYNOLIO.Mobile.Security;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IWorkItemContainerSelectorView : IView
    {
        void ShowVehicleSelectorDialog();
        void DisableActivity(bool state);
        string GetUniqueDeviceId();
        void InitiateLoadingUI(string message, bool isCancelable = false, EventHandler cancelEvent = null);
        void SetAutoRouteLoadingUIFlag(bool isRouteAutoLoading);
        void CompleteLoadingUI();
        Action<ScheduleEntity> OpenSchedule { get; set; }
        Action ForceSync { get; set; }
        Action About { get; set; }
        Action AdhocSearchAndAudit { get; set; }
        Action OpenDiagnostics { get; set; }
        Action SystemDiagnostics { get; set; }
        Action VehicleCheckViewer { get; set; }
        Action <int> AutoReloadRoute { get; set; }
        Action DeleteAutoReloadRouteFile { get; set; }
        Action OpenStressTest { get; set; }
        Action BackupDatabase { get; set; }
        Action ShowTruckMovingDialog { get; set; }
        int GetOrientation();
        void UncheckRoute();
        void ShowAboutDialog(AboutInformation aboutInfo);
        void ShutdownApplication();
        void ShowMessage(string title, string message);
        void SetSchedules(IList<ScheduleEntity> schedules);
        void ShowAutoReloadRouteDialog(CollectionRouteEntity routeToReload, string title, string message);
    }
}
