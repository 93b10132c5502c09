using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace SYNOLIO.Mobile.Entity.Util
{
    /// <summary>
    /// Handling XML Serialization on Mobile Entities
    /// </summary>
    public class XMLSerialization
    {
        /// <summary>
        /// Serialize the given Mobile Entity into XML String
        /// </summary>
        /// <param name="entity">XmlSerialization entity</param>
        /// <returns>XML string. Empty or null indicate failure</returns>
        public static string Serialize(IMobileEntity entity)
        {
            // The serializer is built from the runtime type, so derived entities keep their own
            // properties. A null entity throws here.
            XmlSerializer xmlSerializer = new XmlSerializer(entity.GetType());

            StringBuilder sb = new StringBuilder();

            // Writing to a StringBuilder records the encoding in the XML declaration as UTF-16.
            using (System.Xml.XmlWriter xmlWriter = System.Xml.XmlWriter.Create(sb))
            {
                xmlSerializer.Serialize(xmlWriter, entity);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Deserializes the specified XML into a Mobile Entity
        /// </summary>
        /// <typeparam name="T">Mobile Entity</typeparam>
        /// <param name="xml">XML</param>
        /// <returns>Deserialized Entity</returns>
        public static T Deserialize<T>(string xml) where T : IMobileEntity
        {
            // Uses T rather than the type named in the XML, so the document's root element must
            // match T's XML name.
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));

            using (TextReader stringReader = new StringReader(xml))
            {
                using (XmlReader xmlReader = XmlReader.Create(stringReader))
                {
                    return (T)xmlSerializer.Deserialize(xmlReader);
                }
            }
        }
    }
}
