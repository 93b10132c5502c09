/*
 * Stores a route id with the time this record was created.
 */
using System;

namespace SYNOLIO.Mobile.GarvoTra.Entity.LocalPersistence
{
    public class AutoReloadRouteSummary
    {
        public int RouteId { get; set; }

        public DateTime CreationTimestamp { get; set; }
    }
}
