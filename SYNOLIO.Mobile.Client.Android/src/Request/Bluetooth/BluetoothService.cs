/*
 * Wraps the Android default Bluetooth adapter in one shared instance that checks permissions, asks
 * the user to turn Bluetooth on, lists bonded devices and holds an RFCOMM connection to one of
 * them. ConnectDevice finds a bonded device by address or name, stops any earlier threads and
 * starts a ConnectingThread. When that thread's blocking connect succeeds, the result callback
 * installs a new ConnectedThread, which reads incoming bytes in a loop and hands them to
 * onDataReceived. WriteData, IsConnected and Disconnect all act on whichever ConnectedThread is
 * current, so ConnectDevice must have succeeded before a write can succeed. Progress and errors
 * are sent as notification messages when the owner is an IBroadcaster.
 */
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Content.PM;
using Java.Util;
using System;
using System.Collections.Generic;
using System.IO;

namespace SYNOLIO.Mobile.Client.Android.Request.Bluetooth
{
    public class BluetoothService
    {
        /// <summary>
        /// Request code passed to StartActivityForResult; the ActivityComplete handler in
        /// EnableBluetooth uses it to pick out the reply to its own enable prompt from other
        /// activity results.
        /// </summary>
        private static readonly int REQUEST_ENABLE_BT = 1;
        private const string BLUETOOTH_PERMISSION = "android.permission.BLUETOOTH";
        private const string BLUETOOTH_ADMIN_PERMISSION = "android.permission.BLUETOOTH_ADMIN";

        /// <summary>
        /// Created lazily by Instance; because the two thread fields live on this one object, every
        /// caller shares the same pending attempt and open connection.
        /// </summary>
        private static BluetoothService _instance;
        /// <summary>
        /// Pending connection attempt, killed or replaced by each ConnectDevice call; a successful
        /// connect leaves it assigned.
        /// </summary>
        private ConnectingThread _connectingThread;
        /// <summary>
        /// Open connection used by WriteData, IsConnected and Disconnect; null before the first
        /// successful connect and after Disconnect.
        /// </summary>
        private ConnectedThread _connectedThread;

        /// <summary>
        /// Returns the single shared instance and creates it on first access; with the constructor
        /// private, this is the only way to obtain one.
        /// </summary>
        public static BluetoothService Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new BluetoothService();
                return _instance;
            }
        }

        private BluetoothService()
        {
        }

        /// <summary>
        /// Returns false for any owner that is not an Activity, because the check needs an Android
        /// context; EnableBluetooth, GetPairedDevices and ConnectDevice all gate on this result.
        /// </summary>
        public bool IsBluetoothPermission(object owner)
        {
            var result = false;
            if (owner is Activity a)
                result = a.CheckCallingOrSelfPermission(BLUETOOTH_PERMISSION) == Permission.Granted;
            return result;
        }

        /// <summary>
        /// Same pattern as IsBluetoothPermission, but for the admin permission.
        /// </summary>
        public bool IsBluetoothAdminPermission(object owner)
        {
            var result = false;
            if (owner is Activity a)
                result = a.CheckCallingOrSelfPermission(BLUETOOTH_ADMIN_PERMISSION) == Permission.Granted;
            return result;
        }

        /// <summary>
        /// Answers synchronously through the callback; owner is not used.
        /// </summary>
        public void IsBluetoothEnabled(object owner, Action<bool> callback)
        {
            callback(CheckEnabled());
        }

        /// <summary>
        /// A device without a Bluetooth adapter has a null DefaultAdapter and is reported as
        /// disabled.
        /// </summary>
        private bool CheckEnabled()
        {
            var result = false;
            var bluetoothAdapter = BluetoothAdapter.DefaultAdapter;
            if (bluetoothAdapter != null)
                result = bluetoothAdapter.IsEnabled;
            return result;
        }

        /// <summary>
        /// Calls back true at once when Bluetooth is already on and false when the permission check
        /// fails; otherwise it shows the system enable prompt and calls back when that result
        /// arrives. Passing the permission check means owner is an Activity, so activity is
        /// non-null where StartActivityForResult is called.
        /// </summary>
        public void EnableBluetooth(object owner, Action<bool> callback)
        {
            var activity = owner as Activity;
            if (IsBluetoothPermission(owner))
            {
                if (!CheckEnabled())
                {
                    // Declared as null first so that the lambda can refer to itself and
                    // unsubscribe once its own reply arrives.
                    EventHandler<ActivityResultEventArgs> eventHandler = null;
                    eventHandler = (_sender, e) =>
                    {
                        // Unsubscribes on any reply carrying REQUEST_ENABLE_BT, so the handler
                        // fires once per prompt; replies with other request codes leave it
                        // attached.
                        if (e.RequestCode == REQUEST_ENABLE_BT)
                        {
                            if (activity is MobileActivity ma)
                                ma.ActivityComplete -= eventHandler;
                            else if (activity is MobileActionBarActivity mab)
                                mab.ActivityComplete -= eventHandler;
                        }
                        // Only Ok and Canceled call back; any other result code for this request
                        // removes the handler without calling back.
                        if (e.RequestCode == REQUEST_ENABLE_BT && e.ResultCode == Result.Ok)
                        {
                            callback(true);
                        }
                        else if (e.RequestCode == REQUEST_ENABLE_BT && e.ResultCode == Result.Canceled)
                        {
                            callback(false);
                        }
                    };

                    // The reply comes back only through the ActivityComplete event of these two
                    // activity types, and the handler is attached before the prompt starts so it
                    // is in place when the result returns.
                    if (activity is MobileActivity mobileActivity)
                        mobileActivity.ActivityComplete += eventHandler;
                    else if (activity is MobileActionBarActivity mobileActionBarActivity)
                        mobileActionBarActivity.ActivityComplete += eventHandler;

                    var intent = new Intent(BluetoothAdapter.ActionRequestEnable);
                    activity.StartActivityForResult(intent, REQUEST_ENABLE_BT);
                }
                else
                {
                    callback(true);
                }
            }
            else
            {
                callback(false);
            }
        }

        /// <summary>
        /// Returns an empty list when permission is missing or there is no adapter; otherwise one
        /// entity per bonded device, with its name trimmed.
        /// </summary>
        public IList<SYNOLIO.Mobile.Entity.BluetoothDevice> GetPairedDevices(object owner)
        {
            List<SYNOLIO.Mobile.Entity.BluetoothDevice> result = new List<SYNOLIO.Mobile.Entity.BluetoothDevice>();
            if (this.IsBluetoothPermission(owner))
            {
                var adapter = BluetoothAdapter.DefaultAdapter;
                if (adapter != null)
                {
                    foreach (var d in adapter.BondedDevices)
                    {
                        result.Add(new SYNOLIO.Mobile.Entity.BluetoothDevice { Name = d.Name.Trim(), Address = d.Address });
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Starts an asynchronous connection and returns before it completes; connectSuccess is
        /// called later from the connecting thread, or at once with false when permission is
        /// missing. When the adapter is null or no bonded device matches, connectSuccess is not
        /// called.
        /// </summary>
        public void ConnectDevice(object owner, string deviceAddress, string deviceName, Action<bool> connectSuccess, Action<byte[]> onDataReceived)
        {
            if (!this.IsBluetoothPermission(owner))
            {
                if (connectSuccess != null)
                    connectSuccess(false);
                return;
            }

            // Null when owner does not implement IBroadcaster, and every broadcast below is then
            // skipped.
            SYNOLIO.Broadcast.IBroadcaster broadcaster = owner as SYNOLIO.Broadcast.IBroadcaster;

            var bluetoothAdapter = BluetoothAdapter.DefaultAdapter;
            if (bluetoothAdapter != null)
            {
                BluetoothDevice device = null;

                // The address is tried first and the name only as a fallback, with both sides
                // trimmed, so a deviceName of "Printer " matches a bonded device named "Printer";
                // when several devices match, the first one found is used.
                if (!string.IsNullOrWhiteSpace(deviceAddress))
                {
                    foreach (var d in bluetoothAdapter.BondedDevices)
                    {
                        if (d.Address.Trim() == deviceAddress.Trim())
                        {
                            device = d;
                            break;
                        }
                    }
                }
                if (device == null && !string.IsNullOrWhiteSpace(deviceName))
                {
                    foreach (var d in bluetoothAdapter.BondedDevices)
                    {
                        if (d.Name.Trim() == deviceName.Trim())
                        {
                            device = d;
                            break;
                        }
                    }
                }

                if (device != null)
                {
                    // The earlier attempt and connection are closed before starting, so the new
                    // attempt replaces the previous connection rather than running beside it.
                    if (_connectingThread != null)
                    {
                        _connectingThread.Kill();
                        _connectingThread = null;
                    }

                    if (_connectedThread != null)
                    {
                        _connectedThread.Kill();
                        _connectedThread = null;
                    }

                    // Captured by the closure below so that a failure report can tell whether it
                    // still belongs to the current attempt.
                    ConnectingThread connectingThread = null;
                    // Runs on the ConnectingThread after its blocking connect returns, so
                    // connectSuccess and the start of the new ConnectedThread both happen off the
                    // calling thread.
                    Action<BluetoothConnectEntity> connectResult = (BluetoothConnectEntity result) =>
                    {
                        if (result.Success)
                        {
                            if (_connectedThread != null)
                            {
                                _connectedThread.Kill();
                            }
                            // The connected socket passes to the ConnectedThread, which reads and
                            // writes through it from here on.
                            _connectedThread = new ConnectedThread(broadcaster, result.Socket, onDataReceived);
                            _connectedThread.Start();

                            if (connectSuccess != null)
                                connectSuccess(true);
                        }
                        else
                        {
                            // Clears the field only if no newer ConnectDevice call has replaced it
                            // in the meantime, so a stale attempt that fails does not kill a newer
                            // one.
                            if (_connectingThread != null && _connectingThread == connectingThread)
                            {
                                _connectingThread.Kill();
                                _connectingThread = null;
                            }

                            if (connectSuccess != null)
                                connectSuccess(false);
                        }
                    };

                    // The constructor already creates the socket and broadcasts the attempt; Start
                    // then runs the blocking connect on a new thread.
                    connectingThread = new ConnectingThread(broadcaster, device, connectResult);
                    _connectingThread = connectingThread;
                    _connectingThread.Start();
                }
            }
            else
            {
                if (broadcaster != null)
                    broadcaster.Broadcast(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage("Error: Bluetooth is not enabled"));
            }
        }

        /// <summary>
        /// Writes synchronously on the caller's thread and reports through the callback; false when
        /// no connection exists or the write throws.
        /// </summary>
        public void WriteData(object owner, byte[] data, Action<bool> callback)
        {
            if (_connectedThread != null)
            {
                callback(_connectedThread.Write(data));
            }
            else
            {
                callback(false);
            }
        }

        /// <summary>
        /// True only while a ConnectedThread exists and its flag is set; the flag drops on a read
        /// failure or Kill, even before Disconnect clears the field.
        /// </summary>
        public void IsConnected(object owner, Action<bool> callback)
        {
            callback(_connectedThread != null && _connectedThread.IsConnected);
        }

        /// <summary>
        /// Closes only an established connection and leaves a pending ConnectingThread running;
        /// calls back true when there was a connection to close and false otherwise.
        /// </summary>
        public void Disconnect(object owner, Action<bool> callback)
        {
            if (_connectedThread != null)
            {
                _connectedThread.Kill();
                _connectedThread = null;

                if (callback != null)
                    callback(true);
                return;
            }

            if (callback != null)
                callback(false);
        }

        #region Classes

        /// <summary>
        /// Outcome passed from ConnectingThread to the ConnectDevice closure; Socket is filled in
        /// on failure too, but by then it has been closed.
        /// </summary>
        protected class BluetoothConnectEntity
        {
            public bool Success { get; set; }
            public BluetoothSocket Socket { get; set; }
            public BluetoothDevice Device { get; set; }
        }

        /// <summary>
        /// Thread for connecting to the device.
        /// </summary>
        protected class ConnectingThread : Java.Lang.Thread
        {
            /// <summary>
            /// Stays null when socket creation throws in the constructor.
            /// </summary>
            private readonly BluetoothSocket mmSocket;
            private readonly BluetoothDevice mmDevice;
            private readonly SYNOLIO.Broadcast.IBroadcaster _owner;
            private readonly Action<BluetoothConnectEntity> _connectResult;

            /// <summary>
            /// Creates the RFCOMM socket for the given service UUID on the caller's thread, while
            /// the connect itself waits for Run.
            /// </summary>
            public ConnectingThread(SYNOLIO.Broadcast.IBroadcaster owner, BluetoothDevice device, Action<BluetoothConnectEntity> connectResult)
            {
                mmDevice = device;
                _owner = owner;
                _connectResult = connectResult;
                BluetoothSocket tmp = null;

                if (_owner != null)
                    _owner.Broadcast(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage("Attempting to connect to: " + device.Name));

                // Get a BluetoothSocket for a connection with the given BluetoothDevice
                try
                {
                    tmp = device.CreateRfcommSocketToServiceRecord(UUID.FromString(
                        "00001101-0000-1000-8000-00805F9B34FB"));

                }
                catch (Exception ex)
                {
                    if (_owner != null)
                    {
                        _owner.Broadcast(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage("Error: Bluetooth create socket failed."));
                        _owner.Broadcast(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage(ex));
                    }
                }
                mmSocket = tmp;
            }

            public override void Run()
            {
                Name = "ConnectingThread";
                BluetoothConnectEntity entity = new BluetoothConnectEntity();
                entity.Device = mmDevice;
                entity.Socket = mmSocket;

                // Always cancel discovery because it will slow down a connection
                BluetoothAdapter.DefaultAdapter?.CancelDiscovery();
                // On failure the socket is closed and the closure receives Success false; on
                // success the open socket travels to it in entity.Socket.
                try
                {
                    // Blocking method. Will return on a successful connection or an exception.
                    mmSocket.Connect();
                }
                catch (Exception ex)
                {

                    if (_owner != null)
                    {
                        _owner.Broadcast(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage("Error: Bluetooth failed to connect to: " + mmDevice.Name));
                        _owner.Broadcast(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage(ex));
                    }

                    // Close the socket
                    try
                    {
                        mmSocket.Close();
                    }
                    catch (Exception closeex)
                    {
                        if (_owner != null)
                        {
                            _owner.Broadcast(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage("Error: Unable to close bluetooth socket during connect."));
                            _owner.Broadcast(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage(closeex));
                        }
                    }

                    entity.Success = false;
                    if (_connectResult != null)
                        _connectResult(entity);
                    return;
                }
                if (_owner != null)
                {
                    _owner.Broadcast(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage("Bluetooth connection established to " + mmDevice.Name));
                }
                entity.Success = true;
                if (_connectResult != null)
                    _connectResult(entity);
            }

            // Closes the client socket and causes the thread to finish
            public void Kill()
            {
                // Closing the socket from another thread makes a blocked Connect throw, which Run
                // then reports as a failed attempt.
                try
                {
                    mmSocket?.Close();
                }
                catch (Java.Lang.Exception ex)
                {
                    if (_owner != null)
                    {
                        _owner.Broadcast(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage("Error: Bluetooth socket close failed. "));
                        _owner.Broadcast(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage(ex));
                    }
                }
            }
        }

        /// <summary>
        /// Thread for handling the streams.
        /// </summary>
        private class ConnectedThread : Java.Lang.Thread
        {
            /// <summary>
            /// Not readonly, because CloseStreams sets it to null after a successful close.
            /// </summary>
            private BluetoothSocket mmSocket;
            private readonly Stream mmInStream;
            private readonly Stream mmOutStream;
            private readonly Action<byte[]> _onDataReceived;
            private readonly SYNOLIO.Broadcast.IBroadcaster _owner;
            /// <summary>
            /// Set by Kill; the read loop checks it so that an exception caused by closing the
            /// streams ends the loop instead of triggering another Kill.
            /// </summary>
            private bool _killed;

            /// <summary>
            /// Set true at the end of the constructor and false on a read failure or Kill;
            /// BluetoothService.IsConnected reads it.
            /// </summary>
            public bool IsConnected { get; set; }

            /// <summary>
            /// Takes over the connected socket; Kill later closes it together with its streams.
            /// </summary>
            public ConnectedThread(SYNOLIO.Broadcast.IBroadcaster owner, BluetoothSocket socket, Action<byte[]> onDataReceived)
            {
                _killed = false;
                mmSocket = socket;
                Stream tmpIn = null;
                Stream tmpOut = null;
                _owner = owner;
                _onDataReceived = onDataReceived;

                IsConnected = false;

                // Get the BluetoothSocket input and output streams
                try
                {
                    tmpIn = socket.InputStream;
                    tmpOut = socket.OutputStream;
                }
                catch (Exception e)
                {
                    if (_owner != null)
                    {
                        _owner.Broadcast(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage("Error: Bluetooth IO streams are not initialized."));
                        _owner.Broadcast(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage(e));
                    }
                }

                IsConnected = true;
                mmInStream = tmpIn;
                mmOutStream = tmpOut;
            }

            public override void Run()
            {
                // Reused across reads, so each read delivers at most 1024 bytes to the callback.
                var buffer = new byte[1024];
                // Keep listening to the InputStream while connected
                while (!_killed)
                {
                    try
                    {
                        // Read from the InputStream
                        var bytes = mmInStream.Read(buffer, 0, buffer.Length);
                        // Copies just the bytes read into a new array, so the callback keeps its
                        // own data while buffer is refilled; a read of 37 bytes yields a 37-byte
                        // array. A read returning zero delivers nothing, and the callback runs on
                        // this thread.
                        if (bytes > 0 && _onDataReceived != null)
                        {
                            var receivedBytes = new byte[bytes];
                            for (var i=0; i < bytes; i++)
                            {
                                receivedBytes[i] = buffer[i];
                            }
                            _onDataReceived(receivedBytes);
                        }
                    }
                    catch (Exception e)
                    {
                        //Didn't connect or otherwise lost connection
                        if (_owner != null)
                        {
                            _owner.Broadcast(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage("Bluetooth connection lost."));
                            _owner.Broadcast(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage(e));
                        }

                        // Kill sets _killed, which ends the loop; when a Kill from another thread
                        // caused this exception, _killed is already true and Kill is not repeated.
                        IsConnected = false;
                        if (!_killed)
                            Kill();
                    }
                }
            }

            /* Write to the connected OutStream. */
            public bool Write(byte[] buffer)
            {
                // Writes the whole buffer synchronously on the caller's thread; an exception is
                // broadcast and turned into false.
                try
                {
                    mmOutStream.Write(buffer, 0, buffer.Length);
                    return true;
                }
                catch (Exception e)
                {
                    if (_owner != null)
                    {
                        _owner.Broadcast(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage("Error: Bluetooth writedata failed."));
                        _owner.Broadcast(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage(e));
                    }
                    return false;
                }
            }

            /* Shuts down the connection */
            public void Kill()
            {
                // _killed is set before the streams close, so the read exception that follows is
                // treated as a shutdown and the loop exits.
                _killed = true;
                IsConnected = false;
                CloseStreams();
            }

            /// <summary>
            /// Close the streams.
            /// </summary>
            private void CloseStreams()
            {
                // Each close has its own try, so one failure does not stop the others, and errors
                // are ignored. The streams stay assigned, so a repeated Kill closes them again;
                // the socket is nulled only after it closes successfully.
                if (mmInStream != null)
                {
                    try { mmInStream.Close(); }
                    catch (Exception e) { }
                }

                if (mmOutStream != null)
                {
                    try { mmOutStream.Close(); }
                    catch (Exception e) { }
                }

                if (mmSocket != null)
                {
                    try { mmSocket.Close(); mmSocket = null; }
                    catch (Exception e) { }
                }
            }
        }

        #endregion
    }
}
