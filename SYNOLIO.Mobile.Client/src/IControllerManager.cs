/*
 * Maps controllers and view types both ways and opens controllers on behalf of an owner. A
 * controller can be given by generic type or by Type value, with optional arguments, a flag to
 * close the calling controller, and shown and closed callbacks.
 */
using System;
using System.Collections.Generic;
using SYNOLIO.Mobile.Client.Controller;

namespace SYNOLIO.Mobile.Client
{
    public interface IControllerManager
    {
        IController GetControllerInstanceForViewType(Type viewType);

        Type GetControllerViewType(Type controllerType);

        /// <summary>
        /// This is the fullest generic form. The shorter overloads below drop the callbacks,
        /// arguments or close flag.
        /// </summary>
        void ShowController<T>(IController owner, IDictionary<string, object> args, bool closeCallingController, EventHandler<ControllerShownEventArgs> onShown,
            EventHandler<ControllerClosedEventArgs> onClosed) where T : IController;

        /// <summary>
        /// The controller type is passed as a Type value, for when it is only known at run time.
        /// The generic overloads fix it at compile time and constrain it to IController, but a Type
        /// parameter carries no such constraint.
        /// </summary>
        void ShowController(IController owner, Type controllerTypeToOpen);

        void ShowController(IController owner, Type controllerTypeToOpen, IDictionary<string, object> args, bool closeCallingController,
            EventHandler<ControllerShownEventArgs> onShown, EventHandler<ControllerClosedEventArgs> onClosed);

        void ShowController<T>(IController owner, IDictionary<string, object> args, bool closeCallingController, EventHandler<ControllerShownEventArgs> onShown)
            where T : IController;

        /// <summary>
        /// This form takes no arguments, close flag or callbacks.
        /// </summary>
        void ShowController<T>(IController owner) where T : IController;

        void ShowController<T>(IController owner, IDictionary<string, object> args, bool closeCallingController) where T : IController;

        void ShowController<T>(IController owner, IDictionary<string, object> args, bool closeCallingController, EventHandler<ControllerClosedEventArgs> onClosed)
            where T : IController;
    }
}
