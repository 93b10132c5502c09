/*
 * Event data wrapping a single IController, set in the constructor and read-only to other code.
 */
using System;

namespace SYNOLIO.Mobile.Client.Controller
{
    public class ControllerShowRequestEventArgs : EventArgs
    {
        public IController Controller { get; private set; }

        public ControllerShowRequestEventArgs(IController controller)
        {
            this.Controller = controller;
        }
    }
}
