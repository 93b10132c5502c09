/*
 * Builds a short fingerprint string by concatenating the values of an object's public properties
 * that have public getters, with null written as "0". The byte[] overload throws
 * NotImplementedException.
 */
using System;
using System.Linq;
using System.Reflection;

namespace SYNOLIO.Portable.Message.Signing
{
	/// <summary>
	/// SimpleSignatureGenerator
	/// </summary>
	public class SimpleSignatureGenerator : ISignatureGenerator
	{
		public string Generate(object sourceObject)
		{
			var value = String.Empty;
			foreach (var prop in sourceObject.GetType().GetProperties())
			{
				var getter = prop.GetGetMethod(false);
				if (getter != null)
				{
					var propValue = getter.Invoke(sourceObject, null);
					value += propValue == null ? "0" : propValue.ToString();
				}
			}
			var signature = String.Empty;
			// Up to 10 characters, the signature is the length followed by the whole text, so
			// "abc" gives "3abc". Longer text keeps the length plus three characters each from the
			// start, middle and end, so "abcdefghijkl" (12) gives "12abcghijkl".
			if (value.Length <= 10)
			{
				signature = String.Format("{0}{1}", value.Length, value);
			}
			else
			{
				var firstBit = value.Substring(0, 3);
				var middleBit = value.Substring(value.Length / 2, 3);
				var lastBit = value.Substring(value.Length - 3, 3);
				signature = String.Format("{0}{1}{2}{3}", value.Length, firstBit, middleBit, lastBit);
			}
			return signature;
		}

		public string Generate(byte[] payload)
		{
			throw new NotImplementedException("SimpleSignatureGenerator does not support signature generation from bytes");
		}
	}
}
