/*
 * Adds a signature to the base JSON envelope by splicing an "s" property into the encoded bytes
 * rather than reserialising them. Encode signs the base output and then inserts the property
 * before the last closing brace. Decode reads s, cuts the property back out to recover the exact
 * signed bytes, re-signs them and passes the stripped bytes to the base decoder. Stopwatch timings
 * around each step go to Log.Trace.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SYNOLIO.Portable.Message.Signing;
using Newtonsoft.Json;

namespace SYNOLIO.Portable.Message.Envelope
{
	public class SignedJsonEnvelope : JsonEnvelope
	{
		public static SignedJsonEnvelope FromEncoded(byte[] encodedEnvelope)
		{
			return (SignedJsonEnvelope)(new SignedJsonEnvelope().Decode(encodedEnvelope));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SignedJsonEnvelope" /> class.
		/// </summary>
		public SignedJsonEnvelope() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="SignedJsonEnvelope" /> class.
		/// </summary>
		/// <param name="message">The message.</param>
		public SignedJsonEnvelope(IMessage message)
			: base(message)
		{
		}

		public override byte[] Encode()
		{
			var envelopeBytes = base.Encode();
            var timer = System.Diagnostics.Stopwatch.StartNew();
			var signature = GetSignatureGenerator().Generate(envelopeBytes);
            timer.Stop();
			Log.Trace("SignedJsonEnvelope.Encode: Signature generate took " + timer.ElapsedMilliseconds + "ms");

            timer.Restart();
            var edited = new List<byte>(envelopeBytes);
			// The property goes just before the last '}' byte, inside the outermost object. For
			// example, with base bytes holding {"a":1} and signature 42, the result holds
			// {"a":1,"s":"42"}. If there is no '}' at all, the index is -1 and InsertRange throws
			// ArgumentOutOfRangeException.
			var insertPosition = edited.LastIndexOf((byte)'}');

			var signatureProperty = String.Format(",\"s\":\"{0}\"", signature);
			var signaturePropertyBytes = Encoding.UTF8.GetBytes(signatureProperty);
			edited.InsertRange(insertPosition, signaturePropertyBytes);
            timer.Stop();
            Log.Trace("SignedJsonEnvelope.Encode: Signature injection took " + timer.ElapsedMilliseconds + "ms");

            return edited.ToArray();
		}

		/// <summary>
		/// Used only to pull s out of the JSON; the deserializer ignores the envelope's other
		/// properties.
		/// </summary>
		class SignedEnvelope
		{
			public string s { get; set; }
		}

		protected override IEnvelope Decode(byte[] encodedEnvelope)
		{
			if (encodedEnvelope == null) throw new ArgumentNullException("encodedEnvelope cannot be null");
			if (encodedEnvelope.Length < 8) throw new FormatException("A valid encoded SignedJsonEnvelope cannot be less than 8 bytes long");
			if (encodedEnvelope[0] != StartOfEnvelope) throw new FormatException("encodedEnvelope must begin with 0x1E in order to be valid RFC7464 JavaScript Object Notation (JSON) Text Sequences member");
			if (encodedEnvelope[encodedEnvelope.Length - 1] != '\n') throw new FormatException("encodedEnvelope must end with 0x0A in order to be valid RFC7464 JavaScript Object Notation (JSON) Text Sequences member");

            var timer = System.Diagnostics.Stopwatch.StartNew();
            var jsonStr = Encoding.UTF8.GetString(encodedEnvelope, 1, encodedEnvelope.Length-2);
            timer.Stop();
            Log.Trace("SignedJsonEnvelope.Decode: To UTF8 string took " + timer.ElapsedMilliseconds + "ms");

            timer.Restart();
            var signedEnvelope = JsonConvert.DeserializeObject<SignedEnvelope>(jsonStr);
            timer.Stop();
            Log.Trace("SignedJsonEnvelope.Decode: DeserializeObject took " + timer.ElapsedMilliseconds + "ms");

            timer.Restart();
            var decodedSignature = signedEnvelope.s;
			var edited = new List<byte>(encodedEnvelope);
			// Removing from the last ',' up to, but not including, the last '}' undoes Encode's
			// insertion, so {"a":1,"s":"42"} becomes {"a":1} again. This holds only while s is the
			// last property and its value contains no ',' or '}'.
			var startRemove = edited.LastIndexOf((byte)',');
			var endRemove = edited.LastIndexOf((byte)'}');
			edited.RemoveRange(startRemove, (endRemove - startRemove));
			encodedEnvelope = edited.ToArray();
            timer.Stop();
            Log.Trace("SignedJsonEnvelope.Decode: Signature extraction took " + timer.ElapsedMilliseconds + "ms");

            timer.Restart();
            // Encode signed the full output of base.Encode, so the check runs over the whole
            // stripped array, frame bytes included.
            var signature = GetSignatureGenerator().Generate(encodedEnvelope);
            timer.Stop();
            Log.Trace("SignedJsonEnvelope.Decode: Signature verification took " + timer.ElapsedMilliseconds + "ms");

            timer.Restart();
            if (signature != decodedSignature)
				throw new FormatException("encodedEnvelope signature '" + decodedSignature + "' does not match signature '" + signature + "' generated from message.");

			return base.Decode(encodedEnvelope);
		}

		protected virtual ISignatureGenerator GetSignatureGenerator()
		{
			return new MicroCrcSignatureGenerator();
		}
	}
}
