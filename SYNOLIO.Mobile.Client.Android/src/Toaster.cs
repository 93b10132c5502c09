using SYNOLIO.Mobile.Client.Android.Mvvm;

namespace SYNOLIO.Mobile.Client.Android
{
    /// <summary>
    /// Shows toasts on the UI thread of the current activity. A toast has no look per type, so the
    /// type is not shown.
    /// </summary>
    public class Toaster : IToaster
    {
        public void ShowToast(string message, IToastDuration duration = IToastDuration.SHORT, IToastType type = IToastType.DEFAULT)
        {
            new MvvmDispatcher().CheckBeginInvokeOnUI(() =>
                Toast.MakeText(global::Android.App.Application.Context, message, duration == IToastDuration.LONG ? ToastLength.Long : ToastLength.Short).Show());
        }
    }
}
