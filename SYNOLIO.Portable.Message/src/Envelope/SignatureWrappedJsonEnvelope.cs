/*
 * Wraps the JSON produced by the base envelope as a string inside an outer JSON object, together
 * with a type tag and a signature, and checks both when decoding. Encode signs the base bytes,
 * nests them and frames the result with the base's start and end bytes. Decode strips that
 * framing, checks the tag, re-signs the nested string and only then hands it to the base decoder.
 * Both directions get the generator from GetSignatureGenerator, so an override changes signing and
 * checking together.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SYNOLIO.Portable.Message.Signing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SYNOLIO.Portable.Message.Envelope
{
	public class SignatureWrappedJsonEnvelope : JsonEnvelope
	{
		const string TypePropertyName = "t";
		const string TypePropertyValue = "SignatureWrappedJsonEnvelope";
		const string MessagePropertyName = "m";
		const string SignaturePropertyName = "s";

		/// <summary>
		/// This is the sum of the property name and value lengths, 1 + 28 + 1 + 1 = 31, so input
		/// shorter than 31 bytes is rejected before parsing.
		/// </summary>
		int MinLength
		{
			get
			{
				return TypePropertyName.Length + TypePropertyValue.Length + MessagePropertyName.Length + SignaturePropertyName.Length;
			}
		}

		public static SignatureWrappedJsonEnvelope FromEncoded(byte[] encodedEnvelope)
		{
			return (SignatureWrappedJsonEnvelope)(new SignatureWrappedJsonEnvelope().Decode(encodedEnvelope));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SignatureWrappedJsonEnvelope" /> class.
		/// </summary>
		public SignatureWrappedJsonEnvelope() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="SignatureWrappedJsonEnvelope" /> class.
		/// </summary>
		/// <param name="message">The message.</param>
		public SignatureWrappedJsonEnvelope(IMessage message)
			: base(message)
		{
		}

		public override byte[] Encode()
		{
			var m = base.Encode();
			// The signed bytes travel as a JSON string value. Decode can verify them only if this
			// UTF-8 round trip gives back the same bytes.
			var messageStr = Encoding.UTF8.GetString(m, 0, m.Length);
			var signature = GetSignatureGenerator().Generate(m);

			var wrapper = new JObject();
			wrapper.Add(TypePropertyName, TypePropertyValue);
			wrapper.Add(MessagePropertyName, messageStr);
			wrapper.Add(SignaturePropertyName, signature);

			var wrapperStr = wrapper.ToString(Formatting.None);

			var bytes = new List<byte>();
			bytes.Add(StartOfEnvelope);
			bytes.AddRange(Encoding.UTF8.GetBytes(wrapperStr));
			bytes.Add(EndOfEnvelope);
			return bytes.ToArray();
		}

		protected override IEnvelope Decode(byte[] encodedEnvelope)
		{
			if (encodedEnvelope == null) throw new ArgumentNullException("encodedEnvelope cannot be null");
			if (encodedEnvelope.Length < MinLength) throw new FormatException(String.Concat("A valid encoded JsonEnvelope cannot be less than ", MinLength, " bytes long"));
			if (encodedEnvelope[0] != StartOfEnvelope) throw new FormatException("encodedEnvelope must begin with 0x1E in order to be valid RFC7464 JavaScript Object Notation (JSON) Text Sequences member");
			if (encodedEnvelope[encodedEnvelope.Length - 1] != '\n') throw new FormatException("encodedEnvelope must end with 0x0A in order to be valid RFC7464 JavaScript Object Notation (JSON) Text Sequences member");

			// Skips the first and last byte, which are the frame markers checked above.
			var wrapperStr = Encoding.UTF8.GetString(encodedEnvelope, 1, encodedEnvelope.Length - 2);
			var wrapper = JObject.Parse(wrapperStr);

			// A missing t, m or s property gives a null token here and below, so ToString throws
			// NullReferenceException rather than FormatException.
			var type = wrapper[TypePropertyName].ToString();
			if (type != TypePropertyValue) throw new FormatException("encodedEnvelope type property '" + TypePropertyName + "' has value '" + type + "', which does not match expected type '" + TypePropertyValue + "'.");

			var messageStr = wrapper[MessagePropertyName].ToString();
			var messageByte = Encoding.UTF8.GetBytes(messageStr);

			var sig = wrapper[SignaturePropertyName].ToString();
			// The signature is recomputed over the re-encoded message rather than trusted. A
			// mismatch stops decoding before the base parses anything.
			var calculatedSig = GetSignatureGenerator().Generate(messageByte);
			if (calculatedSig != sig) throw new FormatException("encodedEnvelope signature '" + sig + "' does not match signature '" + calculatedSig + "' generated from message '" + messageStr + "'.");

			return base.Decode(messageByte);
		}

		protected virtual ISignatureGenerator GetSignatureGenerator()
		{
			return new MicroCrcSignatureGenerator();
		}
	}
}
