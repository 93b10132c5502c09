/*
 * Works out whether the device has a network connection by broadcasting connectivity queries
 * through a controller and reporting a ConnectivityResult to a callback. IsConnected wraps that
 * callback flow in a Task<bool>.
 */
using System;
using System.Threading.Tasks;
using SYNOLIO.Mobile.Client.Broadcast.Connectivity;
using SYNOLIO.Mobile.Client.Controller;

namespace SYNOLIO.Mobile.Client
{
    public class ConnectivityResult
    {
        public ConnectivityResultType Type { get; }

        /// <summary>
        /// Any type except DISCONNECTED counts as connected, so WIFI and MOBILE both give true.
        /// </summary>
        public bool Connected => Type != ConnectivityResultType.DISCONNECTED;

        public ConnectivityResult(ConnectivityResultType type)
        {
            Type = type;
        }
    }

    // Asks the platform for wifi first and for mobile data only when wifi is down.
    public static class ConnectivityHelper
    {
        public static void Connected(IController owner, Action<ConnectivityResult> callback)
        {
            owner.Broadcast(new WifiConnectedMessage(owner, (wifiConnected, wifiInfo) =>
            {
                if (wifiConnected)
                {
                    callback(new ConnectivityResult(ConnectivityResultType.WIFI));
                    return;
                }

                // The mobile data query is sent only from inside the wifi reply, so the two
                // queries never overlap.
                owner.Broadcast(new MobileDataConnectedMessage(owner, (mobileConnected, mobileInfo) =>
                {
                    callback(new ConnectivityResult(mobileConnected ? ConnectivityResultType.MOBILE : ConnectivityResultType.DISCONNECTED));
                }));
            }));
        }

        public static Task<bool> IsConnected(this IController owner)
        {
            var result = new TaskCompletionSource<bool>();
            // TrySetResult means a repeated callback cannot throw. If no reply ever comes back,
            // the returned task never completes.
            Connected(owner, connectivityResult => result.TrySetResult(connectivityResult.Connected));
            return result.Task;
        }
    }
}
