using System.Threading;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    /// <summary>
    /// Lets a thread wait until the photo step has continued or been cancelled.
    /// </summary>
    public class WaitForPhotoCapture
    {
        private readonly ManualResetEventSlim done = new ManualResetEventSlim(false);

        private bool isContinued;

        public void Continue()
        {
            isContinued = true;
            done.Set();
        }

        public void Cancel()
        {
            isContinued = false;
            done.Set();
        }

        /// <summary>
        /// Returns true when the photo step continued, false when it was cancelled.
        /// </summary>
        public bool Wait()
        {
            done.Wait();
            return isContinued;
        }
    }
}
