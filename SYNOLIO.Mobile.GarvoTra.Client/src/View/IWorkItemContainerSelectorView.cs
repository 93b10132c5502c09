/*
 * Contract for the screen that lists schedules. The Action properties are handlers assigned from
 * outside; OpenSchedule receives a schedule and AutoReloadRoute an int. The methods show dialogs
 * and messages, switch the loading UI on and off, and read device facts such as the orientation
 * and the unique device id.
 */
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IWorkItemContainerSelectorView : IView
    {
        /// <summary>
        /// Declared with new, so it is a separate member from any Close inherited from IView.
        /// </summary>
        new Action Close { get; set; }
        void ShowVehicleSelectorDialog();
        void DisableActivity(bool state);
        string GetUniqueDeviceId();
        /// <summary>
        /// A call with only a message gets a loading UI that is not cancelable and has no cancel
        /// handler.
        /// </summary>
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
        Action<int> AutoReloadRoute { get; set; }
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
