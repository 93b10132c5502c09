/*
 * Sends a fixed test page to the Bluetooth printer whose address is read from the shared
 * configuration instance. It opens an insecure Bluetooth connection and wraps it as a line-print
 * printer. It then writes blank lines, left, centered and right aligned text built by the
 * ZebraPrinter formatter, and finally a timestamped success line. Exceptions reach the caller, and
 * the finally block disposes the connection and printer whether or not printing completed.
 */
using System;
using Zebra.Sdk.Comm;
using Zebra.Sdk.Printer;

using SYNOLIO.Mobile.GarvoTra.Client;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Util
{
    public static class PrintTestHelper
    {
        public static void TestPrinter()
        {
            // Both start null so the finally block can tell which objects were created before a
            // failure.
            BluetoothConnectionInsecure thePrinterConn = null;
            IZebraPrinter printer = null;
            var zebraPrinter = new global::ZebraPrinter();
            try
            {
                var printDeviceAddress = GarvoTraConfigurationCollection.Instance.BluetoothPrinterDeviceAddress;
                thePrinterConn = new BluetoothConnectionInsecure(printDeviceAddress);
                thePrinterConn.Open();
                printer = ZebraPrinterFactory.GetInstance(PrinterLanguage.LinePrint, thePrinterConn);
                printer.Connection.Write(zebraPrinter.BlankLine(1));
                printer.Connection.Write(zebraPrinter.BlankLine(1));
                printer.Connection.Write(zebraPrinter.LeftJustifyText("Test Print (Left)"));
                printer.Connection.Write(zebraPrinter.CenterJustifyText("Test Print (Centered)"));
                printer.Connection.Write(zebraPrinter.RightJustifyText("Test Print (Right)"));
                printer.Connection.Write(zebraPrinter.BlankLine(1));
                printer.Connection.Write(zebraPrinter.BlankLine(1));
                printer.Connection.Write(zebraPrinter.LeftJustifyText($"Printer test successful at: {DateTime.Now:G}"));
                // Closed here on success; the finally block still disposes it on every path.
                thePrinterConn.Close();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (thePrinterConn != null)
                {
                    thePrinterConn.Dispose();
                    thePrinterConn = null;
                }

                if (printer != null)
                {
                    printer.Dispose();
                    printer = null;
                }
            }
        }
    }
}
