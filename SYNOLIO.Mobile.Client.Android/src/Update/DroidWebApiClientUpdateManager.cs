/*
 * Supplies the Android check for a Wi-Fi connection to the shared web API client update manager,
 * asking the connectivity service with the application context and returning only its connected
 * flag.
 */
using Android.App;
using Android.Net;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Android.Request.Connectivity;
using SYNOLIO.Mobile.Client.Update;
using System;
using System.Threading.Tasks;

namespace SYNOLIO.Mobile.Client.Android.Update
{
    public class DroidWebApiClientUpdateManager : WebApiClientUpdateManager
    {
        public DroidWebApiClientUpdateManager(IBroadcastController broadcastController) : base(broadcastController)
        {
        }

        protected override async Task<bool> IsWifiConnection()
        {
            var connectionStatus = await ConnectivityService.Instance.IsWifiConnectedAsync(Application.Context);
            return connectionStatus.IsConnected;
        }
    }
}
