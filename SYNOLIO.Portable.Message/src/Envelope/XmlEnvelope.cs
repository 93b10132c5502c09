using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;

namespace SYNOLIO.Portable.Message.Envelope
{
	/// <summary>
	/// <para>
	///     Used to encapsulate messages when being sent over the network.  Inspirted
	///     by RFC7464 but utilising the SerializedType as the means to determine the
	///     message type.
	/// </para>
	/// <para>
	///     See http://tools.ietf.org/html/rfc7464 for details on this format
	/// </para>
	/// </summary>
	public class XmlEnvelope : TextEnvelope
	{
		public const byte StartOfEnvelope = (byte)'<';
		public const byte EndOfEnvelope = (byte)'\n';
		const string XmlNamespaceStartDelimiter = " xmlns=\"";
		const string XmlNamespaceEndDelimiter = "\"";

		/// <summary>
		/// Gets the type identification byte assigned to the envelope type being implemented.
		/// </summary>
		/// <value>
		/// The type byte.
		/// </value>
		public override byte TypeIdentificationByte
		{
			get { return XmlEnvelope.StartOfEnvelope; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="XmlEnvelope" /> class.
		/// </summary>
		public XmlEnvelope() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="XmlEnvelope" /> class.
		/// </summary>
		/// <param name="message">The message.</param>
		public XmlEnvelope(IMessage message)
			: base(message)
		{
		}

		public static XmlEnvelope FromEncoded(byte[] encodedEnvelope)
		{
			return (XmlEnvelope)(new XmlEnvelope().Decode(encodedEnvelope));
		}

		protected override IEnvelope Decode(byte[] encodedEnvelope)
		{
			if (encodedEnvelope == null) throw new ArgumentNullException("encodedEnvelope cannot be null");
			if (encodedEnvelope.Length < 5) throw new System.FormatException("A valid encoded XmlEnvelope cannot be less than 5 bytes long");
			if (encodedEnvelope[0] != StartOfEnvelope) throw new System.FormatException("A valid encoded XmlEnvelope must begin with '<' character");
			if (encodedEnvelope[encodedEnvelope.Length - 1] != EndOfEnvelope) throw new System.FormatException("A valid encoded XmlEnvelope must end with '\\n' (line-feed) character");

			var xmlEnvelopeString = Encoding.UTF8.GetString(encodedEnvelope, 0, encodedEnvelope.Length - 1);
			int namespaceAttrStart = xmlEnvelopeString.IndexOf(XmlNamespaceStartDelimiter);
			if (namespaceAttrStart < 0) throw new SerializationException("Expected to find XML document namespace attribute");
			namespaceAttrStart = namespaceAttrStart + XmlNamespaceStartDelimiter.Length;
			var namespaceAttr = xmlEnvelopeString.Substring(namespaceAttrStart);
			namespaceAttr = namespaceAttr.Substring(0, namespaceAttr.IndexOf(XmlNamespaceEndDelimiter));

			var serializedType = Type.GetType(namespaceAttr);
			if (serializedType == null) throw new SerializationException(String.Format("Failed to find type '{0}'", namespaceAttr));
			if (!typeof(IMessage).IsAssignableFrom(serializedType)) throw new SerializationException(String.Format("Type '{0}' is not a message type", namespaceAttr));

			xmlEnvelopeString = Regex.Replace(xmlEnvelopeString, "(?<!&)#xA;", "\n");

			using (var stream = new System.IO.MemoryStream())
			{
				using (var writer = new System.IO.StreamWriter(stream))
				{
					writer.Write(xmlEnvelopeString);
					writer.Flush();
					stream.Position = 0;
					var serializer = new XmlSerializer(serializedType, namespaceAttr);
					using (var xmlReader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit }))
					{
						return new XmlEnvelope((IMessage)serializer.Deserialize(xmlReader));
					}
				}
			}
		}

		/// <summary>
		/// Encodes this message for transmission.
		/// </summary>
		/// <returns></returns>
		/// <exception cref="System.NullReferenceException">The Message property must have a value</exception>
		public override byte[] Encode()
		{
			if (Message == null) throw new NullReferenceException("The Message property must have a value");

			using (var xmlStream = new MemoryStream())
			{
				var xmlSettings = new System.Xml.XmlWriterSettings { NewLineHandling = NewLineHandling.Entitize };
				var serializer = new XmlSerializer(Message.GetType(), Message.GetType().AssemblyQualifiedName);
				using (var writer = XmlWriter.Create(xmlStream, xmlSettings))
				{
					serializer.Serialize(writer, Message);
				}

				xmlStream.Position = 0;
				using (var reader = new StreamReader(xmlStream))
				{
					var xmlString = reader.ReadToEnd();
					xmlString = xmlString.Replace("\n", "#xA;") + "\n";
					return Encoding.UTF8.GetBytes(xmlString);
				}
			}
		}

		/// <summary>
		/// Checks the is byte that ends the encoded message.
		/// </summary>
		/// <param name="readByte">The read byte.</param>
		/// <returns></returns>
		protected override bool CheckIsByteEndOfMessage(byte readByte)
		{
			return readByte == EndOfEnvelope;
		}
	}
}
