/*
 * Named colours for markers, circles and routes. Default is zero, so an unset MarkerOptions.Color,
 * Circle colour or Route colour reads as Default. The upper-case and alternate spellings reuse
 * existing values, so Cyan equals Aqua and Grey equals Gray.
 */
namespace SYNOLIO.Mobile.Entity.Mapping
{
    /// <summary>
    /// Basic colours for use with e.g. markers
    /// </summary>
    public enum MapColor
        {
        Default,
        Blue,
        Red,
        Green,
        Yellow,
        Brown,
        Purple,
        Orange,
        Aqua,
        Gray,
        Maroon,
        BlueViolet,
        White,
        AppColorMapBlue,
        LightBlue,
        Magenta,
        DefaultMapColor = Default,
        BLUE = Blue,
        RED = Red,
        GREEN = Green,
        Grey = Gray,
        Cyan = Aqua
        }
}
