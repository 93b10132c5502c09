/*
 * Event data holding one IController, which only the constructor assigns.
 */
using System;

namespace SYNOLIO.Mobile.Client.Controller
{
    public class ControllerShownEventArgs : EventArgs
    {
        public IController Controller { get; private set; }

        public ControllerShownEventArgs(IController controller)
        {
            this.Controller = controller;
        }
    }
}
