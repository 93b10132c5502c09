namespace SYNOLIO.Mobile.Entity
{
    /// <summary>
    /// Compostition is expected to fall between 0 and 100, though nothing here enforces that.
    /// </summary>
    public class MaterialComposition
    {
        /// <summary>
        /// The material ID of the material.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// The name of the material.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The composition percentage (0 - 100) of the material.
        /// </summary>
        public int Compostition { get; set; }
    }
}
