/*
 * Holds one payment taken on a route job: a GUID key, the payment type, free-text details and a
 * decimal amount.
 */
using System;
using System.Xml.Serialization;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class RouteJobPayment
    {
        #region Entity Properties
        
        public Guid GUID { get; set; }

        public RouteJobPaymentType Type { get; set; }
        public string Details { get; set; }
        public decimal Amount { get; set; }

        #endregion
    }
}
