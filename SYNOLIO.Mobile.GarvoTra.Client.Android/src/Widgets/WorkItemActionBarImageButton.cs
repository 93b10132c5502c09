using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    /// <summary>
    /// Button of the work item action bar that remembers which action it stands for.
    /// </summary>
    public class WorkItemActionBarImageButton : ImageButton
    {
        public WorkItemActionBarImageButton(Context context) : base(context)
        {
        }

        public WorkItemActionBarImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected WorkItemActionBarImageButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public WorkItemActionBarButtonEntity.ActionType ActionType { get; set; }
    }
}
