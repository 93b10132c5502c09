namespace SYNOLIO.Mobile.Mapping.Android;

public class GPSMaths
{
    public static double RadToDeg(double radians)
    {
        return (radians * (180.0 / Math.PI));
    }

    public static double DegToRad(double degrees)
    {
        return (degrees / (180.0 / Math.PI));
    }

    /// <summary>
    /// Initial great-circle bearing from one coordinate to another, in degrees clockwise from
    /// north.
    /// </summary>
    public static double Bearing(Entity.Mapping.GPSCoordinate from, Entity.Mapping.GPSCoordinate target)
    {
        double fx = DegToRad(from.Lat);
        double fy = DegToRad(from.Lng);

        double tx = DegToRad(target.Lat);
        double ty = DegToRad(target.Lng);

        double dl = ty - fy;

        double a1 = Math.Sin(dl) * Math.Cos(tx);
        double a2 = Math.Cos(fx) * Math.Sin(tx) - Math.Sin(fx) * Math.Cos(tx) * Math.Cos(dl);

        double a = Math.Atan2(a1, a2);
        a = RadToDeg(a);

        return ConvertToBearing(a);
    }

    public static double ConvertToBearing(double deg)
    {
        // Maps Atan2's range of -180..180 to 0..360, e.g. -90 becomes 270 and 90 stays 90.
        return (deg + 360) % 360;
    }

    /// <summary>
    /// Great-circle distance by the spherical law of cosines on a 6371 km sphere. The argument of
    /// Acos is held within -1..1, so rounding cannot yield NaN for two nearly identical points.
    /// </summary>
    public static double DistanceInKM(Entity.Mapping.GPSCoordinate from, Entity.Mapping.GPSCoordinate target)
    {
        double lat1 = (3.1415926538 * from.Lat) / 180.0;
        double lon1 = (3.1415926538 * from.Lng) / 180.0;

        double lat2 = (3.1415926538 * target.Lat) / 180.0;
        double lon2 = (3.1415926538 * target.Lng) / 180.0;

        double distx = Math.Acos(Math.Max(-1d, Math.Min(1d,
            (Math.Cos(lat1) * Math.Cos(lat2) * Math.Cos(lon1) * Math.Cos(lon2)) +
            (Math.Cos(lat1) * Math.Sin(lon1) * Math.Cos(lat2) * Math.Sin(lon2)) +
            (Math.Sin(lat1) * Math.Sin(lat2))
        )));

        return 6371 * distx;
    }

    public static bool IsPointInPolygon(Entity.Mapping.GPSCoordinate tap, IList<Entity.Mapping.GPSCoordinate> vertices)
    {
        // ref: http://wiki.unity3d.com/index.php?title=Menu_Mouse_Selection#Point_in_triangle_test
        int intersectCount = 0;

        // Only consecutive pairs are tested, so the closing edge is counted only if the last
        // vertex repeats the first.
        for (int i = 0; i < vertices.Count - 1; i++)
        {
            if (RayCastIntersect(tap, vertices[i], vertices[i + 1]))
                intersectCount += 1;
        }

        // Ray casting: an odd count of edge crossings means the point is inside.
        return ((intersectCount % 2) == 1); // odd = inside, even = outside;
    }

    private static bool RayCastIntersect(Entity.Mapping.GPSCoordinate tap, Entity.Mapping.GPSCoordinate vertA, Entity.Mapping.GPSCoordinate vertB)
    {
        double aY = vertA.Lat;
        double bY = vertB.Lat;
        double aX = vertA.Lng;
        double bX = vertB.Lng;
        double pY = tap.Lat;
        double pX = tap.Lng;

        // Rejects edges wholly above, wholly below, or wholly west of the point; only edges that
        // can cross the eastward ray remain.
        if ((aY > pY && bY > pY) || (aY < pY && bY < pY) || (aX < pX && bX < pX))
        {
            // An edge with one end exactly on pY is not rejected, so a vertex at the point's
            // latitude can be counted by both edges that meet there.
            return false; // a and b can't both be above or below pt.y, and a or b must be east of pt.x
        }

        // Vertical edges (aX == bX) are decided directly; horizontal edges give m of zero, so
        // x comes out as infinity or NaN here.
        if (aX == bX)
            return aX > pX;

        double m = (aY - bY) / (aX - bX); // Rise over run
        double bee = (-aX) * m + aY; // y = mx + b
        double x = (pY - bee) / m; // algebra is neat!

        return x > pX;
    }

    /// <summary>
    /// Planar rotation that treats Lat and Lng as flat x/y about the centre, with no correction for
    /// longitude spacing shrinking away from the equator.
    /// </summary>
    public static Entity.Mapping.GPSCoordinate RotatePoint(Entity.Mapping.GPSCoordinate pointToRotate, Entity.Mapping.GPSCoordinate centerPoint, double angleInDegrees)
    {
        double angleInRadians = angleInDegrees * (Math.PI / 180.0);
        double cosTheta = Math.Cos(angleInRadians);
        double sinTheta = Math.Sin(angleInRadians);
        return new Entity.Mapping.GPSCoordinate(
            (cosTheta * (pointToRotate.Lat - centerPoint.Lat) -
                sinTheta * (pointToRotate.Lng - centerPoint.Lng) + centerPoint.Lat),
            (sinTheta * (pointToRotate.Lat - centerPoint.Lat) +
                cosTheta * (pointToRotate.Lng - centerPoint.Lng) + centerPoint.Lng));
    }
}
