using System;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.Entity.Mapping
{
    public class Marker : IMarker
    {
        /// <summary>
        /// Constructor that defines the type of info window contents
        /// </summary>
        /// <param name="infoWindowType"></param>
        public Marker(InfoWindowContentsType infoWindowType = InfoWindowContentsType.None)
        {
            // Info window content is fixed at construction. The dictionary starts empty instead of
            // null, and each marker gets a new Guid.
            this.InfoWindowType = infoWindowType;
            this.InfoWindowDictionary = new Dictionary<string, string>();
            this.MarkerOptions = new MarkerOptions();
            this.MarkerGuid = Guid.NewGuid();
        }

        #region Title
        /// <summary>
        /// Gets a string for identification and referring back to the business object. 
        /// 
        /// This is not the Title used in the Info Window.
        ///
        /// Note: This is a readonly property because it is built from the class name and the MarkerGuid property.
        /// </summary>
        public string MarkerId
        {
            // The id is built from the runtime class name plus the Guid, so derived markers get
            // their own prefix and changing MarkerGuid changes the id.
            get { return this.GetType().Name + "_" + this.MarkerGuid.ToString(); }
        }

        /// <summary>
        /// Gets or sets the unique identifier of the Marker
        /// </summary>
        public Guid MarkerGuid { get; set; }

        /// <summary>
        /// Gets or sets the geographical location of the Marker
        /// </summary>
        public GPSCoordinate MapCoordinate { get; set; }

        /// <summary>
        /// Gets or sets the marker options of the Marker
        /// </summary>
        public MarkerOptions MarkerOptions { get; set; }
        #endregion

        #region Info Window
        /// <summary>
        /// Gets a value indicating if this Marker uses the Info Window.
        /// </summary>
        public InfoWindowContentsType InfoWindowType { get; }

        /// <summary>
        /// Gets a title for the Marker's information window; may be blank/null.
        /// </summary>
        public string InfoWindowTitle { get; }

        /// <summary>
        /// Gets a string for the information window; may be blank/null.
        /// </summary>
        public string InfoWindowString { get; }

        /// <summary>
        /// Gets a dictionary of key value pair of the information window; may be empty.
        /// </summary>
        public Dictionary<string, string> InfoWindowDictionary { get; }

        #endregion
    }
}
