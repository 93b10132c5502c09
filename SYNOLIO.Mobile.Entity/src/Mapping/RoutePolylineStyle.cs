/*
 * Route line pattern; Dashed aliases Dotted rather than adding a style.
 */
namespace SYNOLIO.Mobile.Entity.Mapping
{
    public enum RoutePolylineStyle
    {
        Solid,
        Dotted,
        Dashed = Dotted
    }
}
