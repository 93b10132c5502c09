/*
 * Turns a stored auto-logon JSON string back into an AutoLogonSummary, and builds a new one from
 * saved credentials plus the chosen vehicle. A parse failure is broadcast as a notification and
 * yields null rather than throwing.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.Services;

using System;
using Broadcast.Notification;
using Entity;
using global::SYNOLIO.Mobile.GarvoTra.Entity.LocalPersistence;
using global::SYNOLIO.Mobile.Client;
using Newtonsoft.Json;

public class AutoLogonService(): IAutoLogonService
{
    public AutoLogonSummary GetAutoLogon(string loadedData)
    {
        try
        {
            return loadedData != null ? JsonConvert.DeserializeObject<AutoLogonSummary>(loadedData) : null;
        }
        catch (Exception e)
        {
            ApplicationManager.Instance.Broadcast(new NotificationMessage(new Exception($"Invalid Autologin key, {e.Message}"), "GetAutoLogon", null));
        }
        return null;
    }

    public string CreateAutoLogon(AutoLogonSummary autoLogon, VehicleEntity selectedVehicle)
    {
        // Copies only these four fields, so VehicleId always comes from selectedVehicle, whatever
        // autoLogon held.
        return JsonConvert.SerializeObject(new AutoLogonSummary()
        {
            Username = autoLogon.Username,
            Password = autoLogon.Password,
            CreationTimestamp = autoLogon.CreationTimestamp,
            VehicleId = selectedVehicle.VehicleId
        });
    }
}
