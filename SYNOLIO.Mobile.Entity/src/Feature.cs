namespace SYNOLIO.Mobile.Entity
{
    /// <summary>
    /// The feature.
    /// </summary>
    public static class Feature
    {
        /// <summary>
        /// The Inpection Materials feature
        /// </summary>
        public const string InspectionMaterials = "0";

        /// <summary>
        /// Hide CSR notes feature
        /// </summary>
        public const string HideCSRNotes = "1";

        /// <summary>
        /// Shows the alert for tare weight restriction
        /// </summary>
        public const string ShowTareWeightRestrictionAsAnAlert = "2";

        /// <summary>
        /// Feature for tag normalization
        /// </summary>
        public const string TagNormalization = "3";

        /// <summary>
        /// Shows menu options in an alternative index
        /// </summary>
        public const string ShowInBackofficeFormat = "4";

        /// <summary>
        /// Feature for DCPL
        /// </summary>
        public const string DigitalContainerPickList = "5";
        
        /// <summary>
        /// Feature for Default to todays filter for Routes
        /// </summary>
        public const string DefaultToTodayFilterForRoutes = "6";
        
        /// <summary>
        /// Feature for RouteExcludeList
        /// </summary>
        public const string IsRouteExclusionListEnabled = "7";
    }
}
