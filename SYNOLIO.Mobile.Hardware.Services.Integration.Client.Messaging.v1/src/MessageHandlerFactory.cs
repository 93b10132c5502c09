/*
 * Keeps a one-to-one map from message type to handler: RegisterHandler fills it and Create looks a
 * handler up by the exact type requested.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using SYNOLIO.Portable.Message;

namespace SYNOLIO.Mobile.Hardware.Services.Integration.Client.Messaging.v1
{
    public class MessageHandlerFactory : IMessageHandlerFactory
    {
        private Dictionary<Type, IMessageHandler> messageTypeToHandlerMap = new Dictionary<Type, IMessageHandler>();

        public bool IsInitialised { get; private set; }

        public void RegisterHandler<TMessage>(IMessageHandler<TMessage> messageHandler) where TMessage : IMessage
        {
            RegisterHandler(typeof(TMessage), messageHandler);
        }

        public void RegisterHandler(Type messageType, IMessageHandler messageHandler)
        {
            if (messageType != null && typeof(IMessage).GetTypeInfo().IsAssignableFrom(messageType.GetTypeInfo()))
            {
                // Add throws ArgumentException if the type is already registered, so each message
                // type keeps its first handler; a null handler is accepted.
                messageTypeToHandlerMap.Add(messageType, messageHandler);
            }
            else
            {
                throw new ArgumentException("messageType must implement IMessage");
            }
        }

        public IMessageHandler<TMessage> Create<TMessage>() where TMessage : IMessage
        {
            var messageType = typeof(TMessage);
            if (messageTypeToHandlerMap.ContainsKey(messageType))
            {
                // Matching is by exact type only; a handler registered through the Type overload
                // that lacks IMessageHandler<TMessage> fails this cast with InvalidCastException.
                return (IMessageHandler<TMessage>)messageTypeToHandlerMap[messageType];
            }
            return null;
        }
    }
}
