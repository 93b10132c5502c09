/*
 * Lets callers handle animator start, repeat, cancel and end events by assigning delegates instead
 * of subclassing; each override forwards the animator to its delegate.
 */
using Android.Animation;

using System;

namespace SYNOLIO.Mobile.Client.Android.Animation
{
    /// <summary>
    ///  Basic animator listener that execute dynamic custom action/callbacks
    /// </summary>
    public class AnimatorListener : AnimatorListenerAdapter
    {
        public Action<Animator> OnStart { get; set; }

        public Action<Animator> OnRepeat { get; set; }

        public Action<Animator> OnCancel { get; set; }

        public Action<Animator> OnEnd { get; set; }

        public override void OnAnimationStart(Animator animation)
        {
            // An unassigned delegate is skipped, so only the events a caller sets are handled.
            OnStart?.Invoke(animation);
        }

        public override void OnAnimationRepeat(Animator animation)
        {
            OnRepeat?.Invoke(animation);
        }

        public override void OnAnimationCancel(Animator animation)
        {
            OnCancel?.Invoke(animation);
        }

        public override void OnAnimationEnd(Animator animation)
        {
            OnEnd?.Invoke(animation);
        }
    }
}
