/*
 * Turns a MapColor value into an Android Color by parsing a fixed six-digit hex string for each
 * case, which yields an opaque color. Unlisted values fall to a default that parses the same
 * string as White, so they still get a color. CircleManager then keeps only the red, green and
 * blue of the result.
 */
using Android.Gms.Maps.Model;
using Android.Gms.Maps;
using SYNOLIO.Mobile.Entity.Mapping;
using Android.Graphics;
using WebPortalComponent;

namespace SYNOLIO.Mobile.Mapping.Android;

public class ColorHelper
{
    public static Color GetAndroidColor(MapColor color)
    {
        Color myColor;
        switch (color)
        {
            case MapColor.White:
                myColor = Color.ParseColor("#FFFFFF");
                break;
            case MapColor.Cyan:
                myColor = Color.ParseColor("#00ffff");
                break;
            case MapColor.Blue:
                myColor = Color.ParseColor("#005ce6");
                break;
            case MapColor.Brown:
                myColor = Color.ParseColor("#cc6c19");
                break;
            case MapColor.Grey:
                myColor = Color.ParseColor("#AFAFAF");
                break;
            case MapColor.Green:
                myColor = Color.ParseColor("#3ec25d");
                break;
            case MapColor.Maroon:
                myColor = Color.ParseColor("#82050b");
                break;
            case MapColor.Orange:
                myColor = Color.ParseColor("#ffbf00");
                break;
            case MapColor.Purple:
                myColor = Color.ParseColor("#cc1acc");
                break;
            case MapColor.Red:
                myColor = Color.ParseColor("#c23e3e");
                break;
            case MapColor.Yellow:
                myColor = Color.ParseColor("#ffff00");
                break;
            // Reached by any MapColor without a case here, including a numeric value cast to
            // MapColor that matches no member.
            default:
                myColor = Color.ParseColor("#FFFFFF");
                break;
        }

        return myColor;
    }
}
