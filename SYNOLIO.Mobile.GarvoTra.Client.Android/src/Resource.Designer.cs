#pragma warning disable 1591

namespace SYNOLIO.Mobile.GarvoTra.Client.Android {
	
	
	/// <summary>
	///  Class containing all predefined constant values
	/// </summary>
	public partial class Resource : _Microsoft.Android.Resource.Designer.ResourceConstant {

	}
}
#pragma warning restore 1591
