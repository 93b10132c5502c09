/*
 * Event data pairing an IController with an arbitrary result object. Both are set once in the
 * constructor, and code outside the class cannot change them.
 */
using System;

namespace SYNOLIO.Mobile.Client.Controller
{
    public class ControllerClosedEventArgs : EventArgs
    {
        public IController Controller { get; private set; }

        public object ControllerResult { get; private set; }

        public ControllerClosedEventArgs(IController controller, object controllerResult)
        {
            this.Controller = controller;
            this.ControllerResult = controllerResult;
        }
    }
}
