// Stand-in of the Zebra Link-OS SDK (Zebra.Sdk.Comm, .Printer, .Graphics): a printer connection writes what is printed to a file under the app's data folder.
using System;
using System.IO;
using Android.Graphics;
using Android.Runtime;
using Zebra.Sdk.Graphics;

namespace Zebra.Sdk.Comm
{
    public class ConnectionException : Exception
    {
        public ConnectionException(string message) : base(message) { }
    }

    public interface IConnection : IJavaObject
    {
        bool Connected { get; }

        void Open();

        void Close();

        void Write(byte[] data);

        void Write(byte[] data, int offset, int length);
    }

    // Printed bytes go to printers/<address>.prn in the app's data folder, appended per connection.
    public class BluetoothConnectionInsecure : Java.Lang.Object, IConnection
    {
        private Stream stream;

        public BluetoothConnectionInsecure(string macAddress) { MACAddress = macAddress; }

        public string MACAddress { get; }

        public bool Connected => stream != null;

        public virtual void Open()
        {
            if (stream != null)
            {
                return;
            }

            var folder = System.IO.Path.Combine(Android.StandIn.Screen.DataFolder, "printers");
            Directory.CreateDirectory(folder);
            var name = string.Concat((MACAddress ?? "printer").Split(System.IO.Path.GetInvalidFileNameChars())).Replace(':', '-');
            stream = new FileStream(System.IO.Path.Combine(folder, name + ".prn"), FileMode.Append, FileAccess.Write, FileShare.Read);
        }

        public virtual void Close()
        {
            stream?.Dispose();
            stream = null;
        }

        public void Write(byte[] data) => Write(data, 0, data.Length);

        public void Write(byte[] data, int offset, int length)
        {
            if (stream == null)
            {
                throw new ConnectionException("The connection is not open");
            }

            stream.Write(data, offset, length);
            stream.Flush();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }

            base.Dispose(disposing);
        }
    }
}

namespace Zebra.Sdk.Graphics
{
    public interface IZebraImage : IJavaObject
    {
        int Width { get; }

        int Height { get; }
    }

    public static class ZebraImageFactory
    {
        /// <summary>
        /// Only the size is kept here, where the library's image carries the bitmap's pixels for
        /// printing.
        /// </summary>
        public static IZebraImage GetImage(Bitmap bitmap) => new ZebraImage(bitmap.Width, bitmap.Height);

        private sealed class ZebraImage : Java.Lang.Object, IZebraImage
        {
            public ZebraImage(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; }

            public int Height { get; }
        }
    }
}

namespace Zebra.Sdk.Printer
{
    using Zebra.Sdk.Comm;

    public sealed class PrinterLanguage : Java.Lang.Object
    {
        public static readonly PrinterLanguage Zpl = new PrinterLanguage("ZPL");
        public static readonly PrinterLanguage Cpcl = new PrinterLanguage("CPCL");
        public static readonly PrinterLanguage LinePrint = new PrinterLanguage("LINE_PRINT");

        private readonly string name;

        private PrinterLanguage(string name) { this.name = name; }

        public override string ToString() => name;
    }

    public interface IZebraPrinter : IJavaObject
    {
        IConnection Connection { get; }

        PrinterLanguage PrinterControlLanguage { get; }

        void PrintImage(IZebraImage image, int x, int y, int width, int height, bool insideFormat);
    }

    public static class ZebraPrinterFactory
    {
        /// <summary>
        /// CPCL is fixed here, where the library asks the connected printer for its control
        /// language.
        /// </summary>
        public static IZebraPrinter GetInstance(IConnection connection) => GetInstance(PrinterLanguage.Cpcl, connection);

        public static IZebraPrinter GetInstance(PrinterLanguage language, IConnection connection) => new Printer(language, connection);

        private sealed class Printer : Java.Lang.Object, IZebraPrinter
        {
            public Printer(PrinterLanguage language, IConnection connection)
            {
                PrinterControlLanguage = language;
                Connection = connection;
            }

            public IConnection Connection { get; }

            public PrinterLanguage PrinterControlLanguage { get; }

            // The image itself is not rendered; the file records where and how large it was printed.
            public void PrintImage(IZebraImage image, int x, int y, int width, int height, bool insideFormat)
                => Connection.Write(System.Text.Encoding.ASCII.GetBytes($"[image {width}x{height} at {x},{y}]\r\n"));
        }
    }
}
