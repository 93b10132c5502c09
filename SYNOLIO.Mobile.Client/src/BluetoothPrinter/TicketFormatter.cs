/*
 * Turns a list of printer lines into one byte array. It first emits the medium (default) text
 * mode, then writes each line in LineNumber order as its text plus a newline. A size command is
 * added only when a line's size differs from the size in effect before it.
 */
using SYNOLIO.Mobile.Entity;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.Client.BluetoothPrinter
{
	public class TicketFormatter : ITicketFormatter
	{
		public const string PlaceholderMatchingPattern = @"##(\w+)##";

		public byte[] FormatTicketRequest(List<PrinterLine> printerLines, IPrintFormatter printFormatter)
		{
			List<byte> bytes = new List<byte>();

			PrintTextSizeEnum currentTextSize = PrintTextSizeEnum.MEDIUM;
			this.SetTextSize(bytes, printFormatter, currentTextSize);

			// LINQ OrderBy is stable, so lines sharing a LineNumber keep their list order.
			foreach (var line in printerLines.OrderBy(x => x.LineNumber))
			{
				string printText = line.TextToPrint;
				// Null or whitespace-only text prints as a bare newline, so every line still
				// advances the paper.
				if (string.IsNullOrWhiteSpace(printText))
				{
					printText = string.Empty;
				}

				//switch text size between lines if needed
				if (line.TextSize != currentTextSize)
				{
					currentTextSize = line.TextSize;
					this.SetTextSize(bytes, printFormatter, currentTextSize);
				}

				bytes.AddRange(printFormatter.TextToBytes(printText + "\n"));
			}

			return bytes.ToArray();
		}

		private void SetTextSize(List<byte> bytes, IPrintFormatter printFormatter, PrintTextSizeEnum textSizeEnum)
		{
			switch (textSizeEnum)
			{
				case PrintTextSizeEnum.SMALL:
					bytes.AddRange(printFormatter.CompressedTextMode());
					break;
				case PrintTextSizeEnum.LARGE:
					bytes.AddRange(printFormatter.ExpandedTextMode());
					break;
				case PrintTextSizeEnum.MEDIUM:
				// Any size other than SMALL or LARGE falls back to the default text mode.
				default:
					bytes.AddRange(printFormatter.DefaultTextMode());
					break;
			}
		}
	}
}
