using System;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace SYNOLIO.Portable.Message.Signing
{
	/// <summary>
	/// MicroCrcSignatureGenerator
	/// </summary>
	public class MicroCrcSignatureGenerator : ISignatureGenerator
	{

		/// <summary>
		/// Generates a signature from the supplied source object
		/// </summary>
		/// <param name="sourceObject">The source object.</param>
		/// <returns></returns>
		public string Generate(object sourceObject)
		{
			// The signature depends on this exact JSON text, so both ends must serialize with the
			// same settings and produce the same property order to get matching signatures.
			var serialized = JsonConvert.SerializeObject(sourceObject, Formatting.None, new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.None });
			Log.Trace("MicroCrcSignatureGenerator.Generate: Object serialized to '" + serialized + "'");
			// UTF-8 is applied to the JSON so that the same text always yields the same bytes.
			var payload = Encoding.UTF8.GetBytes(serialized);
			return Generate(payload);
		}

		/// <summary>
		/// Generates a signature from the supplied bytes
		/// </summary>
		/// <param name="payload">The payload.</param>
		/// <returns></returns>
		public string Generate(byte[] payload)
		{
			var signature = MicroCRC.ComputeCRC(payload, 0).ToString();
			Log.Trace("MicroCrcSignatureGenerator.Generate: Produces signature '" + signature + "'");
			return signature;
		}
	}
}
