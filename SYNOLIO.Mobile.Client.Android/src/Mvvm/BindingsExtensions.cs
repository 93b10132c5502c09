/*
 * Adds the binding to a list the caller owns, so the owner can detach every binding in one place
 * later.
 */
using GalaSoft.MvvmLight.Helpers;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.Client.Android.Mvvm
{
    public static class BindingsExtensions
    {
        public static void DisposeWith<TSource, TTarget>(this Binding<TSource, TTarget> binding, IList<Binding> bindings)
        {
            bindings.Add(binding);
        }
    }
}
