/*
 * Marks a job at its own site. The constructor passes the job to the inherited OverwriteWith, with
 * a MarkerOptions that has no icon set. The members then read this instance's inherited job, site
 * and address fields. The info window lists position, ticket, site, address, action, container and
 * material, with the site name as title.
 */
using System.Collections.Generic;
using SYNOLIO.Mobile.Entity.Mapping;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.MapEntity
{
    public class JobEntityMapMarker : JobEntity, IMarker
    {
        public string MarkerId
        {
            get
            {
                return this.GetType().Name + "_" + this.JobId.ToString();
            }
        }

        public JobEntityMapMarker(JobEntity job)
        {
            MarkerOptions = new MarkerOptions();

            OverwriteWith(job);
        }

        public Dictionary<string, string> InfoWindowDictionary
        {
            get
            {
                var infoWindow = new Dictionary<string, string>();
                // A missing position or blank ticket number shows as "Not Available"; for example,
                // a Position of 3 shows "3".
                infoWindow.Add("Position", this.Position.HasValue ? this.Position.Value.ToString() : "Not Available");
                infoWindow.Add("Ticket No.", !string.IsNullOrWhiteSpace(this.TicketNo) ? this.TicketNo : "Not Available");
                infoWindow.Add("Site", this.SiteName);
                infoWindow.Add("Address", this.Address);
                infoWindow.Add("Action", this.ActionDescription);
                infoWindow.Add("Container", this.ContainerTypeDescription);
                infoWindow.Add("Material", this.MaterialDescription);

                return infoWindow;
            }
        }

        public string InfoWindowString { get; set; }

        public string InfoWindowTitle
        {
            get
            {
                return SiteName;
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
                // Both Latitude and Longitude must have values, because reading Value on an empty
                // nullable throws InvalidOperationException rather than returning null.
                return new GPSCoordinate(Latitude.Value, Longitude.Value);
            }

            set
            {

            }
        }
    }
}
