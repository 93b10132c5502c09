/*
 * Flags delivered container work whose recorded position is absent or unusable.
 */
namespace SYNOLIO.Mobile.GarvoTra.Entity.Extensions
{
    public static class ContainerExtensions
    {
        public static bool IsLocationMissing(this ContainerWorkEntity containerWorkItem)
        {
            // Undelivered items never count; latitude 51.5 with longitude -0.1 counts as present,
            // since both coordinates must be at or below zero.
            if (containerWorkItem.DeliveryDate.HasValue &&
                (containerWorkItem.ActualLocation == null || (containerWorkItem.ActualLocation.Latitude <= 0 &&
                 containerWorkItem.ActualLocation.Longitude <= 0)))
            {
                return true;
            }

            return false;
        }
    }
}
