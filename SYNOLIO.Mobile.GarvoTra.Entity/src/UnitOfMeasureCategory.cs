namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Identifies the category of unit of measure.
    /// </summary>
    public enum UnitOfMeasureCategory
    {
        /// <summary>
        /// The unit of measure is not specified.
        /// </summary>
        None = 0,
        /// <summary>
        /// Weight category.
        /// </summary>
        Weight = 1,
        /// <summary>
        /// Volume category.
        /// </summary>
        Volume = 2,
        /// <summary>
        /// Distance category.
        /// </summary>
        Distance = 3,
        /// <summary>
        /// Unit category.
        /// </summary>
        Unit = 4,
        Piece = Unit
    }
}
