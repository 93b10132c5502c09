/*
 * Fragment base class that takes its view model from its host activity and detaches the bindings
 * it collects when destroyed. ViewModel is set in OnViewCreated, so it holds its default value
 * before then. The host must be an MvvmActionBarActivity with the same TViewModel, or view
 * creation throws NotSupportedException.
 */
using SYNOLIO.Mobile.Client.Controller;
using AndroidX.Fragment.App;
using GalaSoft.MvvmLight.Helpers;
using System;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.Client.Android.Mvvm
{
    using Fragment = global::AndroidX.Fragment.App.Fragment;
    public abstract class MvvmFragment<TViewModel> : Fragment where TViewModel : IController
    {
        protected readonly IList<Binding> Bindings = new List<Binding>();

        protected TViewModel ViewModel { get; private set; }

        public override void OnViewCreated(global::Android.Views.View view, global::Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            ViewModel = GetViewModel();
        }

        private TViewModel GetViewModel()
        {
            // The as-cast returns null for any other host, including an MvvmActivity or an
            // MvvmActionBarActivity with a different type argument.
            var actionBarActivity = Activity as MvvmActionBarActivity<TViewModel>;
            if (actionBarActivity != null)
            {
                return actionBarActivity.ViewModel;
            }

            throw new NotSupportedException("Only MvvmActionBarActivity can be the context for MvvmFragment");
        }

        public override void OnDestroy()
        {
            // Bindings are detached after base teardown, and clearing the list means a repeated
            // OnDestroy detaches nothing.
            base.OnDestroy();
            foreach (var binding in Bindings)
            {
                binding.Detach();
            }

            Bindings.Clear();
        }
    }
}
