/*
 * Starts and stops hardware integration and pushes stop-list and alert-limit settings to hardware
 * services. It forwards stop-list file data with a device GUID and returns a string. It runs
 * Calvaria commands, reporting a bool, and raises events for connection status, hardware status,
 * triggered events and stop-list status.
 */
using System;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.HardwareIntegration
{
    public interface IHardwareIntegrationManager
    {
        event EventHandler<HardwareServicesConnectionStatus> HWServicesConnectionStatusUpdated;
        void SendHwServicesStoplistSettings(bool? hardwareNoTagStopEnabled, bool? hardwareStoplistEnabled);
        bool TriggerCalvariaCommand(CalvariaCommand type);

        void SendHwServicesTriggeredEventsSettings(int? zeroWeightAlertLimit, int? noRFIDAlertLimit);
        string UpdateStopList(string fileData, string deviceGuid);
        event EventHandler<HardwareStatusEventEntity> HWServicesHardwareStatusUpdated;
        event EventHandler<HardwareTriggeredEventEntity> HWServicesHardwareTriggeredEventReceived;
        event EventHandler<StopListTriggeredEvent> StopListStatusUpdated;
        void Start();
        void Stop();
    }
}
