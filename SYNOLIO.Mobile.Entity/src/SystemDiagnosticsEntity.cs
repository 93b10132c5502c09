using System;

namespace SYNOLIO.Mobile.Entity
{
	/// <summary>
	/// Object that represents the system diagnostics entity result object.
	/// </summary>
	public class SystemDiagnosticsEntity
	{
		#region Enumerations

		/// <summary>
		/// Enumeration TestResultEnum
		/// </summary>
		public enum TestResultEnum
		{
			/// <summary>
			/// Values are ordered from least to most successful, with PASS the highest.
			/// </summary>
			UNKNOWN = 0,
			NA = 1,
			FAIL = 2,
			WARN = 3,
			PASS = 4
		}

		#endregion

		/// <summary>
		/// Every test begins with its display text and a prompt to run it; the results keep the
		/// UNKNOWN default until a test runs.
		/// </summary>
		public SystemDiagnosticsEntity()
		{
			this.WifiTest_Name = "WiFi";
			this.WifiTest_Description = "Checks if device is connected to WiFi";
			this.WifiTest_ResultInformation = "Please run test to see results";

			this.MobileDataTest_Name = "Mobile Data";
			this.MobileDataTest_Description = "Checks if device has mobile data connection";
			this.MobileDataTest_ResultInformation = "Please run test to see results";

			this.VPNTest_Name = "VPN";
			this.VPNTest_Description = "Checks if device has VPN connection";
			this.VPNTest_ResultInformation = "Please run test to see results";

			this.WebServiceTest_Name = "Web Service";
			this.WebServiceTest_Description = "Checks whether device can access the mobile web service";
			this.WebServiceTest_ResultInformation = "Please run test to see results";

			this.SysUserValidation_Name = "System User Validation";
			this.SysUserValidation_Description = "Validates the system user details against the database";
			this.SysUserValidation_ResultInformation = "Please run test to see results";

			this.SysVersionValidation_Name = "System Version Validation";
			this.SysVersionValidation_Description = "Validates the system version details against the database";
			this.SysVersionValidation_ResultInformation = "Please run test to see results";
		}

		/// <summary>
		/// Gets or sets the WifiTest_Name.
		/// </summary>
		/// <value>The WifiTest_Name.</value>
		public string WifiTest_Name { get; set; }

		/// <summary>
		/// Gets or sets the WifiTest_Description.
		/// </summary>
		/// <value>The WifiTest_Description.</value>
		public string WifiTest_Description { get; set; }

		/// <summary>
		/// Gets or sets the WifiTest_Result.
		/// </summary>
		/// <value>The WifiTest_Result.</value>
		public TestResultEnum WifiTest_Result { get; set; }

		/// <summary>
		/// Gets or sets the WifiTest_ResultInformation.
		/// </summary>
		/// <value>The WifiTest_ResultInformation.</value>
		public string WifiTest_ResultInformation { get; set; }

		/// <summary>
		/// Gets or sets the MobileDataTest_Name.
		/// </summary>
		/// <value>The MobileDataTest_Name.</value>
		public string MobileDataTest_Name { get; set; }

		/// <summary>
		/// Gets or sets the MobileDataTest_Description.
		/// </summary>
		/// <value>The MobileDataTest_Description.</value>
		public string MobileDataTest_Description { get; set; }

		/// <summary>
		/// Gets or sets the MobileDataTest_Result.
		/// </summary>
		/// <value>The MobileDataTest_Result.</value>
		public TestResultEnum MobileDataTest_Result { get; set; }

		/// <summary>
		/// Gets or sets the MobileDataTest_ResultInformation.
		/// </summary>
		/// <value>The MobileDataTest_ResultInformation.</value>
		public string MobileDataTest_ResultInformation { get; set; }

		/// <summary>
		/// Gets or sets the VPN test_name.
		/// </summary>
		/// <value>The VPN test_name.</value>
		public string VPNTest_Name { get; set; }

		/// <summary>
		/// Gets or sets the VPNTest_Description.
		/// </summary>
		/// <value>The VPNTest_Description.</value>
		public string VPNTest_Description { get; set; }

		/// <summary>
		/// Gets or sets the VPNTest_Result.
		/// </summary>
		/// <value>The VPNTest_Result.</value>
		public TestResultEnum VPNTest_Result { get; set; }

		/// <summary>
		/// Gets or sets the VPNTest_ResultInformation.
		/// </summary>
		/// <value>The VPNTest_ResultInformation.</value>
		public string VPNTest_ResultInformation { get; set; }

		/// <summary>
		/// Gets or sets the WebServiceTest_Name.
		/// </summary>
		/// <value>The WebServiceTest_Name.</value>
		public string WebServiceTest_Name { get; set; }

		/// <summary>
		/// Gets or sets the WebServiceTest_Description.
		/// </summary>
		/// <value>The WebServiceTest_Description.</value>
		public string WebServiceTest_Description { get; set; }

		/// <summary>
		/// Gets or sets the WebServiceTest_Result.
		/// </summary>
		/// <value>The WebServiceTest_Result.</value>
		public TestResultEnum WebServiceTest_Result { get; set; }

		/// <summary>
		/// Gets or sets the WebServiceTest_ResultInformation.
		/// </summary>
		/// <value>The WebServiceTest_ResultInformation.</value>
		public string WebServiceTest_ResultInformation { get; set; }

        /// <summary>
        /// Gets or sets the SysUserValidation_Name.
        /// </summary>
        /// <value>The SysUserValidation_Name.</value>
        public string SysUserValidation_Name { get; set; }

        /// <summary>
        /// Gets or sets the SysUserValidation_Description.
        /// </summary>
        /// <value>The SysUserValidation_Description.</value>
        public string SysUserValidation_Description { get; set; }

        /// <summary>
        /// Gets or sets the SysUserValidation_Result.
        /// </summary>
        /// <value>The SysUserValidation_Result.</value>
        public TestResultEnum SysUserValidation_Result { get; set; }

        /// <summary>
        /// Gets or sets the SysUserValidation_ResultInformation.
        /// </summary>
        /// <value>The SysUserValidation_ResultInformation.</value>
        public string SysUserValidation_ResultInformation { get; set; }

        /// <summary>
        /// Gets or sets the SysVersionValidation_Name.
        /// </summary>
        /// <value>The SysVersionValidation_Name.</value>
        public string SysVersionValidation_Name { get; set; }

        /// <summary>
        /// Gets or sets the SysVersionValidation_Description.
        /// </summary>
        /// <value>The SysVersionValidation_Description.</value>
        public string SysVersionValidation_Description { get; set; }

        /// <summary>
        /// Gets or sets the SysVersionValidation_Result.
        /// </summary>
        /// <value>The SysVersionValidation_Result.</value>
        public TestResultEnum SysVersionValidation_Result { get; set; }

        /// <summary>
        /// Gets or sets the SysVersionValidation_ResultInformation.
        /// </summary>
        /// <value>The SysVersionValidation_ResultInformation.</value>
        public string SysVersionValidation_ResultInformation { get; set; }

		/// <summary>
		/// Version strings are empty until they are filled in by the diagnostics run.
		/// </summary>
		public string AppVersion { get; set; }

		public string MobileWebserviceVersion { get; set; }

		public string AMCSERPWebserviceVersion { get; set; }
	}
}
