namespace SYNOLIO.Mobile.Entity.Mapping
{
    public enum TrackingMode
    {
        /// <summary>
        /// Vehicle is 0 and is the default.
        /// </summary>
        Vehicle,
        Customer,
        VehicleAndCustomer
    }
}
