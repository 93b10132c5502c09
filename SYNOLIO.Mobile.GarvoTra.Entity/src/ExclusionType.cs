namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// The various types of exclusions.
    /// </summary>
    public enum ExclusionType : int
    {
        /// <summary>
        /// Indicates that the exclusion type is unspecified.
        /// </summary>
        Unspecified = 0,

        /// <summary>
        /// Indcates that the exclusion is due to a stop.
        /// </summary>
        Stop = 1,

        /// <summary>
        /// Indicates that the exclusion is due to a customer being on credit.
        /// </summary>
        Credit = 2,

        /// <summary>
        /// Indicates that the exclusion is due to the job being valid until a certain date and time.
        /// </summary>
        ValidUntil = 3,

        /// <summary>
        /// Indicates that the exclusion is manual - i.e., it was done via the mobile app.
        /// </summary>
        Manual = 4,

        /// <summary>
        /// Indicates that there is no start of cycle.
        /// </summary>
        NoStartOfCycle = 5,

        /// <summary>
        /// Indicates the customer does not have a valid PO or the PO was rejected.
        /// </summary>
        PONumber = 6,

        /// <summary>
        /// THe job has an ending date and is past the date.
        /// </summary>
        EndDate = 7,
        /// <summary>
        /// The job is excluded because no bin is present at the site.
        /// </summary>
        NoBinOnSite = 8,

        /// <summary>
        /// The job is excluded because of a vacation; keep this the last value so existing numbers
        /// stay fixed.
        /// </summary>
        Vacation = 9
    }
}
