/*
 * Describes an item expected to be scanned: its barcode and expected barcode length, item type,
 * weight and quantities, plus flags for whether it is expected and whether it has been added.
 */
using System;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    [Serializable]
    public class ExpectedScannedItem
    {
        public ExpectedScannedItem()
        {
            // Every instance starts with a new GUID, so two items built with the same Id still
            // differ by GUID.
            GUID = Guid.NewGuid();
        }

        public Guid GUID { get; set; }
        public int Id { get; set; }
        public string Barcode { get; set; }
        public int ExpectedBarcodeLength { get; set; }
        public string Description { get; set; }
        public ScannedItemType ItemType { get; set; }
        public decimal Weight { get; set; }
        public int Quantity { get; set; }
        public bool IsAdded { get; set; }
        public bool IsExpected { get; set; }
        public int ExpectedQuantity { get; set; }
    }
}
