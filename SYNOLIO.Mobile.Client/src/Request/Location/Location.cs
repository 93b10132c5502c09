/*
 * Data holder for one location reading: position, altitude, bearing, speed, precision and a UTC
 * timestamp.
 */
using System;

namespace SYNOLIO.Mobile.Client.Request.Location
{
	public class Location
	{
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public double Altitude { get; set; }
		public double Bearing { get; set; }
		public double Speed { get; set; }
    	public double Precision { get; set; }
    	public DateTime TimeStampUTC { get; set; }
    }
}
