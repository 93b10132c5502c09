using System.Text;

namespace SYNOLIO.Mobile.Client.BluetoothPrinter
{
	/// <summary>
	/// Builds printer command bytes as an escape character followed by code values, each sent as
	/// one byte; text is encoded to bytes with UTF-8.
	/// </summary>
	public class AblePrinterFormatter : IPrintFormatter
	{
		private const string CommandTemplate = "{0}{1}{2}";
		private const string CommandTemplateThree = "{0}{1}{2}{3}";
		private const string CommandTemplateNList = "{0}{1}{2}{3}{4}";
		private const string CommandTemplateSingle = "{0}{1}";
		/// <summary>
		/// Every command starts with char 27.
		/// </summary>
		private static readonly string escape = EncodeChar(27);
		/// <summary>
		/// Code page 65001 is UTF-8, so any code value of 128 or more becomes two bytes, not one.
		/// It is used for text only; commands send each code value as a single byte.
		/// </summary>
		private readonly Encoding encoding = Encoding.GetEncoding(65001);

		public byte[] TextToBytes(string text)
		{
			return this.encoding.GetBytes(text);
		}

		public byte[] UnderLineCommand()
		{
			return this.BuildCommand(33, 129);
		}

		public byte[] DefaultTextMode()
		{
			return this.BuildCommand(33, 0);
		}

		public byte[] CompressedTextMode()
		{
			return this.BuildCommand(33, 1);
		}

		public byte[] ExpandedTextMode()
		{
			return this.BuildCommand(33, 2);
		}

		public byte[] SemiCompressedTextMode()
		{
			return this.BuildCommand(33, 3);
		}

		public byte[] DefaultTextPlusFour()
		{
			return this.BuildCommand(33, 4);
		}

		public byte[] DoubleWidthCommand()
		{
			return this.BuildCommand(33, 33);
		}

		public byte[] DoubleHeightCommand()
		{
			return this.BuildCommand(33, 17);
		}

		/// <summary>
		/// Sends the line count as a single character code, as one byte.
		/// </summary>
		public byte[] BlankLinesCommand(int lines)
		{
			return this.BuildCommand(100, lines);
		}

		public byte[] InitialisePrinterCommand()
		{
			return this.BuildCommand(64);
		}

		public byte[] HorizontalTabCommand()
		{
			// A bare tab character, with no escape prefix.
			return this.TextToBytes('\t'.ToString());
		}

		public byte[] RightCharSpacingPositionCommand(int space)
		{
			return this.BuildCommand(32, space);
		}

		/// <summary>
		/// Sends escape, 88, 11, then n1 and n2 as characters.
		/// </summary>
		public byte[] SleepPeriodCommand(int n1, int n2)
		{
			return this.BuildCommand(88, 11, n1, n2);
		}

		public byte[] RowHeightCommand(int rowHeight)
		{
			return this.BuildCommand(51, rowHeight);
		}

		/// <summary>
		/// Gives escape plus one code, for example 64 gives the bytes 27, 64.
		/// </summary>
		private byte[] BuildCommand(int itemOne)
		{
			return this.CommandToBytes(string.Format(CommandTemplateSingle, escape, EncodeChar(itemOne)));
		}

		private byte[] BuildCommand(int itemOne, int itemTwo)
		{
			return this.CommandToBytes(string.Format(CommandTemplate, escape, EncodeChar(itemOne), EncodeChar(itemTwo)));
		}

		private byte[] BuildCommand(int itemOne, int itemTwo, int itemThree, int itemFour)
		{
			return this.CommandToBytes(string.Format(
				CommandTemplateNList,
				escape,
				EncodeChar(itemOne),
				EncodeChar(itemTwo),
				EncodeChar(itemThree),
				EncodeChar(itemFour)));
		}

		/// <summary>
		/// Casts straight to char, so values outside 0 to 65535 wrap; commands keep only the low
		/// byte of each char.
		/// </summary>
		private static string EncodeChar(int charCode)
		{
			return ((char)charCode).ToString();
		}

		private byte[] CommandToBytes(string command)
		{
			byte[] bytes = new byte[command.Length];
			for (int i = 0; i < command.Length; i++)
			{
				bytes[i] = (byte)command[i];
			}

			return bytes;
		}
	}
}
