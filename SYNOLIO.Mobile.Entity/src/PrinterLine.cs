/*
 * One printable line of text with its number and text size.
 */
namespace SYNOLIO.Mobile.Entity
{
	public class PrinterLine
	{
		public int LineNumber { get; set; }

		public PrintTextSizeEnum TextSize { get; set; }

		public string TextToPrint { get; set; }
	}
}
