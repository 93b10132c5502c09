/*
 * Records one barcode scan: the barcode, time, weight, fill level, damage flag, item, scan and
 * action types, and the GUID of the expected item it relates to.
 */
using System;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Persistance.Encryption;
using SYNOLIO.Mobile.Entity;
namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    [Serializable]
    public class ScannedItem
    {
        public ScannedItem()
        {
            // Every new instance gets a fresh random GUID. A stored GUID is kept only if it is
            // assigned after the object is built.
            this.GUID = Guid.NewGuid();
        }

        public Guid GUID { get; set; }

        public int Id { get; set; }

        public string Barcode { get; set; }

        public DateTime Timestamp { get; set; }

        public decimal Weight { get; set; }

        public bool IsDamaged { get; set; }

        public ScannedItemType ItemType { get; set; }

        public ScanType Type { get; set; }

        public Guid ExpectedScannedItemGUID { get; set; }

        public ScannedItemActionType ActionType { get; set; }

        public double? FillLevel { get; set; }

    }
}
