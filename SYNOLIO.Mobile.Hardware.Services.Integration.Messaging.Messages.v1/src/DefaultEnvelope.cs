/*
 * Concrete envelope that reuses the JSON encoding of RegisteredInterfaceJsonEnvelope with
 * serializer settings and an interface-to-class map supplied by the caller.
 */
using System;
using System.Collections.Generic;
using SYNOLIO.Portable.Message;
using Newtonsoft.Json;

namespace SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Messages.v1
{
    public class DefaultEnvelope : RegisteredInterfaceJsonEnvelope
    {
        /// <summary>
        /// Hides the inherited one-argument factory and always throws, because decoding needs
        /// serializer settings and a type map.
        /// </summary>
        public static new DefaultEnvelope FromEncoded(byte[] encodedEnvelope)
        {
            throw new Exception(typeof(DefaultEnvelope).Name + " requires additional arguments");
        }

        /// <summary>
        /// Builds an envelope with no message and decodes the bytes into it. The result of Decode
        /// is cast, so InvalidCastException follows if Decode returns another type.
        /// </summary>
        public static new DefaultEnvelope FromEncoded(JsonSerializerSettings serializerSettings, Dictionary<Type, Type> interfaceToClassModelTypeMap, byte[] encodedEnvelope)
        {
            return (DefaultEnvelope)new DefaultEnvelope(serializerSettings, interfaceToClassModelTypeMap).Decode(encodedEnvelope);
        }

        public DefaultEnvelope(JsonSerializerSettings serializerSettings, Dictionary<Type, Type> interfaceToClassModelTypeMap)
            : base(serializerSettings, interfaceToClassModelTypeMap)
        {
        }

        public DefaultEnvelope(JsonSerializerSettings serializerSettings, Dictionary<Type, Type> interfaceToClassModelTypeMap, IMessage message)
            : base(serializerSettings, interfaceToClassModelTypeMap, message)
        {
        }
    }
}
