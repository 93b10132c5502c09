namespace SYNOLIO.Mobile.Entity
{
    public enum TestResultEnum
    {
        /// <summary>
        /// UNKNOWN is 0 and is the default. The order has no link to severity.
        /// </summary>
        UNKNOWN,
        INFO,
        FAIL,
        WARN,
        PASS,
        Undefined = UNKNOWN,
        Pending = UNKNOWN,
        Information = INFO,
        Fail = FAIL,
        Failed = FAIL,
        Error = FAIL,
        Critical = FAIL,
        Warn = WARN,
        Warning = WARN,
        Pass = PASS,
        Success = PASS,
        Allow = PASS
    }

    public enum TestTypeEnum
    {
        OnDevice = 0, // Test running on device that validates local interfacing, registry entries, local resources, logging.
        MobileDiagnostic = 1, // Test running on device that validates either local resources e.g Hardware Services or local database or the related webservice/ERP.
        ERPDiagnostic = 2,  // Test running on device that validates either local resources e.g Hardware Services or the related webservice/ERP.
        /// <summary>
        /// FeatureEnabled is 3. The numbers are explicit, so they must not be renumbered.
        /// </summary>
        FeatureEnabled = 3,
        All = OnDevice,
        MobileSettings = MobileDiagnostic,
        Webservice = MobileDiagnostic,
        ERPService = ERPDiagnostic,
        ERPServer = ERPDiagnostic,
        EnabledFeatures = FeatureEnabled
    }

}
