/*
 * Flat serializable record of one disposal: ticket, material, weights, volume and time kept as
 * free-form strings, plus signature bytes, an optional date, and supplier site and material ids.
 * It has no behaviour of its own.
 */
using System;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    [Serializable]
    public class Disposal
    {
        public string Ticket { get; set; }

        public string Material { get; set; }

        public string Weight { get; set; }

        public string Volume { get; set; }

        public string Time { get; set; }

        public string GrossWeight { get; set; }

        public string TareWeight { get; set; }

        public string SiteName { get; set; }

        public byte[] Signature { get; set; }

        public DateTime? Date { get; set; }

        public int SupplierSiteId { get; set; }

        public int MaterialId { get; set; }
    }
}
