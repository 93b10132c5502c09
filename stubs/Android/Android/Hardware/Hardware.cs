// Stand-in of Mono.Android (.NET for Android): Android.Hardware camera and USB. No USB device is attached.
using System;
using System.Collections.Generic;
using Android.App;

namespace Android.Hardware
{
    public class Camera : Java.Lang.Object
    {
        public void SetPreviewDisplay(Android.Views.ISurfaceHolder holder) { }
        public void StartPreview() { }
        public void StopPreview() { }
    }
}

namespace Android.Hardware.Usb
{
    public enum UsbClass
    {
        Video = 14,
    }

    [Flags]
    public enum UsbAddressing
    {
        XferIsoc = 1,
        XferBulk = 2,
        In = 128,
    }

    public class UsbEndpoint : Java.Lang.Object
    {
        public int Address { get; }
        public int MaxPacketSize { get; }
        public UsbAddressing Direction { get; }
        public UsbAddressing Type { get; }
    }

    public class UsbInterface : Java.Lang.Object
    {
        public int Id { get; }
        public int AlternateSetting { get; }
        public UsbClass InterfaceClass { get; }
        public int InterfaceSubclass { get; }
        public int EndpointCount => 0;
        public UsbEndpoint GetEndpoint(int index) => throw new IndexOutOfRangeException();
    }

    public class UsbDevice : Java.Lang.Object
    {
        public string DeviceName { get; }
        public string ProductName { get; }
        public int VendorId { get; }
        public int ProductId { get; }
        public int InterfaceCount => 0;
        public UsbInterface GetInterface(int index) => throw new IndexOutOfRangeException();
    }

    public class UsbDeviceConnection : Java.Lang.Object
    {
        public int FileDescriptor => -1;
        public bool ClaimInterface(UsbInterface intf, bool force) => false;
        public bool ReleaseInterface(UsbInterface intf) => false;
        public bool SetInterface(UsbInterface intf) => false;
        public int ControlTransfer(UsbAddressing requestType, int request, int value, int index, byte[] buffer, int length, int timeout) => -1;
        public int BulkTransfer(UsbEndpoint endpoint, byte[] buffer, int length, int timeout) => -1;
        public void Close() { }
    }

    public class UsbManager : Java.Lang.Object
    {
        public const string ExtraDevice = "device";
        public const string ExtraPermissionGranted = "permission";

        public IDictionary<string, UsbDevice> DeviceList => new Dictionary<string, UsbDevice>();
        public bool HasPermission(UsbDevice device) => true;
        /// <summary>
        /// Fires the pending intent at once with permission granted; Android first asks the user
        /// and puts their answer in that extra.
        /// </summary>
        public void RequestPermission(UsbDevice device, PendingIntent pi) => pi.Send(i => i.PutExtra(ExtraPermissionGranted, true).PutExtra(ExtraDevice, device as Android.OS.IParcelable));
        /// <summary>
        /// Always null, so no connection is ever opened; Android returns null only when the device
        /// can't be opened.
        /// </summary>
        public UsbDeviceConnection OpenDevice(UsbDevice device) => null;
    }
}
