/*
 * Holds a company outlet with its name, optional coordinates, geofence radius, GUID and waste
 * licence text.
 */
using System;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class CompanyOutletEntity
    {
        public int CompanyOutletId { get; set; }

        public string CompanyOutletName { get; set; }

        public double? Latitude { get; set; }

        public double? Longitude { get; set; }

        public double GeofenceRadius { get; set; }

        public Guid GUID { get; set; }

        public string CompanyOutletWasteManagementLicense { get; set; }
    }
}
