/*
 * Turns a point-of-interest type into a label for display. The four named types get labels with
 * spaces, and any other value, including numbers with no named member, gives "Other".
 */
namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public static class PointOfInterestTypeExtensions
    {
        public static string ToDisplayString(
            this PointOfInterestType pointOfInterestType)
        {
            switch (pointOfInterestType)
            {
                case PointOfInterestType.BreakArea: { return "Break Area"; }
                case PointOfInterestType.Toilet: { return "Toilet"; }
                case PointOfInterestType.Refuel: { return "Refuel"; }
                case PointOfInterestType.CoffeeShop: { return "Coffee Shop"; }
                default: { return "Other"; }
            }
        }
    }
}
