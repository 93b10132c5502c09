/*
 * Groups inventory serials, each with an integer type, under a version string.
 * InventoryValidationListVersion carries that version on its own and defaults to an empty string
 * rather than null.
 */
using SYNOLIO.Mobile.Entity;
using System;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class InventoryValidationList
    {
        public List<Inventory> InventoryItems { get; set; }
        public string Version { get; set; }
    }

    public class Inventory
    {
        public string Serial { get; set; }
        public int Type { get; set; }
    }

    public class InventoryValidationListVersion
    {
        public string Version { get; set; } = string.Empty;
    }
}
