/*
 * Plain data holder for one lift: position, tag, timestamp, net weight, an optional route id and a
 * flag for whether it is matched.
 */
namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    using System;

    public class MappedLift
    {
        public string ExportReference { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public string Tag { get; set; }

        public DateTime? CollectionTimeStamp { get; set; }

        public decimal NetWeight { get; set; }

        public int? RouteId { get; set; }

        public bool IsMatched { get; set; }
    }
}
