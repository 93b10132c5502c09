using System;
using System.Collections.Generic;
using SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Messages.v1;
using SYNOLIO.Portable.Message;
using SYNOLIO.Portable.Message.Envelope;
using Newtonsoft.Json;

namespace SYNOLIO.Mobile.Hardware.Services.Integration.Client.Messaging.v1
{
    public class HardwareServicesEnvelopeFactory : DefaultEnvelopeFactory
    {
        protected Func<INewtonsoftJsonSerializerSettings, JsonSerializerSettings> SerializerSettingsFactory;
        protected Dictionary<Type, Type> InterfaceToClassModelTypeMap;
        private RegisteredInterfaceJsonEnvelope.NewtonsoftSerializerSettings defaultEnvelopeEnvelopeSerializerSettings;

        public HardwareServicesEnvelopeFactory(
            Func<INewtonsoftJsonSerializerSettings, JsonSerializerSettings> serializerSettingsFactory,
            Dictionary<Type, Type> interfaceToClassModelTypeMap)
        {
            SerializerSettingsFactory = serializerSettingsFactory;
            InterfaceToClassModelTypeMap = interfaceToClassModelTypeMap;
            // Built once from the map passed in; reassigning InterfaceToClassModelTypeMap later
            // does not update these settings.
            defaultEnvelopeEnvelopeSerializerSettings =
                new RegisteredInterfaceJsonEnvelope.NewtonsoftSerializerSettings(InterfaceToClassModelTypeMap);
        }

        /// <summary>
        /// Creates an instance of the specified Envelope type
        /// </summary>
        /// <typeparam name="TEnvelope">The exact type of the Envelope</typeparam>
        /// <returns>An empty instance of TEnvelope</returns>
        public override TEnvelope Create<TEnvelope>()
        {
            // Only DefaultEnvelope needs the serializer settings and interface map; other envelope
            // types are built with their parameterless constructor.
            if (typeof(TEnvelope) == typeof(DefaultEnvelope))
            {
                EnsurePrerequisitesAvailable();
                // Settings are rebuilt from the factory on every call, so each envelope gets its
                // own JsonSerializerSettings instance.
                var serializerSettings = SerializerSettingsFactory.Invoke(defaultEnvelopeEnvelopeSerializerSettings);
                return (TEnvelope)Activator.CreateInstance(typeof(DefaultEnvelope), new object[] { serializerSettings, InterfaceToClassModelTypeMap });
            }
            return Activator.CreateInstance<TEnvelope>();
        }

        /// <summary>
        /// Creates an Envelope of type and serializes the specified IMessage to said envelope instance
        /// </summary>
        /// <typeparam name="TEnvelope">The exact type of the Envelope</typeparam>
        /// <param name="message">The IMessage instance</param>
        /// <returns>An envelope of type TEnvelope</returns>
        public override TEnvelope Create<TEnvelope>(IMessage message)
        {
            if (typeof(TEnvelope) == typeof(DefaultEnvelope))
            {
                EnsurePrerequisitesAvailable();
                var serializerSettings = SerializerSettingsFactory.Invoke(defaultEnvelopeEnvelopeSerializerSettings);
                return (TEnvelope)Activator.CreateInstance(typeof(DefaultEnvelope), new object[] { serializerSettings, InterfaceToClassModelTypeMap, message });
            }
            // Non-default envelope types must expose a public constructor taking the message, or
            // this throws at runtime.
            return (TEnvelope)Activator.CreateInstance(typeof(TEnvelope), new object[] { message });
        }

        /// <summary>
        /// Creates the appropriate instance of an IEnvelope by identification byte
        /// </summary>
        /// <param name="typeIdentificationByte">The type identification byte</param>
        /// <returns>An empty instance of IEnvelope.Tinstance not serialized</returns>
        public override IEnvelope Create(byte typeIdentificationByte)
        {
            // Only the JSON envelope's start byte is recognised; every other byte is rejected with
            // ArgumentException.
            if (typeIdentificationByte == JsonEnvelope.StartOfEnvelope)
            {
                EnsurePrerequisitesAvailable();
                var serializerSettings = SerializerSettingsFactory.Invoke(defaultEnvelopeEnvelopeSerializerSettings);
                return new DefaultEnvelope(serializerSettings, InterfaceToClassModelTypeMap);
            }
            throw new ArgumentException("Invalid typeIdentificationByte value");
        }

        /// <summary>
        /// Both fields are protected and assignable after construction, so they are checked at each
        /// use rather than once in the constructor.
        /// </summary>
        private void EnsurePrerequisitesAvailable()
        {
            if (SerializerSettingsFactory == null)
            {
                throw new InvalidOperationException("SerializerSettings required and has not been set or is null.");
            }
            if (InterfaceToClassModelTypeMap == null)
            {
                throw new InvalidOperationException("InterfaceClassMap required and has not been set or is null.");
            }
        }
    }
}
