using System;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Broadcast {
    /// <summary>
    /// Routes messages by exact type; _locker is never taken, so callers must not register,
    /// unregister or broadcast from several threads at once.
    /// </summary>
    public class BroadcastController : IBroadcastController {

        private Object _locker = new Object();
        private Dictionary<Type, IList<IBroadcastMessageHandler>> _messageTypeHandlers = new Dictionary<Type, IList<IBroadcastMessageHandler>>();

        public void RegisterHandler(IBroadcastMessageHandler handler) {

            Type messageType = handler.GetHandledMessageType();

            //cannot register generics directly, we need a non-generic interface so the handler can specify more than one generic message it cares about
            if(messageType.IsGenericType) {
                // A generic handled type could never be matched, since broadcast looks generic
                // messages up by their base type.
                throw new ArgumentException(string.Format("Cannot register generically typed {0}'s directly. If you have a generic handler make sure it inherits from a non-generic form and register the non-generic version.", typeof(IBroadcastMessageHandler)));
            }

            //make sure we have a list associated with the key
            if(!_messageTypeHandlers.ContainsKey(messageType)) _messageTypeHandlers.Add(messageType, new List<IBroadcastMessageHandler>());

            //add to the list
            _messageTypeHandlers[messageType].Add(handler);
            
            //let the handler know who is babysitting it
            handler.BroadcastController = this;
        }

        /// <summary>
        /// Removes one occurrence only; a handler registered twice stays registered once. The
        /// type's list is kept even when empty.
        /// </summary>
        public void UnregisterHandler(IBroadcastMessageHandler handler) {

            Type messageType = handler.GetHandledMessageType();

            if(_messageTypeHandlers.ContainsKey(messageType)) {
                _messageTypeHandlers[messageType].Remove(handler);
            }
        }

        public void BroadcastMessage(IBroadcastMessage message) {

            // A subclass of a registered message type finds no handlers; only the exact type, or
            // for generics the base type, is looked up.
            Type messageType = message.GetType();
            
            //grab the type if it's a generic
            if(message.GetType().IsGenericType) messageType = message.GetType().BaseType;

            //do we have anything listening for that base type
            if(_messageTypeHandlers.ContainsKey(messageType)) {
                // Copied so handlers may register or unregister during delivery without breaking
                // the loop; such changes apply to the next broadcast.
                var handlersListeningFor = new List<IBroadcastMessageHandler>(_messageTypeHandlers[messageType]);

                foreach(var handler in handlersListeningFor) {
                    handler.HandleBroadcastMessage(message);

                    // Later handlers in registration order are skipped once any handler sets
                    // Handled.
                    if(message.Handled) break;
                }
            }            
        }
    }
}
