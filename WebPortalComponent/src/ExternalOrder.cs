/*
 * Describes an order drawn on the map from outside data: its position, marker look, popup text and
 * options, and a circle radius with its color options.
 */
using SYNOLIO.Mobile.Entity.Mapping;

namespace WebPortalComponent
{
    public class ExternalOrder
    {
        public string Id { get; set; }
        public string MarkerColor { get; set; }
        public CirclePathOption Options { get; set; }
        public double Lat { get; set; }
        public double Lng { get; set; }
        public string MarkerText { get; set; }
        public EMarkerShape MarkerShape { get; set; }
        public int MarkerSizeLevel { get; set; }
        public PopupOptions PopupOptions { get; set; }
        public string PopupText { get; set; }
        public int Radius { get; set; }

    }
}
