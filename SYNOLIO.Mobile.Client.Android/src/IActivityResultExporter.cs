using Android.App;
using System;

namespace SYNOLIO.Mobile.Client.Android
{
    /// <summary>
    /// An interface that exports a known event on an activity for the use of cross-activity invocaton of events
    /// </summary>
    public interface IActivityResultExporter
    {
        /// <summary>
        /// This is raised when the activity gets a result, so another object can subscribe without
        /// subclassing the activity.
        /// </summary>
        event EventHandler<ActivityResultEventArgs> ActivityComplete;
    }
}
