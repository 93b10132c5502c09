using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    /// <summary>
    /// List row layout that the list view checks and unchecks as a whole.
    /// </summary>
    public class CheckableLinearLayout : LinearLayout, ICheckable
    {
        public CheckableLinearLayout(Context context) : base(context)
        {
        }

        public CheckableLinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected CheckableLinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public bool Checked { get; set; }

        public void Toggle()
        {
            Checked = !Checked;
        }
    }
}
