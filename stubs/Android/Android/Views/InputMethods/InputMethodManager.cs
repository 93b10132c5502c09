// Stand-in of Mono.Android (.NET for Android): Android.Views.InputMethods.
using System;
using Android.OS;

namespace Android.Views.InputMethods
{
    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2,
    }

    [Flags]
    public enum ShowFlags
    {
        Implicit = 1,
        Forced = 2,
    }

    public enum ImeAction
    {
        Unspecified = 0,
        None = 1,
        Go = 2,
        Search = 3,
        Send = 4,
        Next = 5,
        Done = 6,
    }

    public class InputMethodManager : Java.Lang.Object
    {
        // Whether the soft keyboard is up, as the host shows it.
        public bool IsKeyboardShown { get; private set; }

        /// <summary>
        /// Token and flags are ignored, where Android honours ImplicitOnly and NotAlways.
        /// </summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            IsKeyboardShown = false;
            return true;
        }

        public bool ShowSoftInput(View view, ShowFlags flags)
        {
            IsKeyboardShown = true;
            return true;
        }
    }
}
