/*
 * Lists the marker icon kinds, numbered implicitly from IconImage at 0 to VEHICLE at 8.
 */
namespace SYNOLIO.Mobile.Entity.Mapping
{
    public enum MarkerIconType
    {
        /// <summary>
        /// IconImage is 0 and is the default.
        /// </summary>
        IconImage,
        TextBubble,
        Custom,
        CustomDrawable,
        SvgIcon,
        Url,
        Vector,
        Type_1,
        VEHICLE,
        /// <summary>
        /// Aliases reuse values: Icon, MapIcon and Predefined are 0, and StaticColor and ICON_TEXT
        /// are 1.
        /// </summary>
        Icon = IconImage,
        MapIcon = IconImage,
        Predefined = IconImage,
        StaticColor = TextBubble,
        ICON_TEXT = TextBubble
    }
}
