namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Identifies the type of unit of measure being used to determine weight, volume, or distance.
    /// </summary>
    public enum UnitOfMeasureType : int
    {
        /// <summary>
        /// The unit of measure is not specified.
        /// </summary>
        None = 0,
        /// <summary>
        /// The unit of measure is a cubic metre.
        /// </summary>
        CubicMetre = 1,
        /// <summary>
        /// The unit of measure is a cubic yard.
        /// </summary>
        CubicYard = 2,
        /// <summary>
        /// The unit of measure is an each (unit).
        /// </summary>
        Each = 3,
        /// <summary>
        /// The unit of measure is a foot.
        /// </summary>
        Foot = 4,
        /// <summary>
        /// The unit of measure is a gallon, imperial.
        /// </summary>
        Gallon = 5,
        /// <summary>
        /// The unit of measure is a gallon, US.
        /// </summary>
        GallonUS = 6,
        /// <summary>
        /// The unit of measure is a inch.
        /// </summary>
        Inch = 7,
        /// <summary>
        /// The umit of measure is a kilogram.
        /// </summary>
        Kilogram = 8,
        /// <summary>
        /// The unit of measure is a kilometre.
        /// </summary>
        Kilometre = 9,
        /// <summary>
        /// The unit of measure is a litre.
        /// </summary>
        Litre = 10,
        /// <summary>
        /// The unit of measure is a load.
        /// </summary>
        Load = 11,
        /// <summary>
        /// The unit of measure is a mile.
        /// </summary>
        Mile = 12,
        /// <summary>
        /// The unit of measure is a pound.
        /// </summary>
        Pound = 13,
        /// <summary>
        /// The unit of measure is a imperial ton.
        /// </summary>
        Ton = 14,
        /// <summary>
        /// The unit of measure is a metric tonne.
        /// </summary>
        Tonne = 15,
        KILOGRAM = Kilogram,
        LITRE = Litre,
        Undefined = None,
        Barrels = 16,
        Other = 17
    }
}
