namespace SYNOLIO.Mobile
{
    /// <summary>
    /// Based upon compactserialiser. This serialiser does not add the 
    /// UTF-16 encapsulation and the String header.
    /// </summary>
    
    public class CompactSerialiser
    {
        /// <summary>
        /// The type every serializer call looks up; it is fixed for the life of this instance.
        /// </summary>
        private readonly System.Type type;

        public CompactSerialiser(System.Type type)
        {
            this.type = type;
        }

        /// <summary>
        /// Serialises the object to a string.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>UTF encoded byte array serialised as a string.</returns>
        public string SerialiseToXmlString(object obj)
        {
            System.IO.MemoryStream memoryStream = null;

            // The serializer is shared through XmlSerializers, so repeated calls for one type
            // reuse a single instance.
            System.Xml.Serialization.XmlSerializer xmlSerializer = XmlSerializers.Get(this.type);

            using (memoryStream = new System.IO.MemoryStream())
            {
                // The writer is given UTF8 explicitly, so the bytes are UTF-8 whatever encoding
                // the XML declaration would otherwise carry.
                using (System.Xml.XmlTextWriter xmlTextWriter = new System.Xml.XmlTextWriter(memoryStream, System.Text.Encoding.UTF8))
                {
                    xmlSerializer.Serialize(xmlTextWriter, obj);
                    // The writer was built over memoryStream, so its base stream is that same
                    // stream; the cast cannot fail here.
                    memoryStream = ((System.IO.MemoryStream)xmlTextWriter.BaseStream); //always returns a memory stream back
                }

                // ToArray still works once the writer has closed the stream, so reading it after
                // the inner using is valid.
                return CompactSerialiser.UTF8ByteArrayToString(memoryStream.ToArray());
            }
        }

        /// <summary>
        /// Serialises the object to bytes.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>UTF encoded obj in bytes.</returns>
        public byte[] SerialiseToXmlBytes(object obj)
        {
            System.Xml.Serialization.XmlSerializer xmlSerializer = XmlSerializers.Get(this.type);

            using (System.IO.MemoryStream inStream = new System.IO.MemoryStream())
            {
                // Serializing straight to the stream gives the serializer's default UTF-8 output,
                // including its XML declaration.
                xmlSerializer.Serialize(inStream, obj);
                return inStream.ToArray();
            }
        }
        
        /// <summary>
        /// Deserializes from an XML String
        /// </summary>
        /// <param name="xml">The XML.</param>
        /// <returns>An object.</returns>
        public object DeserializeFromXmlString(string xml)
        {
            // Character references are stripped before encoding, so the XML that gets parsed can
            // differ from the string passed in.
            byte[] bytesXml = CompactSerialiser.StringToUTF8ByteArray(xml);
            System.Xml.Serialization.XmlSerializer xmlSerializer = XmlSerializers.Get(this.type);

            using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
            {
                memoryStream.Write(bytesXml, 0, bytesXml.Length);
                // Write leaves the position at the end; without the rewind Deserialize would see
                // no content and fail.
                memoryStream.Position = 0; // rewind
                return xmlSerializer.Deserialize(memoryStream);
            }
        }

        /// <summary>
        /// Deserialises from XML bytes.
        /// </summary>
        /// <param name="xml">The XML in bytes.</param>
        /// <returns>An object.</returns>
        public object DeserialiseFromXmlBytes(byte[] xml)
        {
            System.Xml.Serialization.XmlSerializer xmlSerializer = XmlSerializers.Get(this.type);

            // This path does no character-reference stripping, unlike DeserializeFromXmlString.
            using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(xml))
            {
                return xmlSerializer.Deserialize(memoryStream);
            }
        }

        private static string UTF8ByteArrayToString(byte[] characters)
        {
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            return encoding.GetString(characters, 0, characters.Length);
        }

        private static byte[] StringToUTF8ByteArray(string xmlString)
        {
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            return encoding.GetBytes(CompactSerialiser.RemoveInvalidXmlChars(xmlString));
        }

        /// <summary>Remove illegal XML characters from a string.</summary>
        /// <param name="text">The text.</param>
        /// <returns>Text String with Illegal characters removed.</returns>
        private static string RemoveInvalidXmlChars(string text)
        {
            // Matches a reference such as "&#x1F;" (all its hex digits) or "&#x1F" (one or two hex
            // digits, without the semicolon); only references to control characters not allowed in
            // XML are removed.
            string characterReferencePattern = "&#x([0-9A-Fa-f]+(?=;)|[0-9A-Fa-f]{1,2});?";//allow both with and without semi colon.
            return System.Text.RegularExpressions.Regex.Replace(text, characterReferencePattern, m =>
            {
                string hex = m.Groups[1].Value.TrimStart('0');
                if (hex.Length > 2)
                {
                    return m.Value;
                }
                int value = hex.Length == 0 ? 0 : int.Parse(hex, System.Globalization.NumberStyles.HexNumber);
                return (value < 0x20 && value != 0x9 && value != 0xA && value != 0xD) ? string.Empty : m.Value;
            });
        }


    }
}
