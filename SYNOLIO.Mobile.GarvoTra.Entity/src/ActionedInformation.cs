namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Action that has been performed
    /// </summary>
    public class ActionedInformation
    {
        /// <summary>
        /// Vehicle that the action has been performed
        /// </summary>
        public int? VehicleId { get; set; }

        /// <summary>
        /// The latitude that the action has been performed
        /// </summary>
        public double? Latitude { get; set; }

        /// <summary>
        /// The longitude that the action has been performed
        /// </summary>
        public double? Longitude { get; set; }
    }
}
