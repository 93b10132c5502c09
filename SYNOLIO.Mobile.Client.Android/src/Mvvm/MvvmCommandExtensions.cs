/*
 * Connects a view's Click event to an ICommand through MvvmLight's SetCommand. A view that already
 * has a click listener is left unchanged.
 */
using GalaSoft.MvvmLight.Helpers;
using System.Windows.Input;

namespace SYNOLIO.Mobile.Client.Android.Mvvm
{
    public static class MvvmCommandExtensions
    {
        public static void SetClickCommand(this global::Android.Views.View view, ICommand command)
        {
            // Because of this check, a second call on the same view does not attach the command
            // again.
            if (view.HasOnClickListeners)
            {
                return;
            }

            view.SetCommand(nameof(view.Click), command);
        }
    }
}
