/*
 * Names three connectivity outcomes with fixed integer values, zero meaning disconnected.
 */
namespace SYNOLIO.Mobile.Client
{
	public enum ConnectivityResultType
	{
		DISCONNECTED = 0,
		MOBILE = 1,
		WIFI = 2
	}
}
