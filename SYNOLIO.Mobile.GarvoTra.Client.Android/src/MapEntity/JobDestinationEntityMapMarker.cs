/*
 * Marks a job at its destination. The constructor passes the job to the inherited OverwriteWith,
 * with a MarkerOptions that has no icon set. Every member then reads this instance's destination
 * name, address and location. The id uses the job id, so it differs from JobEntityMapMarker's id
 * only by the type name prefix.
 */
using System.Collections.Generic;
using SYNOLIO.Mobile.Entity.Mapping;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.MapEntity
{
    public class JobDestinationEntityMapMarker : JobEntity, IMarker
    {
        public string MarkerId
        {
            get
            {
                return this.GetType().Name + "_" + this.JobId.ToString();
            }
        }

        public JobDestinationEntityMapMarker(JobEntity job)
        {
            MarkerOptions = new MarkerOptions();

            OverwriteWith(job);
        }

        public Dictionary<string, string> InfoWindowDictionary
        {
            get
            {
                var infoWindow = new Dictionary<string, string>();
                // A null, empty or whitespace ticket number shows as "Not Available". The other
                // rows may hold null values.
                infoWindow.Add("Ticket No.", !string.IsNullOrWhiteSpace(this.TicketNo) ? this.TicketNo : "Not Available");
                infoWindow.Add("Site", this.DestinationSiteName);
                infoWindow.Add("Destination Address", this.DestinationAddress);
                infoWindow.Add("Action", this.ActionDescription);

                return infoWindow;
            }
        }

        public string InfoWindowString { get; set; }

        public string InfoWindowTitle
        {
            get
            {
                return DestinationSiteName;
            }
        }

        public InfoWindowContentsType InfoWindowType
        {
            get
            {
                return InfoWindowContentsType.KeyValuePair;
            }
        }

        public MarkerOptions MarkerOptions { get; set; }

        public GPSCoordinate MapCoordinate
        {
            get
            {
                // DestinationLocation must be set. A missing latitude or longitude makes the
                // getter return null instead of a coordinate.
                if (this.DestinationLocation.Latitude.HasValue && this.DestinationLocation.Longitude.HasValue)
                {
                    return new GPSCoordinate(
                        this.DestinationLocation.Latitude.Value,
                        this.DestinationLocation.Longitude.Value);
                }
                return null;
            }

            set
            {

            }
        }
    }
}
