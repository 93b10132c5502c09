/*
 * Single-method abstraction that accepts an Action; implementations decide how it runs.
 */
using System;

namespace SYNOLIO.Mobile.Entity
{
    public interface IUIDispatcher
    {
        void CheckBeginInvokeOnUI(Action action);
    }
}
