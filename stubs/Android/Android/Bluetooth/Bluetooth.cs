// Stand-in of Mono.Android (.NET for Android): Android.Bluetooth. Paired devices are the host's; what is
// written to a socket is appended to DataFolder/bluetooth/ADDRESS.bin at once, as a socket sends it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Android.StandIn;

namespace Android.Bluetooth
{
    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        public const string ActionRequestEnable = "android.bluetooth.adapter.action.REQUEST_ENABLE";

        private BluetoothAdapter() { }

        public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter();

        // The paired devices; the host may replace them.
        public static List<BluetoothDevice> PairedDevices { get; } = new List<BluetoothDevice> { new BluetoothDevice("StandIn Printer", "00:11:22:33:44:55") };

        /// <summary>
        /// Always true in this stub, whereas on Android it is false while Bluetooth is turned off.
        /// </summary>
        public bool IsEnabled => true;
        // The host's name stands for the device's Bluetooth name.
        public string Name => Environment.MachineName;
        public ICollection<BluetoothDevice> BondedDevices => PairedDevices.ToList();
        public bool CancelDiscovery() => true;
    }

    public sealed class BluetoothDevice : Java.Lang.Object
    {
        public BluetoothDevice(string name, string address)
        {
            Name = name;
            Address = address;
        }

        public string Name { get; }
        public string Address { get; }

        /// <summary>
        /// The UUID is ignored in this stub; on Android it picks the service the socket connects
        /// to.
        /// </summary>
        public BluetoothSocket CreateRfcommSocketToServiceRecord(Java.Util.UUID uuid) => new BluetoothSocket(this);
    }

    public sealed class BluetoothSocket : Java.Lang.Object
    {
        private readonly BluetoothDevice device;
        private readonly ManualResetEventSlim closed = new ManualResetEventSlim();

        internal BluetoothSocket(BluetoothDevice device) { this.device = device; }

        public bool IsConnected { get; private set; }
        public Stream InputStream { get; private set; }
        public Stream OutputStream { get; private set; }

        public void Connect()
        {
            var dir = System.IO.Path.Combine(Screen.DataFolder, "bluetooth");
            Directory.CreateDirectory(dir);
            OutputStream = new FileStream(System.IO.Path.Combine(dir, device.Address.Replace(':', '-') + ".bin"), FileMode.Append, FileAccess.Write, FileShare.Read, bufferSize: 1);
            InputStream = new SilentStream(closed);
            IsConnected = true;
        }

        public void Close()
        {
            IsConnected = false;
            closed.Set();
            OutputStream?.Dispose();
        }

        // A device that never answers: reads wait until the socket closes.
        private sealed class SilentStream : Stream
        {
            private readonly ManualResetEventSlim closed;
            public SilentStream(ManualResetEventSlim closed) { this.closed = closed; }
            public override int Read(byte[] buffer, int offset, int count)
            {
                closed.Wait();
                throw new IOException("bt socket closed, read return: -1");
            }
            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => false;
            public override long Length => 0;
            public override long Position { get => 0; set { } }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) => 0;
            public override void SetLength(long value) { }
            public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        }
    }
}
