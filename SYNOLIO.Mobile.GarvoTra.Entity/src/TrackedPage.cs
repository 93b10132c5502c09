using SYNOLIO.Mobile.Entity.Mapping;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Details of a page to be tracked
    /// </summary>
    public class TrackedPage
    {
        /// <summary>
        /// Parameterless constructor for creation with property setters.
        /// </summary>
        public TrackedPage()
        {
        }

        /// <summary>
        /// Records which page was shown and where the device was at that moment.
        /// </summary>
        public TrackedPage(string pageName, GPSCoordinate position)
        {
            PageName = pageName;
            Position = position;
        }

        /// <summary>
        /// Name of the page
        /// </summary>
        public string PageName { get; set; }
        /// <summary>
        /// Current position
        /// </summary>
        public GPSCoordinate Position { get; set; }
    }
}
