/*
 * Groups one row's name label, value field and minus/plus buttons with the handlers wired to them.
 * Deriving from Java.Lang.Object lets an instance be stored as an Android view tag.
 */
using System;
using Android.Text;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter
{
    public class MaterialCompositionViewHolder : Java.Lang.Object
    {
        public TextView TxtName { get; set; }
        public EditText TxtValue { get; set; }
        public Button BtnMinus { get; set; }
        public Button BtnPlus { get; set; }
        public EventHandler MinusClick { get; set; }
        public EventHandler PlusClick { get; set; }
        public EventHandler<AfterTextChangedEventArgs> TextChanged { get; set; }
    }
}
