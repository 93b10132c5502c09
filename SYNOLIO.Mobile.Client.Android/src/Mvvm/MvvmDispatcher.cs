/*
 * Implements the UI dispatcher by posting actions to the UI thread of the activity that
 * CrossCurrentActivity currently tracks.
 */
using SYNOLIO.Mobile.Entity;
using Plugin.CurrentActivity;
using System;

namespace SYNOLIO.Mobile.Client.Android.Mvvm
{
    public class MvvmDispatcher : IUIDispatcher
    {
        public void CheckBeginInvokeOnUI(Action action)
        {
            // A null action is ignored and never posted.
            if (action == null)
            {
                return;
            }

            CheckDispatcher();

            CrossCurrentActivity.Current.Activity.RunOnUiThread(action);
        }

        private static void CheckDispatcher()
        {
            // When no activity is tracked, this throws an exception with a clear message instead
            // of a NullReferenceException.
            if (CrossCurrentActivity.Current.Activity == null)
            {
                throw new InvalidOperationException("Current activity is null. Check registration of CrossCurrentActivity");
            }
        }
    }
}
