/*
 * Turns a request to open a controller screen into a ShowControllerRequest. Every constructor,
 * typed or not, ends in the main constructor, which fills in args and copies the caller's choices
 * into read-only properties. The generic form takes the screen type from T, and its overloads
 * differ only in which of args, the close-caller flag and the shown and closed handlers they pass,
 * with the rest left null or false. The handler copies the message's properties into a request
 * placed through the request manager under IShowControllerRequestAgent.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Controller;
using System;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.Client.Broadcast.Controller
{
	/// <summary>
	/// Asks for a controller screen to be opened, optionally closing the one that asked.
	/// </summary>
	public class ShowControllerMessage : BroadcastMessage
	{
		public IController Owner { get; private set; }
		public Type ControllerTypeToOpen { get; private set; }
		public IDictionary<string, object> Args { get; private set; }
		public bool CloseCallingController { get; private set; }

		public EventHandler<ControllerShownEventArgs> ControllerShown { get; private set; }
		public EventHandler<ControllerClosedEventArgs> ControllerClosed { get; private set; }

		/// <summary>
		/// The caller's args dictionary is kept, not copied, so the ScreenOrientation entry added
		/// below also appears in the caller's own dictionary; with null args a new empty dictionary
		/// is used instead.
		/// </summary>
		public ShowControllerMessage(IController owner, Type controllerTypeToOpen, IDictionary<string, object> args = null, bool closeCallingController = false, EventHandler<ControllerShownEventArgs> controllerShown = null, EventHandler<ControllerClosedEventArgs> controllerClosed = null, bool showModal = false, bool silenceUI = false)
		{
			// Ensure we have args
			args = args ?? new Dictionary<string, object>();

			// Passes on the owner's orientation unless the caller set one; a caller's own value is
			// never overwritten.
			if (owner != null && !args.ContainsKey("ScreenOrientation"))
			{
				args.Add("ScreenOrientation", owner.GetOrientation());
			}

			this.Owner = owner;
			this.ControllerTypeToOpen = controllerTypeToOpen;
			this.Args = args;
			this.CloseCallingController = closeCallingController;
			this.ControllerShown = controllerShown;
			this.ControllerClosed = controllerClosed;
		}

		/// <summary>
		/// Sets only a closed handler; the caller stays open and no shown handler is set.
		/// </summary>
		public ShowControllerMessage(IController owner, Type controllerTypeToOpen, IDictionary<string, object> args, EventHandler<ControllerClosedEventArgs> closeHandler) : this(owner, controllerTypeToOpen, args, false, null, closeHandler)
		{
		}
	}

	/// <summary>
	/// Typed form that takes the controller type from T, so no Type argument is needed.
	/// </summary>
	public class ShowControllerMessage<T> : ShowControllerMessage where T : IController
	{
		/// <summary>
		/// Same as the main constructor with the type fixed to T.
		/// </summary>
		public ShowControllerMessage(IController owner, IDictionary<string, object> args, bool closeCallingController, EventHandler<ControllerShownEventArgs> controllerShown, EventHandler<ControllerClosedEventArgs> controllerClosed) : base(owner, typeof(T), args, closeCallingController, controllerShown, controllerClosed)
		{
		}

		/// <summary>
		/// Casts owner to IController, so an object that does not implement it throws
		/// InvalidCastException, while a null owner passes through as null and skips the
		/// orientation entry.
		/// </summary>
		public ShowControllerMessage(object owner, IDictionary<string, object> args, bool closeCallingController, EventHandler<ControllerShownEventArgs> controllerShown, EventHandler<ControllerClosedEventArgs> controllerClosed) : this((IController)owner, args, closeCallingController, controllerShown, controllerClosed)
		{
		}

		/// <summary>
		/// With all defaults this gives the same message as the owner-only constructor: no extra
		/// args, caller kept open, no handlers.
		/// </summary>
		public ShowControllerMessage(IController owner, IDictionary<string, object> additionalData = null, bool closeCallingController = false, EventHandler<ControllerShownEventArgs> onShownHandler = null, EventHandler<ControllerClosedEventArgs> onClosedHandler = null, bool skipOperatorIdDialogCheck = false) : base(owner, typeof(T), additionalData, closeCallingController, onShownHandler, onClosedHandler)
		{
		}

		public ShowControllerMessage(IController owner, IDictionary<string, object> args) : base(owner, typeof(T), args, false, null, null)
		{
		}

		/// <summary>
		/// Args and the closed handler can both be left out.
		/// </summary>
		public ShowControllerMessage(IController owner, IDictionary<string, object> args = null, EventHandler<ControllerClosedEventArgs> onClosed = null) : base(owner, typeof(T), args, false, null, onClosed)
		{
		}

		/// <summary>
		/// Takes the closed handler before the flag; the flag defaults to false, which keeps the
		/// caller open.
		/// </summary>
		public ShowControllerMessage(IController owner, IDictionary<string, object> args, EventHandler<ControllerClosedEventArgs> closeHandler, bool closeCallingController = false) : base(owner, typeof(T), args, closeCallingController, null, closeHandler)
		{
		}

		/// <summary>
		/// Sets both handlers and always keeps the caller open.
		/// </summary>
		public ShowControllerMessage(IController owner, IDictionary<string, object> args, EventHandler<ControllerShownEventArgs> shownCallback, EventHandler<ControllerClosedEventArgs> closedCallback) : base(owner, typeof(T), args, false, shownCallback, closedCallback)
		{
		}

		public ShowControllerMessage(IController owner, IDictionary<string, object> args, bool closeCallingController, EventHandler<ControllerClosedEventArgs> controllerClosed) : base(owner, typeof(T), args, closeCallingController, null, controllerClosed)
		{
		}

		/// <summary>
		/// Sets no handlers, so nothing is told when T opens or closes.
		/// </summary>
		public ShowControllerMessage(IController owner, IDictionary<string, object> args, bool closeCallingController) : base(owner, typeof(T), args, closeCallingController, null, null)
		{
		}

		/// <summary>
		/// Opens T with no args beyond the orientation, keeps the caller open and sets no
		/// callbacks.
		/// </summary>
		public ShowControllerMessage(IController owner) : base(owner, typeof(T), null, false, null, null)
		{
		}
	}

	public class ShowControllerMessageHandler : BroadcastMessageHandler<ShowControllerMessage>
	{
		private readonly IRequestManager requestManager;

		public ShowControllerMessageHandler(IRequestManager requestManager)
		{
			this.requestManager = requestManager;
		}

		public override void HandleBroadcastMessage(ShowControllerMessage message)
		{
			try
			{
				requestManager.PlaceRequest<IShowControllerRequestAgent>(new ShowControllerRequest(BroadcastController, message.Owner, message.ControllerTypeToOpen, message.Args, message.CloseCallingController, message.ControllerShown, message.ControllerClosed));
				// Reached only if PlaceRequest returns without throwing; on an exception the
				// message stays unhandled.
				message.Handled = true;
			}
			catch (Exception ex)
			{
				// Reports the failure as a notification first, then rethrows so the broadcaster
				// sees it too; "throw ex" restarts the stack trace here.
				this.BroadcastController.BroadcastMessage(new NotificationMessage(ex));
				throw ex;
			}
		}
	}
}
