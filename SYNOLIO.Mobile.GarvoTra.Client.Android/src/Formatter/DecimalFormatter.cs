/*
 * Formats NumberPicker values with at least two digits, for example 5 as "05".
 */
using Android.Widget;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Formatter
{
    public class DecimalFormatter : Java.Lang.Object, NumberPicker.IFormatter
    {
        #region Implements IFormatter
        public string Format(int value)
        {
            return $"{value:D2}";
        }
        #endregion
    }
}
