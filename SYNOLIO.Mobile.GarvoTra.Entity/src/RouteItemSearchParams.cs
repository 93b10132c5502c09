/*
 * Serializable search criteria for route items: a required vehicle id, plus an optional driver id,
 * route id and device name.
 */
using System;

namespace SYNOLIO.Mobile.GarvoTra.Entity;

[Serializable]
public class RouteItemSearchParams
{
    public int VehicleId { get; set; }
    public int? DriverId { get; set; }
    public int? RouteId { get; set; }
    public string DeviceName { get; set; }
}
