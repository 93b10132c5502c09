/*
 * Exposes three Json.NET serializer pieces as one read-only bundle: the binder, the type-name
 * handling and the contract resolver.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Messages.v1
{
    public interface INewtonsoftJsonSerializerSettings
    {
        DefaultSerializationBinder Binder { get; }

        TypeNameHandling TypeNameHandling { get; }

        IContractResolver ContractResolver { get; }
    }
}
