/*
 * Input to IGateway.SetMapCenter; only this assembly can set its values.
 */
namespace WebPortalComponent
{

    public class SetMapCenterInput
    {
        public Coord Coord { get; internal set; }
        public int ZoomLevel { get; internal set; }
        public ZoomOptions ZoomOptions { get; internal set; }
    }
}
