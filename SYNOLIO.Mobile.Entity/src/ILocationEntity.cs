using System.Linq;

namespace SYNOLIO.Mobile.Entity
{
    /// <summary>
    /// The LocationEntity which may have latitude and
    /// longitude values.
    /// </summary>
    public interface ILocationEntity
    {
        /// <summary>
        /// The latitude value or null.
        /// </summary>
        double? Latitude { get; set; }

        /// <summary>
        /// The longitude value or null.
        /// </summary>
        double? Longitude { get; set; }

        /// <summary>
        /// Likely distance (im meters) from current location.
        /// This is only a rough estimation determined by, for example, 
        /// current location is outbound - determined distance maybe close
        /// to 0 when in fact the deposit site is 50km away.
        /// </summary>
        double Distance { get; set; }
    }
}
