namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Indicates the pricing basis of a customer charge.
    /// </summary>
    public enum PricingBasisEnum : int
    {
        /// <summary>
        /// Pricing per job.
        /// </summary>
        pbPerJob = 1,

        /// <summary>
        /// Indicates that the pricing is fixed.
        /// </summary>
        pbFixed = 2,

        /// <summary>
        /// Pricing per ton.
        /// </summary>
        pbPerTon = 3,

        /// <summary>
        /// Pricing per item.
        /// </summary>
        pbPerItem = 4,

        /// <summary>
        /// Pricing by rental.
        /// </summary>
        pbRent = 5,

        /// <summary>
        /// Pricing based on per hour.
        /// </summary>
        pbPerHour = 6,

        /// <summary>
        /// Pricing based on per liter.
        /// </summary>
        pbPerLitre = 7,

        /// <summary>
        /// Pricing of a Fixed weith Material name "MW".
        /// </summary>
        pbFixedWithMaterial = 8
    }
}
