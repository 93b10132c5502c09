namespace SYNOLIO.Mobile.Entity.Mapping
{
    /// <summary>
    /// Holds all marker options for the IMarker implementation.
    /// </summary>
    public class MarkerOptions
    {
        #region Constructor
        /// <summary>
        /// Constructs a new MarkerOptions object with the default values.
        /// </summary>
        public MarkerOptions()
        {
            // Markers start fully opaque. The colour and icon start at Default and the icon type
            // at IconImage.
            this.Alpha = 1;
        }
        #endregion

        /// <summary>
        /// Colour of the Marker
        /// </summary>
        public MapColor Color { get; set; }

        /// <summary>
        /// Alpha, as in transparency, of the Marker
        /// </summary>
        public float Alpha { get; set; }

        /// <summary>
        /// States if the Marker can be dragged by the user.
        /// </summary>
        public bool IsDraggable { get; set; }

        /// <summary>
        /// The type of icon that this Marker is to use
        /// </summary>
        public MarkerIconType IconType { get; set; }

        /// <summary>
        /// The standard icon for the marker.
        /// When IconType is TextBubble, this will be the background of the bubble.
        /// </summary>
        public MarkerIcon Icon { get; set; }

        /// <summary>
        /// The text to be used with the Marker.
        /// When IconType is TextBubble, this will be the emboss text on the bubble.
        /// </summary>
        public string IconText { get; set; }
    }
}
