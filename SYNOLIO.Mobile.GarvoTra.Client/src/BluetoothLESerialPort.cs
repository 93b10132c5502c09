/*
 * Single shared link that starts and stops a reader connection by broadcasting Bluetooth messages
 * through an owner controller. SetBroadcaster must be called before StartBLEAsync, which uses the
 * owner without a null check. The connect message carries callbacks that update Connected and
 * deliver received bytes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SYNOLIO.Mobile.Client.Broadcast.Bluetooth;
using SYNOLIO.Mobile.Client.Controller;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    // Serial link to the configured Bluetooth RFID reader, opened and closed through the Bluetooth messages.
    public class BluetoothLESerialPort
    {
        private static BluetoothLESerialPort instance = null;
        private static readonly object singletonLock = new object();

        public static BluetoothLESerialPort Instance
        {
            get
            {
                // Lazy creation under a lock, so concurrent first calls share one instance.
                lock (singletonLock)
                {
                    if (instance == null)
                    {
                        instance = new BluetoothLESerialPort();
                    }
                    return instance;
                }
            }
        }

        private IController owner;

        public bool Connected { get; private set; }

        private BluetoothLESerialPort()
        {
        }

        public void SetBroadcaster(IController owner)
        {
            this.owner = owner;
        }

        public Task StartBLEAsync(Action<byte[]> dataReceived, CancellationToken cancellationToken)
        {
            owner.Broadcast(new BluetoothConnectMessage(owner, null, GarvoTraConfigurationCollection.Instance.BluetoothRFIDDevice,
                connected => Connected = connected, dataReceived));
            // Returns at once; Connected changes later through the callback.
            return Task.CompletedTask;
        }

        public void CloseBLE()
        {
            // Cleared before broadcasting, so Connected is false even when no owner is set.
            Connected = false;
            owner?.Broadcast(new BluetoothDisconnectMessage(owner, null));
        }
    }
}
