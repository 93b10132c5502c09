/*
 * Signed JSON envelope that serializes messages with Json.NET, using settings and an
 * interface-to-class map supplied by the caller. Nested helpers supply the pieces for such
 * settings. The binder limits which types a JSON payload may name and writes interface names in
 * place of concrete class names. The contract resolver maps a registered interface back to its
 * class when reading. Together they let an object written as one class travel under its interface
 * type and be rebuilt as whatever class the reader has registered. The two overrides are the JSON
 * hooks of the inherited SignedJsonEnvelope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SYNOLIO.Mobile.Hardware.Services.Interface;
using SYNOLIO.Portable.Message.Envelope;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using IMessage = SYNOLIO.Portable.Message.IMessage;

namespace SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Messages.v1
{
    using Log = SYNOLIO.Portable.Message.Log;

    public class RegisteredInterfaceJsonEnvelope : SignedJsonEnvelope
    {
        /// <summary>
        /// Kept from construction and passed to every JsonConvert call in this class.
        /// </summary>
        private JsonSerializerSettings serializerSettings;

        /// <summary>
        /// Hides the base one-argument factory and always throws, because this envelope cannot
        /// decode without settings and a type map.
        /// </summary>
        public static new RegisteredInterfaceJsonEnvelope FromEncoded(byte[] encodedEnvelope)
        {
            throw new Exception(typeof(RegisteredInterfaceJsonEnvelope).Name + " requires additional arguments");
        }

        /// <summary>
        /// Creates an envelope with no message, using the given settings and map, then decodes the
        /// bytes. The result of Decode is cast, so InvalidCastException follows if another type
        /// comes back.
        /// </summary>
        public static new RegisteredInterfaceJsonEnvelope FromEncoded(JsonSerializerSettings serializerSettings, Dictionary<Type, Type> interfaceToClassModelTypeMap, byte[] encodedEnvelope)
        {
            return (RegisteredInterfaceJsonEnvelope)new RegisteredInterfaceJsonEnvelope(serializerSettings, interfaceToClassModelTypeMap).Decode(encodedEnvelope);
        }

        /// <summary>
        /// Interface-to-class map given at construction. Only the constructors set it, and
        /// subclasses can read it.
        /// </summary>
        protected Dictionary<Type, Type> InterfaceTypeToClassTypeMap { get; private set; }

        /// <summary>
        /// FromEncoded uses this constructor to build an envelope before decoding. Unlike the other
        /// constructor, it passes no message to the base.
        /// </summary>
        public RegisteredInterfaceJsonEnvelope(JsonSerializerSettings serializerSettings, Dictionary<Type, Type> interfaceToClassModelTypeMap)
        {
            this.serializerSettings = serializerSettings;
            this.InterfaceTypeToClassTypeMap = interfaceToClassModelTypeMap;
        }

        /// <summary>
        /// Constructor for an existing message: the base receives the message, and the settings and
        /// map are stored the same way.
        /// </summary>
        public RegisteredInterfaceJsonEnvelope(JsonSerializerSettings serializerSettings, Dictionary<Type, Type> interfaceToClassModelTypeMap, IMessage message)
            : base(message)
        {
            this.serializerSettings = serializerSettings;
            this.InterfaceTypeToClassTypeMap = interfaceToClassModelTypeMap;
        }

        /// <summary>
        /// Before parsing, every occurrence of the .NET Core core-library name is rewritten to
        /// mscorlib, including any inside string values. This lets type names written under .NET
        /// Core bind where core types live in mscorlib. Failures are logged with the exception
        /// message and the JSON length, then rethrown.
        /// </summary>
        protected override Portable.Message.IMessage DeserializeFromJson(string json)
        {
            try
            {
                if (json.Contains("System.Private.CoreLib"))
                {
                    json = json.Replace("System.Private.CoreLib", "mscorlib");
                }
                // The as-cast turns a root that is not an IMessage into null, so that case also
                // ends in the FormatException below.
                var message = JsonConvert.DeserializeObject(json, this.serializerSettings) as Portable.Message.IMessage;
                if (message == null)
                {
                    throw new FormatException("Json message could not be deserialized as valid IMessage.");
                }

                return message;
            }
            catch (Exception e)
            {
                Log.Error("DeserializeFromJson: Exception thrown " + e.Message);
                Log.Error("Json length: " + json.Length);
                // A bare throw keeps the original exception and its stack trace.
                throw;
            }
        }

        /// <summary>
        /// Serializes with the stored settings. Any exception is logged by message and rethrown
        /// unchanged.
        /// </summary>
        protected override string SerializeToJson(Portable.Message.IMessage message)
        {
            try
            {
                return JsonConvert.SerializeObject(message, this.serializerSettings);
            }
            catch (Exception e)
            {
                Log.Error("SerializeToJson: Exception thrown " + e.Message);
                throw;
            }
        }

        private string CleanJson(string json)
        {
            return json;
        }

        /// <summary>
        /// Builds the three pieces from one shared map: full type names written for every object
        /// and array, the binder that checks permitted types, and the contract resolver that maps
        /// interfaces to classes.
        /// </summary>
        public class NewtonsoftSerializerSettings : INewtonsoftJsonSerializerSettings
        {
            public DefaultSerializationBinder Binder { get; private set; }
            public TypeNameHandling TypeNameHandling { get; private set; }
            public IContractResolver ContractResolver { get; private set; }

            public NewtonsoftSerializerSettings(Dictionary<Type, Type> interfaceTypeToClassTypeMap)
            {
                this.TypeNameHandling = TypeNameHandling.All;
                this.Binder = new ITypeAwareSerializationBinder(interfaceTypeToClassTypeMap);
                this.ContractResolver = new RegisteredInterfaceContractResolver(interfaceTypeToClassTypeMap);
            }
        }

        /// <summary>
        /// Binder that limits which types incoming JSON may name and, when writing, replaces
        /// registered concrete classes with their interface names.
        /// </summary>
        public class ITypeAwareSerializationBinder : DefaultSerializationBinder
        {
            private Dictionary<Type, Type> interfaceTypeToClassTypeMap;

            public ITypeAwareSerializationBinder(Dictionary<Type, Type> interfaceTypeToClassTypeMap)
            {
                this.interfaceTypeToClassTypeMap = interfaceTypeToClassTypeMap;
            }

            /// <summary>
            /// Resolves the name through the default binder, then rejects a null or non-permitted
            /// type with JsonSerializationException. The message of that exception quotes only the
            /// type name.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = base.BindToType(assemblyName, typeName);
                if (type == null || !this.IsPermittedType(type))
                {
                    throw new JsonSerializationException("Type '" + typeName + "' is not permitted in messages.");
                }

                return type;
            }

            /// <summary>
            /// Allow-list check that recurses into array element types and generic arguments. A
            /// type passes when it comes from this assembly, the IRecord assembly, the assembly of
            /// the message library's IMessage, or any assembly holding a key or value of the map. A
            /// core-library type passes only if it is a value type, a string, or a generic type
            /// from System.Collections.Generic. For example, Dictionary&lt;string, string&gt; from
            /// the settings message passes, and List&lt;Type&gt; fails because Type is a
            /// core-library class.
            /// </summary>
            private bool IsPermittedType(Type type)
            {
                if (type.IsArray)
                {
                    return this.IsPermittedType(type.GetElementType());
                }

                var typeInfo = type.GetTypeInfo();
                if (typeInfo.IsGenericType && !typeInfo.GenericTypeArguments.All(this.IsPermittedType))
                {
                    return false;
                }

                var assembly = typeInfo.Assembly;
                if (assembly == typeof(BasicAuthMessage).GetTypeInfo().Assembly
                    || assembly == typeof(IRecord).GetTypeInfo().Assembly
                    || assembly == typeof(IMessage).GetTypeInfo().Assembly)
                {
                    return true;
                }

                // Map entries widen the allow-list to their whole assembly, not just to the mapped
                // types.
                if (this.interfaceTypeToClassTypeMap != null && this.interfaceTypeToClassTypeMap.Any(pair =>
                        pair.Key.GetTypeInfo().Assembly == assembly
                        || (pair.Value != null && pair.Value.GetTypeInfo().Assembly == assembly)))
                {
                    return true;
                }

                // Generic arguments were already checked above, so this test covers only the
                // type's own definition.
                if (assembly == typeof(object).GetTypeInfo().Assembly)
                {
                    return typeInfo.IsValueType
                        || type == typeof(string)
                        || (typeInfo.IsGenericType && type.Namespace == "System.Collections.Generic");
                }

                return false;
            }

            /// <summary>
            /// Starts from the default assembly and type names. If the type is assignable to a
            /// registered interface, that interface's name and assembly are written instead.
            /// Generic arguments are then rewritten in the same way. For example, a lift record
            /// class registered under ILiftRecord is written as ILiftRecord, and the reader's
            /// contract resolver maps that name to its own class.
            /// </summary>
            public override void BindToName(Type serializedType, out string assemblyName, out string typeName)
            {
                base.BindToName(serializedType, out assemblyName, out typeName);

                var serializedInterfaceType = this.GetInterfaceTypeFromConcreteType(serializedType);
                if (serializedInterfaceType != null)
                {
                    assemblyName = serializedInterfaceType.GetTypeInfo().Assembly.FullName;
                    typeName = serializedInterfaceType.FullName;
                }

                typeName = ReplaceGenericTypeArgumentsWithInterfaceTypes(serializedType, typeName);
            }

            /// <summary>
            /// Finds the first map key that the type, or the element type for arrays, pointers and
            /// by-ref types, is assignable to, then rebuilds the same array, pointer or by-ref
            /// shape around that key. When several keys match, the dictionary's enumeration order
            /// decides. The map must not be null here.
            /// </summary>
            protected Type GetInterfaceTypeFromConcreteType(Type concreteType)
            {
                var isArray = concreteType.IsArray || concreteType.IsPointer || concreteType.IsByRef;
                var concreteTypeInfo = isArray ? concreteType.GetElementType().GetTypeInfo() : concreteType.GetTypeInfo();

                var interfaceType = this.interfaceTypeToClassTypeMap.Keys.FirstOrDefault(regIType => regIType.GetTypeInfo().IsAssignableFrom(concreteTypeInfo));
                if (interfaceType == null)
                {
                    return null;
                }

                if (concreteType.IsArray)
                {
                    return interfaceType.MakeArrayType();
                }

                if (concreteType.IsPointer)
                {
                    return interfaceType.MakePointerType();
                }

                if (concreteType.IsByRef)
                {
                    return interfaceType.MakeByRefType();
                }

                return interfaceType;
            }

            /// <summary>
            /// Example: SYNOLIO.Portable.Message.Comms.CommsMessage`1[[SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Model.ILiftRecord, SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Model, Version=1.6.0.0, Culture=neutral, PublicKeyToken=ed8668b792b57d89]]
            /// returns [CommsMessage, CommsMessage, Version=1.6.0.0, Culture=neutral, PublicKeyToken=ed8668b792b57d89]<br/>
            /// Serialized type Type is class type name but generic type args need interface namespace. 
            /// </summary>
            /// <param name="serializedType"></param>
            /// <param name="typeName"></param>
            /// <returns></returns>
            private string ReplaceGenericTypeArgumentsWithInterfaceTypes(Type serializedType, string typeName)
            {
                // Only generic types with arguments are scanned. An argument that maps to an
                // interface has its assembly-qualified name replaced in typeName as text. Any
                // other argument is searched recursively, so in List<List<LiftClass>> the inner
                // LiftClass is still rewritten.
                var serializedTypeInfo = serializedType.GetTypeInfo();
                if (serializedTypeInfo.IsGenericType && serializedTypeInfo.GenericTypeArguments.Count() > 0)
                {
                    foreach (var genericTypeArgument in serializedTypeInfo.GenericTypeArguments)
                    {
                        var genericInterfaceType = this.GetInterfaceTypeFromConcreteType(genericTypeArgument);
                        if (genericInterfaceType != null)
                        {
                            var newTypeName = genericInterfaceType.FullName;
                            typeName = typeName.Replace(genericTypeArgument.AssemblyQualifiedName,
                                newTypeName + ", " + genericInterfaceType.GetTypeInfo().Assembly.FullName);
                        }
                        else
                        {
                            typeName = ReplaceGenericTypeArgumentsWithInterfaceTypes(genericTypeArgument, typeName);
                        }
                    }
                }
                return typeName;
            }

            private string GetMostSpecificIType(TypeInfo serializedTypeInfo)
            {
                var registeredInterfaces = serializedTypeInfo.ImplementedInterfaces.ToArray().Where(i => typeof (IRecord).GetTypeInfo().IsAssignableFrom(i.GetTypeInfo())).ToArray();
                int interfaceSpecificity = 0;
                Type mostSpecificIType = null;
                foreach (var regIType in registeredInterfaces)
                {
                    var implementedInterfaceCount = regIType.GetTypeInfo().ImplementedInterfaces.Count();
                    if (implementedInterfaceCount > interfaceSpecificity)
                    {
                        mostSpecificIType = regIType;
                    }
                }

                return mostSpecificIType.FullName;
            }
        }

        /// <summary>
        /// Contract resolver that redirects a registered interface to its mapped class, so Json.NET
        /// builds the contract, and creates values, from that class.
        /// </summary>
        public class RegisteredInterfaceContractResolver : DefaultContractResolver
        {
            private Dictionary<Type, Type> interfaceTypeToClassTypeMap;

            public RegisteredInterfaceContractResolver(Dictionary<Type, Type> interfaceTypeToClassTypeMap)
            {
                this.interfaceTypeToClassTypeMap = interfaceTypeToClassTypeMap;
            }

            /// <summary>
            /// Only interfaces are redirected. An interface that is not registered, or is mapped to
            /// null, gets the default contract for the interface itself.
            /// </summary>
            protected override JsonContract CreateContract(Type objectType)
            {
                var isInterface = objectType.GetTypeInfo().IsInterface;
                if (isInterface)
                {
                    var concreteType = this.GetConcreteTypeForInterface(objectType);
                    if (concreteType != null)
                    {
                        return base.CreateContract(concreteType);
                    }
                }

                return base.CreateContract(objectType);
            }

            /// <summary>
            /// Throws NotImplementedException when the map is null. The lookup is by exact key. A
            /// match returns the mapped class, rebuilt as an array, pointer or by-ref type when the
            /// requested type is one, or null when the key maps to null. A missing key returns
            /// null.
            /// </summary>
            protected Type GetConcreteTypeForInterface(Type interfaceType)
            {
                if (this.interfaceTypeToClassTypeMap == null)
                {
                    throw new NotImplementedException("interfaceTypeToClassTypeMap must be implemented. Cannot be null");
                }

                var isArray = interfaceType.IsArray || interfaceType.IsPointer || interfaceType.IsByRef;
                var interfaceTypeInfo = isArray ? interfaceType.GetElementType().GetTypeInfo() : interfaceType.GetTypeInfo();
                if (this.interfaceTypeToClassTypeMap.ContainsKey(interfaceType))
                {
                    var concreteType = this.interfaceTypeToClassTypeMap[interfaceType];
                    if (concreteType == null)
                    {
                        return null;
                    }

                    if (interfaceType.IsArray)
                    {
                        return concreteType.MakeArrayType();
                    }

                    if (interfaceType.IsPointer)
                    {
                        return concreteType.MakePointerType();
                    }

                    if (interfaceType.IsByRef)
                    {
                        return concreteType.MakeByRefType();
                    }

                    return concreteType;
                }

                return null;
            }
        }
    }
}
