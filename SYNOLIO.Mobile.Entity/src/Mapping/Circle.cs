namespace SYNOLIO.Mobile.Entity.Mapping
{
    public class Circle
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Circle" /> class.
        /// </summary>
        public Circle()
        {
            // New circles start fully opaque with a 4 point stroke and a Z-index of 0. The radius
            // stays 0 and the colours stay Default until set.
            this.Opacity = 1f;
            this.StrokeWidth = 4;
            this.ZIndex = 0;
        }

        /// <summary>
        /// Gets or sets the coordinates of the Circle's Position
        /// </summary>
        public GPSCoordinate Position { get; set; }

        /// <summary>
        /// Gets or sets the radius in metres of the Circle
        /// </summary>
        public double Radius { get; set; }

        /// <summary>
        /// Gets or sets the opacity of the Circle
        /// </summary>
        public float Opacity { get; set; }

        /// <summary>
        /// Gets or sets the fill colour of the Circle
        /// </summary>
        public MapColor FillColor { get; set; }

        /// <summary>
        /// Gets or sets the stroke colour of the Circle
        /// </summary>
        public MapColor StrokeColor { get; set; }

        /// <summary>
        /// Gets or sets the stroke width of the Circle, in screen points
        /// </summary>
        public float StrokeWidth { get; set; }

        /// <summary>
        /// Gets or sets the Z-Index of the Circle
        /// </summary>
        public float ZIndex { get; set; }
    }
}
