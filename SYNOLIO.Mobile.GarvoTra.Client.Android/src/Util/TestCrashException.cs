using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Util
{
    /// <summary>
    /// Test exception that mimics a random failure in the app
    /// </summary>
    public class TestCrashException : Exception
    {
        /// <summary>
        /// Has no message, so the default exception message is used.
        /// </summary>
        public TestCrashException() : base()
        {
        }
    }
}
