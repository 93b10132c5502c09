using System.Collections.Generic;

namespace SYNOLIO.Mobile.Entity.Mapping
{
    /// <summary>
    /// Represents a marker on a map
    /// </summary>
    public interface IMarker
    {
        #region Title
        /// <summary>
        /// Unique ID of this Marker, must not be null.
        /// </summary>
        string MarkerId { get; }

        /// <summary>
        /// Longitude and latitude of the Marker.
        /// </summary>
        GPSCoordinate MapCoordinate { get; set; }

        /// <summary>
        /// Marker Options of the Marker containing the format and style.
        /// </summary>
        MarkerOptions MarkerOptions { get; set; }
        #endregion

        #region Info Window
        /// <summary>
        /// The type of contents to appear within the Info Window, stored within IMarker interface
        /// implementation.
        /// </summary>
        InfoWindowContentsType InfoWindowType { get; }

        /// <summary>
        /// The title of the Info Window, stored within IMarker interface implementation.
        /// </summary>
        string InfoWindowTitle { get; }

        /// <summary>
        /// The content of the Info Window in a string, stored within IMarker interface implementation.
        /// </summary>
        string InfoWindowString { get; }

        /// <summary>
        /// The content of the Info Window as a dictionary of key-value pair, stored within IMarker 
        /// interface implementation.
        /// </summary>
        Dictionary<string, string> InfoWindowDictionary { get; }

        #endregion
    }
}
