/*
 * Serializable search criteria for collection route headers: a required vehicle id, plus an
 * optional driver id, device name and route id.
 */
using System;

namespace SYNOLIO.Mobile.GarvoTra.Entity;

[Serializable]
public class CollectionRouteHeaderSearchParams
{
    public int VehicleId { get; set; }
    public int? DriverId { get; set; }
    public string DeviceName { get; set; }
    public int? RouteId { get; set; }
}
