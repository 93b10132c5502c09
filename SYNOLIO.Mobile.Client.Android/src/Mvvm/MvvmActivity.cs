/*
 * Activity base class that keeps its controller as a typed view model, hides the soft keyboard on
 * request and detaches collected bindings when destroyed. Unlike the action-bar variant, its
 * OnDestroy lets exceptions propagate to the caller.
 */
using SYNOLIO.Mobile.Client.Controller;
using GalaSoft.MvvmLight.Helpers;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.Client.Android.Mvvm
{
    public abstract class MvvmActivity<TViewModel> : MobileActivity where TViewModel : IController
    {
        protected readonly IList<Binding> Bindings = new List<Binding>();

        protected TViewModel ViewModel { get; set; }

        protected override void AssociateWithController(IController controller)
        {
            base.AssociateWithController(controller);
            ViewModel = (TViewModel)controller;
        }

        /// <summary>
        /// The work is posted to the UI thread, so this can be called from any thread. It hides the
        /// keyboard for targetView, or for the focused view when targetView is null, and does
        /// nothing when neither exists.
        /// </summary>
        protected void HideKeyboard(global::Android.Views.InputMethods.HideSoftInputFlags flag = global::Android.Views.InputMethods.HideSoftInputFlags.NotAlways, global::Android.Views.View targetView = null)
        {
            RunOnUiThread(() =>
            {
                var inputMethodManager = (global::Android.Views.InputMethods.InputMethodManager)GetSystemService(InputMethodService);

                var targetField = targetView == null ? CurrentFocus : targetView;
                if (targetField != null)
                {
                    // The window token tells the input method which window's keyboard to hide.
                    inputMethodManager.HideSoftInputFromWindow(targetField.WindowToken, flag);
                }
            });
        }

        /// <summary>
        /// Bindings are detached only after base teardown. Clearing the list means a repeated
        /// OnDestroy finds nothing left to detach.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            foreach (var binding in Bindings)
            {
                binding.Detach();
            }

            Bindings.Clear();
        }
    }
}
