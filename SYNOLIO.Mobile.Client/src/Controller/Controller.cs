/*
 * Base view-model for a screen. It holds the broadcast controller and toaster, binds a view of
 * type T, and turns that view's Activated, Deactivated and Closed events into overridable hooks
 * and public events. Initialise copies named arguments onto public writable properties by
 * reflection. The first activation creates the location manager. Activation subscribes to
 * hardware-service status events on ApplicationManager, and deactivation and close unsubscribe
 * from them. The isActive and isClosed flags ensure deactivation and close are each reported once
 * per transition, whichever side triggers them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using GalaSoft.MvvmLight;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Controller
{
    public abstract class Controller<T> : ViewModelBase, IController where T : IView
    {
        /// <summary>
        /// Cleared on the first view activation, so location-manager creation and OnFirstActivated
        /// happen once per controller.
        /// </summary>
        private bool isFirstActivation = true;
        private bool isClosed;
        private bool isActive;

        public event EventHandler<ControllerClosedEventArgs> Closed;
        public event EventHandler Activated;
        public event EventHandler Deactivated;
        public event EventHandler Initialised;

        public IBroadcastController BroadcastController { get; private set; }

        public IToaster Toaster { get; private set; }

        public ILocationManager LocationManager { get; private set; }

        public IController Parent { get; set; }

        public object CloseResult { get; protected set; }

        /// <summary>
        /// GetOrientation returns this -1 until something assigns an orientation.
        /// </summary>
        public int ScreenOrientation { get; set; } = -1;

        public Type ViewType => typeof(T);

        public T View { get; private set; }

        IView IController.View
        {
            get => View;
            // Assigning through the interface casts to T, so a view of another type throws
            // InvalidCastException.
            set => SetView((T)value);
        }

        protected Controller(IBroadcastController broadcastController, IToaster toaster)
        {
            BroadcastController = broadcastController;
            Toaster = toaster;
        }

        public void Broadcast(IBroadcastMessage message)
        {
            BroadcastController.BroadcastMessage(message);
        }

        public void Broadcast<TMessage>(TMessage message) where TMessage : IBroadcastMessage => Broadcast((IBroadcastMessage)message);

        public virtual void Initialise(IDictionary<string, object> args)
        {
            if (args != null)
            {
                foreach (var arg in args)
                {
                    var property = GetType().GetProperty(arg.Key, BindingFlags.Public | BindingFlags.Instance);
                    // Properties whose setter is not public are skipped, which excludes View and
                    // BroadcastController; unknown keys are ignored. A null value is set only on
                    // reference or Nullable properties. A non-null value is set only if it is an
                    // instance of the property type. For example, a boxed long under
                    // "ScreenOrientation" is skipped because the property is int.
                    if (property != null && property.CanWrite && property.GetSetMethod() != null &&
                        (arg.Value == null ? !property.PropertyType.IsValueType || Nullable.GetUnderlyingType(property.PropertyType) != null : property.PropertyType.IsInstanceOfType(arg.Value)))
                    {
                        property.SetValue(this, arg.Value);
                    }
                }
            }

            // The subclass hook runs before outside subscribers hear Initialised.
            OnInitialised(this, EventArgs.Empty);
            Initialised?.Invoke(this, EventArgs.Empty);
        }

        public virtual void AttachView(T view)
        {
        }

        /// <summary>
        /// This calls OnViewClosed directly rather than waiting for the view. The isClosed guard
        /// absorbs the view's own Closed report.
        /// </summary>
        public virtual void Close()
        {
            if (View != null)
            {
                View.Close();
            }

            OnViewClosed(this, EventArgs.Empty);
        }

        public int GetOrientation()
        {
            return ScreenOrientation;
        }

        public void SendDataImmediateToTheServer<TEntity>(TEntity mobileEntity) where TEntity : MobileEntity
        {
            Broadcast(new SendImmediateOutboundRequestMessage<TEntity>(mobileEntity, this));
        }

        protected virtual void OnInitialised(object sender, EventArgs e)
        {
        }

        protected virtual void OnFirstActivated(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Overrides must call base to keep the hardware-status subscriptions.
        /// </summary>
        protected virtual void OnActivated(object sender, EventArgs e)
        {
            ApplicationManager.Instance.HWServicesConnectionStatusUpdated += OnHWServicesConnectionStatusUpdated;
            ApplicationManager.Instance.HWServicesHardwareStatusUpdated += OnHWServicesHardwareStatusUpdated;
        }

        protected virtual void OnDeactivated(object sender, EventArgs e)
        {
            ApplicationManager.Instance.HWServicesConnectionStatusUpdated -= OnHWServicesConnectionStatusUpdated;
            ApplicationManager.Instance.HWServicesHardwareStatusUpdated -= OnHWServicesHardwareStatusUpdated;
        }

        /// <summary>
        /// This repeats the unsubscription in OnDeactivated, because OnViewClosed deactivates first
        /// when the controller is active.
        /// </summary>
        protected virtual void OnClosed(object sender, EventArgs e)
        {
            ApplicationManager.Instance.HWServicesConnectionStatusUpdated -= OnHWServicesConnectionStatusUpdated;
            ApplicationManager.Instance.HWServicesHardwareStatusUpdated -= OnHWServicesHardwareStatusUpdated;
        }

        public virtual void OnHWServicesConnectionStatusUpdated(object sender, HardwareServicesConnectionStatus status)
        {
        }

        public virtual void OnHWServicesHardwareStatusUpdated(object sender, HardwareStatusEventEntity status)
        {
        }

        public virtual void OnHWServicesHardwareTriggeredEventReceived(object sender, HardwareTriggeredEventEntity triggeredEvent)
        {
        }

        /// <summary>
        /// The shared LocationManager.Instance is taken only while none is held, and
        /// OnLocationManagerCreated fires only on that assignment.
        /// </summary>
        protected void CreateLocationManager()
        {
            if (LocationManager == null)
            {
                LocationManager = Client.LocationManager.Instance;
                OnLocationManagerCreated();
            }
        }

        protected void StartLocationManager()
        {
            // This does nothing until CreateLocationManager has run. The speed-tracking flag is
            // read from the current configuration on each start.
            LocationManager?.StartLocationManager(this, ApplicationManager.Instance, ApplicationManager.Instance.GetConfiguration().DeviceLocation_SpeedTracking_Enabled);
        }

        protected void KillLocationManager()
        {
            LocationManager?.Kill();
        }

        protected void DestroyLocationManager()
        {
            // The hook runs before the reference is cleared, so overrides can still reach
            // LocationManager. No Kill is issued here.
            if (LocationManager != null)
            {
                OnLocationManagerDestroyed();
                LocationManager = null;
            }
        }

        protected virtual void OnLocationManagerCreated()
        {
        }

        protected virtual void OnLocationManagerDestroyed()
        {
        }

        protected virtual void OnLocationManagerDeactivated()
        {
        }

        /// <summary>
        /// These dialog helpers are silently skipped while no view is attached.
        /// </summary>
        protected void ShowLoadingDialog(string message)
        {
            View?.ShowLoadingDialog(message);
        }

        protected void HideLoadingDialog()
        {
            View?.HideLoadingDialog();
        }

        protected void DisplayTruckMovingDialog(string message, bool isDemo)
        {
            View?.DisplayTruckMovingDialog(message, isDemo);
        }

        protected void LogMessage(string message)
        {
            Broadcast(new NotificationMessage(message));
        }

        private void SetView(T view)
        {
            // The previous view is unhooked first, so a replaced view can no longer drive this
            // controller's lifecycle.
            if (View != null)
            {
                View.Activated -= OnViewActivated;
                View.Deactivated -= OnViewDeactivated;
                View.Closed -= OnViewClosed;
            }

            View = view;

            if (View != null)
            {
                View.Activated += OnViewActivated;
                View.Deactivated += OnViewDeactivated;
                View.Closed += OnViewClosed;
                View.ShowToast = (message, duration, type) => Toaster.ShowToast(message, duration, type);
                View.SaveDemo = OnSaveDemo;

                // AttachView runs last, after events and the toast and demo delegates are wired.
                AttachView(View);
            }
        }

        private void OnViewActivated(object sender, EventArgs e)
        {
            if (isFirstActivation)
            {
                isFirstActivation = false;
                CreateLocationManager();
                OnFirstActivated(sender, e);
            }

            // isActive is set before the hook and event, so OnViewDeactivated will act on the next
            // pause.
            isActive = true;
            OnActivated(sender, e);

            Activated?.Invoke(this, e);
        }

        // A controller that closes while its view is active is deactivated first; the view's later pause is then not reported again.
        private void OnViewDeactivated(object sender, EventArgs e)
        {
            if (!isActive)
            {
                return;
            }

            isActive = false;
            OnDeactivated(sender, e);
            Deactivated?.Invoke(this, e);
        }

        private void OnViewClosed(object sender, EventArgs e)
        {
            // The view reports its own closing too, so the second report is ignored.
            if (isClosed)
            {
                return;
            }

            isClosed = true;
            if (isActive)
            {
                // Deactivation is reported before OnClosed, so subscribers see Deactivated then
                // Closed.
                OnViewDeactivated(sender, e);
            }

            OnClosed(sender, e);
            // CloseResult is whatever a subclass set before closing, null otherwise.
            Closed?.Invoke(this, new ControllerClosedEventArgs(this, CloseResult));
        }

        private void OnSaveDemo()
        {
            // The view is captured so the name callback works with the view that started the save,
            // even if View is replaced meanwhile. A null or empty name cancels the save.
            var view = View;
            view.GetSaveDemoName(ApplicationManager.Instance.DemoName, demoName =>
            {
                if (string.IsNullOrEmpty(demoName))
                {
                    return;
                }

                view.OnDemoSaveBegin();
                ApplicationManager.Instance.SaveDemo(demoName, true, view.OnDemoSaveComplete);
            });
        }
    }
}
