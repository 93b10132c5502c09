/*
 * Serializable request parameter classes for the two contract operations, each extending its base
 * parameter type with a nullable version string.
 */
using System;

namespace GarvoTra.Server.Wcf.ServiceReference
{
    [Serializable]
    public class GetInventoryValidationRequestParameters : SYNOLIO.Mobile.Entity.GetRequestParameters
    {
        public string? CurrentVersion { get; set; }
    }

    [Serializable]
    public class NotifyInventoryValidationRequestParameters : SYNOLIO.Mobile.Entity.NotifyRequestParameters
    {
        public string? CurrentVersion { get; set; }
    }
}
