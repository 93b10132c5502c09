/*
 * Declares the printer command set as methods that each return raw bytes. ITicketFormatter
 * receives an implementation of it, so ticket layout and printer control bytes stay separate.
 */
namespace SYNOLIO.Mobile.Client.BluetoothPrinter
{
    public interface IPrintFormatter
    {
        byte[] TextToBytes(string text);
        byte[] UnderLineCommand();

        byte[] DoubleWidthCommand();

        byte[] DoubleHeightCommand();

        byte[] DefaultTextMode();

        byte[] CompressedTextMode();

        byte[] ExpandedTextMode();

        byte[] SemiCompressedTextMode();

        byte[] HorizontalTabCommand();

        /// <summary>
        /// The line count is a plain int with no range set here, so each implementation decides
        /// what zero or negative counts produce.
        /// </summary>
        byte[] BlankLinesCommand(int lines);

        byte[] InitialisePrinterCommand();

        byte[] RightCharSpacingPositionCommand(int space);

        byte[] SleepPeriodCommand(int n1, int n2);

        byte[] RowHeightCommand(int rowHeight);
    }
}
