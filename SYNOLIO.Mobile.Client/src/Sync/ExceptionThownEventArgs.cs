/*
 * Event data holding a single exception as given; null is not rejected, and the property cannot be
 * reassigned from outside the class.
 */
using System;

namespace SYNOLIO.Mobile.Client.Sync
{
    public class ExceptionThownEventArgs : EventArgs
    {
        public Exception Exception { get; private set; }

        public ExceptionThownEventArgs(Exception ex)
        {
            Exception = ex;
        }
    }
}
