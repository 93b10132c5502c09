/*
 * Defines two message shapes that ask whether location is available for an owner. The non-generic
 * one has a public callback taking a TestResultEnum and an error string; the generic one has a
 * single-value callback.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Entity;
using System;

namespace SYNOLIO.Mobile.Client.Broadcast.Location
{
    public class LocationAvailableMessage : BroadcastMessage, IAsyncMessage<(TestResultEnum testResult, string errorMessage)>
    {
        public IController Owner { get; private set; }
        public Action<TestResultEnum, string> Callback { get; private set; }
        /// <summary>
        /// This explicit interface property has its own storage: the constructor never sets it, and
        /// assigning it does not change the public two-argument Callback.
        /// </summary>
        Action<(TestResultEnum testResult, string errorMessage)> IAsyncMessage<(TestResultEnum testResult, string errorMessage)>.Callback { get; set; }

        public LocationAvailableMessage(IController owner, Action<TestResultEnum, string> callback)
        {
            Owner = owner;
            Callback = callback;
        }
    }

    public class LocationAvailableMessage<T> : BroadcastMessage, IAsyncMessage<T>
    {
        public IController Owner { get; private set; }
        public Action<T> Callback { get; set; }

        public LocationAvailableMessage(IController owner, Action<T> callback = null)
        {
            Owner = owner;
            Callback = callback;
        }
    }
}
