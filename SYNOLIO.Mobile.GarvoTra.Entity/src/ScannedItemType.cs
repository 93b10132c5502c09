namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Indicates the type of the scanned item.
    /// </summary>
    public enum ScannedItemType : int
    {
        /// <summary>
        /// Zero is the default, so an unset scanned item reads as unspecified.
        /// </summary>
        Unspecified = 0,
        Charge = 1,
        ContainerTypeMaterialCombination = 2,
        MaterialCombination = ContainerTypeMaterialCombination
    }
}
