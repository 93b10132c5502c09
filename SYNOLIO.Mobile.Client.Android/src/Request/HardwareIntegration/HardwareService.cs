/*
 * Holds one process-wide TCP hardware client behind a lazily created singleton. Initialise builds
 * a fresh client from the server name and credentials, disconnects and replaces any earlier one,
 * and hands the new client to the caller. Connect and Disconnect then act on that stored client.
 * Each method reports back through its callback before it returns.
 */
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Hardware.Services.Integration.Client.Messaging.Droid.v1;
using SYNOLIO.Mobile.Hardware.Services.Integration.Client.Messaging.v1;
using SYNOLIO.Mobile.Hardware.Services.Interface;
using System;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.Client.Android.Request.HardwareIntegration
{
    public class HardwareService
    {
        private static HardwareService _instance;
        /// <summary>
        /// Set only by InitialiseTcpHardwareService and null until then, which turns connect and
        /// disconnect into calls that do nothing but report success.
        /// </summary>
        private DroidTcpHardwareServicesClient droidHardwareClient;

        public static HardwareService Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new HardwareService();
                }
                return _instance;
            }
        }

        private HardwareService()
        {
        }

        public void InitialiseTcpHardwareService(object owner, string serverName, string username, string password, Action <HardwareServicesClient> serviceObtainedCallback)
        {
            // An earlier client is disconnected if still connected before it is dropped, so
            // re-initialising does not leave its connection open.
            if (droidHardwareClient != null)
            {
                if (droidHardwareClient.IsConnected)
                {
                    droidHardwareClient.Disconnect();
                }
                droidHardwareClient = null;
            }

            // Maps each message interface to the concrete class that the new client is given for
            // it.
            Dictionary<Type, Type> typeMaps = new()
            {
                {typeof(ILiftRecord), typeof(IncomingLiftRecord) },
                {typeof(IStatus), typeof(IncomingStatusUpdate) },
                {typeof(IHardwareTriggeredEvent), typeof(IncomingTriggeredEvent) },
                {typeof(IHardwareStatus), typeof(HardwareStatus) },
                {typeof(ISolutionStatus), typeof(SolutionStatus) },
                {typeof(IStoplistUpdate), typeof(StoplistUpdate) },
            };

            droidHardwareClient = new DroidTcpHardwareServicesClient(typeMaps, serverName, username, password);

            // Connect is not called here; connecting is left to a later ConnectTcpHardwareService
            // call.
            serviceObtainedCallback.Invoke(droidHardwareClient);
        }

        public void ConnectTcpHardwareService(object owner, Action<bool> connectCompleteCallback)
        {
            // Starts as true so a missing client counts as success; only an exception from Connect
            // sets it to false, and the exception itself is discarded.
            bool connectSuccess = true;
            try
            {
                if (droidHardwareClient != null)
                {
                    droidHardwareClient.Connect();
                }
            }
            catch (Exception)
            {
                connectSuccess = false;
            }

            connectCompleteCallback.Invoke(connectSuccess);
        }

        public void DisconnectTcpHardwareService(object owner, Action<bool> disconnectCompleteCallback)
        {
            bool disconnectSuccess = true;
            try
            {
                if (droidHardwareClient != null)
                {
                    droidHardwareClient.Disconnect();
                }
            }
            catch (Exception)
            {
                disconnectSuccess = false;
            }

            disconnectCompleteCallback.Invoke(disconnectSuccess);
        }
    }
}
