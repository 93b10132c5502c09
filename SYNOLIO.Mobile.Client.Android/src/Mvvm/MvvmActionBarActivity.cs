/*
 * Activity base class that keeps its controller as a typed view model and detaches the bindings
 * its subclasses collect. AssociateWithController casts the controller to TViewModel and stores it
 * in ViewModel. Subclasses add bindings to Bindings, and OnDestroy detaches and clears them. Any
 * exception raised while this happens is broadcast as a notification and not rethrown.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Controller;
using GalaSoft.MvvmLight.Helpers;
using System;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.Client.Android.Mvvm
{
    public abstract class MvvmActionBarActivity<TViewModel> : MobileActionBarActivity where TViewModel : IController
    {
        protected readonly IList<Binding> Bindings = new List<Binding>();

        public TViewModel ViewModel { get; set; }

        protected override void AssociateWithController(IController controller)
        {
            base.AssociateWithController(controller);
            // The cast throws if the controller is not a TViewModel, and ViewModel then keeps its
            // earlier value.
            ViewModel = (TViewModel)controller;
        }

        protected override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                foreach (var binding in Bindings)
                {
                    binding.Detach();
                }

                Bindings.Clear();
            }
            catch (Exception ex)
            {
                // If base.OnDestroy or a Detach call throws, the bindings after that point stay
                // attached and the list is not cleared.
                this.Broadcast(new NotificationMessage(ex, "OnDestroy", new Dictionary<string, string> { { "Class", $"{GetType()}" }, { "Method", "OnDestroy()" } }));
            }
        }
    }
}
