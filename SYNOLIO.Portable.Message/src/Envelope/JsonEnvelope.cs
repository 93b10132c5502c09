using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace SYNOLIO.Portable.Message.Envelope
{
    /// <summary>
    /// Implementation of RFC 7464: JavaScript Object Notation (JSON) Text Sequences.
    /// See: https://tools.ietf.org/html/rfc7464
    /// </summary>
    public class JsonEnvelope : TextEnvelope
    {
        public const byte StartOfEnvelope   = 0x1E;
        public const byte EndOfEnvelope     = 0x0A;

        public override byte TypeIdentificationByte { get { return JsonEnvelope.StartOfEnvelope; } }

        /// <summary>
        /// convenience method to deserialize into a the expected envelope type
        /// </summary>
        public static new JsonEnvelope FromEncoded(byte[] encodedEnvelope) { return new JsonEnvelope().Decode(encodedEnvelope) as JsonEnvelope; }

        /// <summary>
        /// Used by Deserialisation framework.
        /// </summary>
        public JsonEnvelope() { }

        /// <summary>
        /// Creates a new envelope with the specified message.
        /// </summary>
        public JsonEnvelope(IMessage message)
            : base(message) { }

        /// <summary>
        /// Encodes and compacts RFC7159 JSON from an in memory representation.
        /// </summary>
        public override byte[] Encode()
        {
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            // Serialise the message
            var json = SerializeToJson(this.Message);

            stopwatch.Stop();
            Log.Trace("JsonEnvelope.Encode: SerializeToJson took " + stopwatch.ElapsedMilliseconds + "ms");
            stopwatch.Restart();
            // This method doesn't serialise itself neatly using protocol buffers so that 
            // it may be legacy compliant
            var buffer = new List<byte>();

            // Write the leading StartOfEnvelope byte
            buffer.Add(StartOfEnvelope);

            // Write the json
            buffer.AddRange(Encoding.UTF8.GetBytes(json));

            // Write the trailing EndOfEnvelope byte
            buffer.Add(EndOfEnvelope);

            var bytes = buffer.ToArray();

            stopwatch.Stop();
            Log.Trace("JsonEnvelope.Encode: Envelope to bytes took " + stopwatch.ElapsedMilliseconds + "ms");

            return bytes;
        }

        /// <summary>
        /// Decode the encodedEnvelope into this instance.
        /// </summary>
        protected override IEnvelope Decode(byte[] encodedEnvelope)
        {
            this.Message = DecodeMessage(encodedEnvelope);
            return this;
        }

        /// <summary>
        /// Converts the encoded envelope into an IMessage instance.
        /// </summary>
        /// <param name="encodedEnvelope"></param>
        /// <returns>An instance of IMessage</returns>
        protected virtual IMessage DecodeMessage(byte[] encodedEnvelope)
        {
            if (encodedEnvelope == null) { throw new ArgumentNullException("encodedEnvelope cannot be null"); }
            if (encodedEnvelope.Length < 4) { throw new System.FormatException("A valid encoded JsonEnvelope cannot be less than 4 bytes long"); }
            if (encodedEnvelope[0] != JsonEnvelope.StartOfEnvelope) { throw new System.FormatException("encodedEnvelope must begin with 0x1E in order to be valid RFC7464 JavaScript Object Notation (JSON) Text Sequences member"); }
            if (encodedEnvelope[encodedEnvelope.Length-1] != JsonEnvelope.EndOfEnvelope) { throw new System.FormatException("encodedEnvelope must end with 0x0A in order to be valid RFC7464 JavaScript Object Notation (JSON) Text Sequences member"); }

            var json = Encoding.UTF8.GetString(encodedEnvelope, 1, encodedEnvelope.Length - 2);
            var message = DeserializeFromJson(json);
            if (message == null) { throw new System.FormatException("Failed to deserialize message from json: " + json); }

            return message;
        }

        /// <summary>
        /// Serializes an IMessage instance into a json string.
        /// </summary>
        protected virtual string SerializeToJson(IMessage message)
        {
            return JsonConvert.SerializeObject(message, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All });
        }

        /// <summary>
        /// Deserializes an IMessage instance from a JSON string.
        /// </summary>
        protected virtual IMessage DeserializeFromJson(string json)
        {
            var message = JsonConvert.DeserializeObject(json, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All, SerializationBinder = MessageTypeBinder.Instance }) as IMessage;
            if (message == null) { throw new InvalidOperationException("Unable to deserialize to IMessage the following JSON '" + json + "'"); }
            return message;
        }

        /// <summary>
        /// Gets whether the readByte indicates the end of the message.
        /// A singular new line (0x0A) indicates the end of the message when 
        /// being sent over the wire (in std.IO streams).
        /// </summary>
        protected override bool CheckIsByteEndOfMessage(byte readByte)
        {
            return readByte == EndOfEnvelope;
        }

        /// <summary>
        /// Resolves only message types, types from assemblies that define messages,
        /// simple values and generic collections of those.
        /// </summary>
        private sealed class MessageTypeBinder : DefaultSerializationBinder
        {
            public static readonly MessageTypeBinder Instance = new MessageTypeBinder();

            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = base.BindToType(assemblyName, typeName);
                if (type == null || !IsAllowed(type)) { throw new JsonSerializationException("Type '" + typeName + "' is not permitted in a JsonEnvelope"); }
                return type;
            }

            private static bool IsAllowed(Type type)
            {
                if (type.IsArray) { return IsAllowed(type.GetElementType()); }
                var info = type.GetTypeInfo();
                var messageInfo = typeof(IMessage).GetTypeInfo();
                if (info.IsGenericType)
                {
                    if (!type.GenericTypeArguments.All(IsAllowed)) { return false; }
                    var definition = type.GetGenericTypeDefinition();
                    if (definition == typeof(Nullable<>) || definition.Namespace == "System.Collections.Generic") { return true; }
                }
                if (info.IsPrimitive || info.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
                    || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid)) { return true; }
                return messageInfo.IsAssignableFrom(info) || info.Assembly.DefinedTypes.Any(t => messageInfo.IsAssignableFrom(t));
            }
        }

    }
}
