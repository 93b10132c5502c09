/*
 * Read-only pair of a connection flag and extra text, both set once in the constructor.
 */
namespace SYNOLIO.Mobile.Client
{
	public class StateInfo
	{
		public StateInfo(bool isConnected, string additionalInfo)
		{
			IsConnected = isConnected;
			AdditionalInfo = additionalInfo;
		}

		public bool IsConnected { get; }
		public string AdditionalInfo { get; }
	}
}
