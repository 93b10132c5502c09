/*
 * Turns a list of printer lines into one byte array, using the command bytes from a supplied
 * IPrintFormatter.
 */
using System.Collections.Generic;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.BluetoothPrinter
{
    public interface ITicketFormatter
    {
        byte[] FormatTicketRequest(List<PrinterLine> printerLines, IPrintFormatter printFormatter);
    }
}
