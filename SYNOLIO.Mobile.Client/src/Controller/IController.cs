using System;
using System.Collections.Generic;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Controller
{
    /// <summary>
    /// A screen's logic, linked to a view and a parent controller.
    /// </summary>
    public interface IController : IBroadcaster
    {
        event EventHandler<ControllerClosedEventArgs> Closed;
        event EventHandler Activated;
        event EventHandler Deactivated;
        event EventHandler Initialised;

        IController Parent { get; set; }

        /// <summary>
        /// Value handed to the opener through the Closed event.
        /// </summary>
        object CloseResult { get; }

        Type ViewType { get; }

        IView View { get; set; }

        void Initialise(IDictionary<string, object> args);
        void Close();
        /// <summary>
        /// Orientation is kept as an int code.
        /// </summary>
        int GetOrientation();

        /// <summary>
        /// Sends data immediate without using a thread if the network is available.
        /// This method is useful in controllers that required creating or updating data while the web service process could delay sending the data
        /// Errors should be handled by the calling module (e.g. RFID controller) by using the DisplayError(e) method
        /// </summary>
        /// <param name="mobileEntity"></param>
        /// <typeparam name="T"></typeparam>
        void SendDataImmediateToTheServer<T>(T mobileEntity) where T : MobileEntity;
    }
}
