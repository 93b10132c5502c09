/*
 * Adapts either a plain Action or an async Func<Task> into an AndroidX back-press callback. Both
 * constructors store a single Func<Task>, and HandleOnBackPressed awaits it while discarding any
 * exception. The enabled flag is passed through to the base class.
 */
namespace SYNOLIO.Mobile.Client.Android
{
    using System;
    using System.Threading.Tasks;
    using AndroidX.Activity;
    public sealed class BackPressedCallback : OnBackPressedCallback
    {
        #region Constructors and Destructors

        public BackPressedCallback(Action callback, bool enabled = true)
            : base(enabled)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            // Wraps the synchronous action as an already-completed task. An exception from the
            // action is thrown when m_callback is invoked, so the catch below covers it as well.
            this.m_callback = () => { callback(); return Task.CompletedTask; };
        }

        public BackPressedCallback(Func<Task> callback, bool enabled = true)
            : base(enabled)
        {
            this.m_callback = callback ?? throw new ArgumentNullException(nameof(callback));
        }

        #endregion Constructors and Destructors

        #region Public Methods and Operators

        /// <summary>
        /// Because this is async void, the back press returns to Android at the first incomplete
        /// await. Any exception from the callback is caught and dropped, so none propagates.
        /// </summary>
        public override async void HandleOnBackPressed()
        {
            try
            {
                await this.m_callback();
            }
            catch (Exception)
            {
            }
        }

        #endregion Public Methods and Operators

        #region Fields

        private readonly Func<Task> m_callback;
        #endregion Fields
    }
}
