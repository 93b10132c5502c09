/*
 * Builds, once in the constructor, a map from each concrete controller type that passes the
 * caller's filter to the view interface named in its Controller<TView> base, plus a list of
 * concrete IView classes, all taken from the types in the given assemblies. GetControllerViewType
 * goes from a controller type to a view class. GetControllerInstanceForViewType goes from a view
 * class to a controller instance. Both use MostDerived to narrow several matches to one. The
 * ShowController overloads fill in defaults and end in one method that broadcasts a
 * ShowControllerMessage, so the actual opening is left to whatever handles that message; both
 * collections are written only during construction and only read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CommonServiceLocator;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.View;

namespace SYNOLIO.Mobile.Client
{
    // Pairs controllers with views by scanning the given assemblies: a controller derived from
    // Controller<TView> is shown by the concrete view class that implements TView.
    public class ControllerManager : IControllerManager
    {
        /// <summary>
        /// Used only to send ShowControllerMessage; set once in the constructor.
        /// </summary>
        private readonly IBroadcastController broadcastController;
        /// <summary>
        /// Maps each concrete controller type to the TView of its nearest Controller&lt;TView&gt;
        /// base; controllers without such a base never enter it.
        /// </summary>
        private readonly Dictionary<Type, Type> controllerViewInterfaces = new Dictionary<Type, Type>();
        /// <summary>
        /// Holds concrete, non-generic IView classes in scan order; a type registered as a
        /// controller is never also listed here.
        /// </summary>
        private readonly List<Type> viewTypes = new List<Type>();

        public ControllerManager(IBroadcastController broadcastController, IRequestManager requestManager, Assembly[] assembliesToLoadControllersFrom, Func<Type, bool> controllerRelevancyFilter)
        {
            this.broadcastController = broadcastController;

            // Null entries are dropped and repeated assemblies are scanned once, so no type is
            // seen twice; GetLoadableTypes keeps the types that did load when an assembly loads
            // only in part.
            foreach (var type in assembliesToLoadControllersFrom.Where(a => a != null).Distinct().SelectMany(GetLoadableTypes))
            {
                // Skips interfaces, value types, abstract classes and types with open generic
                // parameters.
                if (!type.IsClass || type.IsAbstract || type.ContainsGenericParameters)
                {
                    continue;
                }

                // A type that implements IController but fails the filter falls through to the
                // view test, so it is still listed if it implements IView; a controller that
                // passes the filter is never treated as a view.
                if (typeof(IController).IsAssignableFrom(type) && controllerRelevancyFilter(type))
                {
                    var viewInterface = GetViewInterface(type);
                    if (viewInterface != null)
                    {
                        controllerViewInterfaces[type] = viewInterface;
                    }
                }
                else if (typeof(IView).IsAssignableFrom(type))
                {
                    viewTypes.Add(type);
                }
            }
        }

        /// <summary>
        /// Returns null for a controller type not in the map, and also when no listed view
        /// implements its interface.
        /// </summary>
        public Type GetControllerViewType(Type controllerType)
        {
            if (!controllerViewInterfaces.TryGetValue(controllerType, out var viewInterface))
            {
                return null;
            }

            var candidates = viewTypes.Where(viewInterface.IsAssignableFrom).ToList();

            // A view that also implements a more specific view interface belongs to the controller
            // of that interface, so views whose most specific interface is this one come first.
            var exact = candidates.Where(v => !v.GetInterfaces().Any(i => i != viewInterface && viewInterface.IsAssignableFrom(i))).ToList();
            // Example: with IB : IA, VA implementing IA and VB implementing IB, a controller of IA
            // gets candidates VA and VB and exact keeps only VA; without VA, exact would be empty
            // and VB would be used.
            if (exact.Count > 0)
            {
                candidates = exact;
            }

            // Among the remaining classes, the one that no other candidate derives from is
            // returned; an empty list gives null.
            return MostDerived(candidates);
        }

        /// <summary>
        /// Returns null when viewType implements none of the registered view interfaces; otherwise
        /// returns what the service locator resolves for the chosen controller type.
        /// </summary>
        public IController GetControllerInstanceForViewType(Type viewType)
        {
            var candidates = controllerViewInterfaces.Where(p => p.Value.IsAssignableFrom(viewType)).ToList();
            if (candidates.Count == 0)
            {
                return null;
            }

            // The most specific view interface wins, then the most derived controller using it.
            var viewInterface = MostDerived(candidates.Select(p => p.Value).Distinct().ToList());
            // Example: if ControllerA and ControllerB : ControllerA both use IMyView, ControllerB
            // is chosen.
            var controllerType = MostDerived(candidates.Where(p => p.Value == viewInterface).Select(p => p.Key).ToList());

            return (IController)ServiceLocator.Current.GetInstance(controllerType);
        }

        public void ShowController<T>(IController owner, IDictionary<string, object> args, bool closeCallingController, EventHandler<ControllerShownEventArgs> onShown, EventHandler<ControllerClosedEventArgs> onClosed) where T : IController
        {
            ShowController(owner, typeof(T), args, closeCallingController, onShown, onClosed);
        }

        /// <summary>
        /// Opens the controller with no arguments, keeps the calling controller open and registers
        /// no callbacks; every overload ends in the method below.
        /// </summary>
        public void ShowController(IController owner, Type controllerTypeToOpen)
        {
            ShowController(owner, controllerTypeToOpen, null, false, null, null);
        }

        public void ShowController(IController owner, Type controllerTypeToOpen, IDictionary<string, object> args, bool closeCallingController, EventHandler<ControllerShownEventArgs> onShown, EventHandler<ControllerClosedEventArgs> onClosed)
        {
            // Returns as soon as the message is broadcast; whether the controller is shown, and
            // when onShown or onClosed run, is up to the receiver of the message.
            broadcastController.BroadcastMessage(new ShowControllerMessage(owner, controllerTypeToOpen, args, closeCallingController, onShown, onClosed));
        }

        public void ShowController<T>(IController owner, IDictionary<string, object> args, bool closeCallingController, EventHandler<ControllerShownEventArgs> onShown) where T : IController
        {
            ShowController(owner, typeof(T), args, closeCallingController, onShown, null);
        }

        public void ShowController<T>(IController owner) where T : IController
        {
            ShowController(owner, typeof(T), null, false, null, null);
        }

        public void ShowController<T>(IController owner, IDictionary<string, object> args, bool closeCallingController) where T : IController
        {
            ShowController(owner, typeof(T), args, closeCallingController, null, null);
        }

        public void ShowController<T>(IController owner, IDictionary<string, object> args, bool closeCallingController, EventHandler<ControllerClosedEventArgs> onClosed) where T : IController
        {
            ShowController(owner, typeof(T), args, closeCallingController, null, onClosed);
        }

        private static Type GetViewInterface(Type controllerType)
        {
            // Walks up from the controller type itself, so the argument of the nearest
            // Controller<> in the chain is the one used.
            for (var type = controllerType; type != null; type = type.BaseType)
            {
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Controller<>))
                {
                    // Example: for MyController : Controller<IMyView>, this returns
                    // typeof(IMyView).
                    return type.GetGenericArguments()[0];
                }
            }

            return null;
        }

        private static Type MostDerived(IList<Type> types)
        {
            // Picks the first type, in list order, that no other entry derives from or implements.
            // Example: [Base, Derived] gives Derived, because Base is assignable from Derived;
            // with unrelated types the first one listed wins, and an empty list gives null.
            return types.FirstOrDefault(t => !types.Any(o => o != t && t.IsAssignableFrom(o))) ?? types.FirstOrDefault();
        }

        private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // Types holds null for each type that failed to load; dropping those lets the rest
                // of the assembly still be scanned rather than losing all of it.
                return ex.Types.Where(t => t != null);
            }
        }
    }
}
