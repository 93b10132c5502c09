/*
 * Checks that a latitude and longitude pair is present, is not exactly (0, 0), and lies within ±90
 * and ±180 degrees, with the bounds themselves accepted.
 */
namespace SYNOLIO.GPSMatching
{
    public static class CoordinateHelper
    {
        public static bool ValidateCoordinate(double? latitude, double? longitude)
        {
            //perform null check
            if (!latitude.HasValue || !longitude.HasValue) return false;
            if (latitude == 0 && longitude == 0) return false;

            if (latitude < -90 || latitude > 90)
            {
                return false;
            }

            if (longitude < -180 || longitude > 180)
            {
                return false;
            }

            return true;
        }
    }
}
