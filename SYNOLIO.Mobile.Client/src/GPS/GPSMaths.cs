/*
 * Stateless static geometry helpers for GPSCoordinate values, with angles given in degrees.
 * Bearing and DistanceInKM treat the Earth as a sphere. IsPointInPolygon and RotatePoint treat Lng
 * as a flat X axis and Lat as a flat Y axis. IsPointInPolygon calls RayCastIntersect once for each
 * consecutive pair of vertices and counts the crossings.
 */
using SYNOLIO.Mobile.Entity.Mapping;
using System;
using System.Collections.Generic;


namespace SYNOLIO.Mobile.Client.GPS
{
    public class GPSMaths
    {
        public static double RadToDeg(double radians)
        {
            return radians * (180 / Math.PI);
        }

        public static double DegToRad(double degrees)
        {
            return degrees * (Math.PI / 180);
        }

        /// <summary>
        /// Initial great-circle bearing, clockwise from north, normalised to 0..360. Lam2 holds the
        /// longitude difference.
        /// </summary>
        public static double Bearing(GPSCoordinate from, GPSCoordinate target)
        {
            double Phi1 = DegToRad(from.Lat);
            double Lam1 = DegToRad(from.Lng);
            double Phi2 = DegToRad(target.Lat);
            double Lam2 = DegToRad(target.Lng) - Lam1;
            double Y = Math.Sin(Lam2) * Math.Cos(Phi2);
            double X = Math.Cos(Phi1) * Math.Sin(Phi2) - Math.Sin(Phi1) * Math.Cos(Phi2) * Math.Cos(Lam2);
            return ConvertToBearing(RadToDeg(Math.Atan2(Y, X)));
        }

        public static double ConvertToBearing(double deg)
        {
            // Atan2 gives -180..180, and adding 360 then taking the remainder maps -90 to 270 and
            // leaves 90 as 90.
            return (deg + 360) % 360;
        }

        /// <summary>
        /// Spherical law of cosines on a 6371 km sphere; identical points give an Acos argument
        /// near 1, which is held within -1..1 so rounding cannot yield NaN.
        /// </summary>
        public static double DistanceInKM(GPSCoordinate from, GPSCoordinate target)
        {
            var fromLat = 3.1415926538 * from.Lat / 180.0;
            var fromLng = 3.1415926538 * from.Lng / 180.0;
            var targetLat = 3.1415926538 * target.Lat / 180.0;
            var targetLng = 3.1415926538 * target.Lng / 180.0;
            // The three terms expand to cos(lat1)cos(lat2)cos(lng1-lng2)+sin(lat1)sin(lat2), which
            // is the cosine of the central angle.
            var angle = Math.Acos(Math.Max(-1d, Math.Min(1d, Math.Cos(fromLat) * Math.Cos(targetLat) * Math.Cos(fromLng) * Math.Cos(targetLng)
                                  + Math.Cos(fromLat) * Math.Sin(fromLng) * Math.Cos(targetLat) * Math.Sin(targetLng)
                                  + Math.Sin(fromLat) * Math.Sin(targetLat))));

            return 6371d * angle;
        }

        public static bool IsPointInPolygon(GPSCoordinate tap, IList<GPSCoordinate> vertices)
        {
            int crossCount = 0;

            // Only consecutive pairs are tested, so the ring closes only if the last vertex
            // repeats the first. With fewer than two vertices the result is false.
            for (int i = 0; i < vertices.Count - 1; i++)
            {
                if (RayCastIntersect(tap, vertices[i], vertices[i + 1]))
                {
                    crossCount++;
                }
            }

            // An odd number of crossings by a ray toward increasing Lng means the point is inside.
            return (crossCount % 2 == 1);
        }

        private static bool RayCastIntersect(GPSCoordinate tap, GPSCoordinate vertA, GPSCoordinate vertB)
        {
            double aY = vertA.Lat;
            double bY = vertB.Lat;
            double aX = vertA.Lng;
            double bX = vertB.Lng;
            double pY = tap.Lat;
            double pX = tap.Lng;

            // An edge lying wholly above, wholly below or wholly left of the point cannot cross
            // the rightward ray.
            if ((aY > pY && bY > pY)
                || (aY < pY && bY < pY)
                || (aX < pX && bX < pX))
            {
                return false;
            }

            // An edge with equal Lng at both ends would give a zero divisor in the slope.
            if (aX == bX)
            {
                return aX > pX;
            }

            // Edge (0,0)-(2,2) with point Lat 1 gives m=1, bee=0 and x=1, which counts only if the
            // point's Lng is below 1.
            double m = (aY - bY) / (aX - bX);
            double bee = (-aX) * m + aY;
            double x = (pY - bee) / m;

            return x > pX;
        }

        /// <summary>
        /// Rotating by 90 degrees moves the offset (Lat 1, Lng 0) from the center to (Lat 0, Lng
        /// 1).
        /// </summary>
        public static GPSCoordinate RotatePoint(GPSCoordinate pointToRotate, GPSCoordinate centerPoint, double angleInDegrees)
        {
            double angleInRadians = angleInDegrees * (Math.PI / 180);
            double cosTheta = Math.Cos(angleInRadians);
            double sinTheta = Math.Sin(angleInRadians);
            return new GPSCoordinate(
                (cosTheta * (pointToRotate.Lat - centerPoint.Lat) - sinTheta * (pointToRotate.Lng - centerPoint.Lng) + centerPoint.Lat),
                (sinTheta * (pointToRotate.Lat - centerPoint.Lat) + cosTheta * (pointToRotate.Lng - centerPoint.Lng) + centerPoint.Lng));
        }
    }
}
