namespace SYNOLIO.Mobile.Entity
{
    /// <summary>
    /// Holds one of the material records that can be manually inspected.
    /// </summary>
    public class InspectionMaterial
    {
        /// <summary>
        /// Gets or sets the material ID.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the material name.
        /// </summary>
        public string Name { get; set; }
    }
}
