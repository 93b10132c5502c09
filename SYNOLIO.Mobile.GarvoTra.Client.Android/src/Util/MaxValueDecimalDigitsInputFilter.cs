using Android.Text;
using Java.Lang;
using Java.Util;
using String = Java.Lang.String;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Util
{
  internal class MaxValueDecimalDigitsInputFilter : Java.Lang.Object, IInputFilter
  {
    private readonly int maxValue, minValue, decimalPlaces;

    public MaxValueDecimalDigitsInputFilter(int minValue, int maxValue, int decimalPlaces)
    {
      this.minValue = minValue;
      this.maxValue = maxValue;
      this.decimalPlaces = decimalPlaces;
    }

    /// <summary>
    /// Returning null keeps the edit; an empty string rejects the typed text.
    /// </summary>
    public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
    {
      
      decimal value = 0;
      string data = string.Empty;
      // when deleting by swiping right to remove the number, or pressing delete to remove the number.
      if (source.ToString().Equals(""))
      {
       
        if (dest.ToString() != string.Empty)
        {
          // Deletion: this removes only the text between dstart and dend before the range check.
          data = dest.ToString().Remove(dstart, dend - dstart);
          if (decimal.TryParse(data, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.GetCultureInfo("en-US"), out value))
          {

            if (isInRange(minValue, maxValue, value))
            {
              return null;
            }
            else
            {
              // Out-of-range deletes keep the removed text in place.
              return dest.SubSequenceFormatted(dstart, dend);
            }
          }
        }


      }
      else// when entering the number.
      {
        // Builds the text as it would be after the insert, so the whole value is checked.
        data = dest.ToString().Remove(dstart, dend - dstart).Insert(dstart, source.ToString().Substring(start, end - start));
        if (decimal.TryParse(data, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.GetCultureInfo("en-US"), out value) && isInRange(minValue, maxValue, value))
        {
          // The text is parsed as en-US, so only "." counts as the decimal point.
          int decimalPlace = data.IndexOf(".");
          int length = data.Length;
          if (decimalPlace >= 0)
          {
            // If the user enters ".". then remove it so the user can only enter a whole number as the decimal is not allowed.
            if (source.Equals("."))
            {
              return new Java.Lang.String(string.Empty);
            }

            // if the typed position is before the decimal place, then it's fine.
            if (dend < decimalPlace)
            {
              return null;
            }

            // If the number of characters typed is greater than the length of where the decimal - decimalPlace + 1 (the char after the decimal), then remove it.
            if ((length - decimalPlace) > decimalPlaces + 1)
            {
              return new Java.Lang.String(string.Empty);
            }
          }

          // If the above conditions pass, then allow the user to type the character.
          return null;
        }
      }
    



      // default case, reject the typed characters.
      return new Java.Lang.String(string.Empty);
    }

    /// <summary>
    /// When max is not above min, every value is out of range. A partial value below a positive min
    /// passes, as typing or deleting digits goes through such values; only a negative one is refused.
    /// </summary>
    private bool isInRange(int min, int max, decimal value)
    {
      return max > min && (value >= System.Math.Min(min, 0) && value <= max);
    }

  }

}
