namespace SYNOLIO.Mobile.Entity
{
	/// <summary>
	/// 
	///  This is a holding class for the 'About Information'
	///  used in the Settings service
	///  
	/// </summary>
	public class AboutInformation
	{
		/// <summary>
		/// Gets or sets ApplicationName.
		/// </summary>
		public string ApplicationName { get; set; }

		/// <summary>
		/// Gets or sets ApplicationVersion.
		/// </summary>
		public string ApplicationVersion { get; set; }

		/// <summary>
		/// Gets or sets DeviceName.
		/// </summary>
		public string DeviceName { get; set; }

		/// <summary>
		/// Gets or sets DeviceGUID.
		/// </summary>
		public string DeviceGUID { get; set; }
	}
}
