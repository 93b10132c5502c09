/*
 * Shared base for the work-item list rows. It keeps the row's Context for subclasses and exposes
 * the helper-login flag from the application configuration. It also offers helpers that tag a view
 * with an item id for click handling and that switch groups of views between Gone and Visible.
 */
using System;
using SYNOLIO.Mobile.Client;
using Android.Content;
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter.WorkItems.ViewHolders;
using View = global::Android.Views.View;

public abstract class BaseItemViewHolder : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder
{
    protected Context Context { get; }

    /// <summary>
    /// Read from the configuration on every access, not cached when the row is created.
    /// </summary>
    protected bool IsHelperMode => ApplicationManager.Instance.GetConfiguration().IsHelperLoginMode;

    public BaseItemViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    public BaseItemViewHolder(View view) : base(view)
    {
        Context = view.Context;
    }

    protected void SetClickListener(View view, int resourceId, int itemId)
    {
        view.SetTag(resourceId, itemId);
        // The Context must implement View.IOnClickListener, otherwise this cast throws
        // InvalidCastException.
        view.SetOnClickListener((View.IOnClickListener)Context);
    }

    protected void HideElements(params global::Android.Views.View[] elements)
    {
        foreach (var element in elements)
        { 
            element.Visibility = ViewStates.Gone;
        }
    }

    protected void ShowElements(params global::Android.Views.View[] elements)
    {
        foreach (var element in elements)
        {
            element.Visibility = ViewStates.Visible;
        }
    }
}
