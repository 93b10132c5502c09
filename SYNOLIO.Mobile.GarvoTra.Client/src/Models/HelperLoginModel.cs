namespace SYNOLIO.Mobile.GarvoTra.Client.Models
{
    /// <summary>
    /// The helper login details carried in the helper QR code.
    /// </summary>
    public class HelperLoginModel
    {
        public string Username { get; set; }
        public string HelperName { get; set; }
        public int RouteId { get; set; }
        public int VehicleId { get; set; }
    }
}
