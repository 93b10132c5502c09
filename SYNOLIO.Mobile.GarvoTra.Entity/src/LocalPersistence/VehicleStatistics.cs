namespace SYNOLIO.Mobile.GarvoTra.Entity.LocalPersistence
{
    public class VehicleStatistics
    {
        public int VehicleId { get; set; }
        /// <summary>
        /// Running totals since the last disposal.
        /// </summary>
        public decimal CumulativeWeight { get; set; }
        public decimal CumulativeVolume { get; set; }

        /// <summary>
        /// Last Disposal Timestamp in the UTC timezone
        /// </summary>
        public System.DateTime LastDisposalTimestamp { get; set; }
    }
}
