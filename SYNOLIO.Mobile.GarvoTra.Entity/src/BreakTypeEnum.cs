namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// The type of break. 
    /// </summary>
    public enum BreakTypeEnum
    {
        /// <summary>
        /// Indicates that the type is a driver break.
        /// </summary>
        DriverBreak = 1,

        /// <summary>
        /// Indicates that the type is a waiting break.
        /// </summary>
        WaitingBreak = 2,

        /// <summary>
        /// Indicates that the type is a meal break.
        /// </summary>
        MealBreak = 3,

        /// <summary>
        /// Indicates that the type is ad-hoc.
        /// </summary>
        AdhocBreak = 4,
        ShortMeal = 5,
        Break = DriverBreak,
        LunchBreak = MealBreak,
        WaitingTime = WaitingBreak,
        EventTime = 6,
        Comfort = 7,
        Lunch = MealBreak,
        Tea = ShortMeal,
        Other = AdhocBreak
    }
}
