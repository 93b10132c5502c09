using System.Collections.Generic;
using System.ServiceModel;
using SYNOLIO.Security;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Server.Wcf.ServiceContract
{
	/// <summary>
	/// AuthenticationToken is registered as a known type so that tokens sent through the contract
	/// can be serialized.
	/// </summary>
	[ServiceContract]
	[ServiceKnownType(typeof(AuthenticationToken))]
	public interface IMobileEntityService
	{
		/// <summary>
		/// Determines whether a given <see cref="AuthenticationToken"/> is valid in Mobile 360.
		/// </summary>
		/// <param name="authToken">The token.</param>
		/// <param name="mobileBaseParameters">The mobile base parameters.</param>
		/// <returns>Returns true if the token is still valid, otherwise false.</returns>
		[OperationContract]
		bool IsAuthTokenValid(AuthenticationToken authToken, MobileRequestParameters mobileBaseParameters);

		/// <summary>
		/// Gets the login response which includes true/false whether the login is valid.
		/// </summary>
		/// <param name="authToken">The authentication token for the request.</param>
		/// <param name="mobileBaseParameters">The mobile parameters.</param>
		[OperationContract]
		System.Tuple<bool, string, int> GetLoginResponse(AuthenticationToken authToken, MobileRequestParameters mobileBaseParameters);

		/// <summary>
		/// Gets a serialized string of DynamicEntityBase (or derived classes) as XML.
		/// </summary>
		/// <param name="authToken">The authentication token.</param>
		/// <param name="getRequestParameters">Any parameters that are required for the fetch.</param>
		[OperationContract]
		string GetEntitiesAsXml(AuthenticationToken authToken, GetRequestParameters getRequestParameters);

		/// <summary>
		/// Notifies the service that the device has successfully received the sync request.
		/// </summary>
		/// <remarks>This operation can be used to do any clean-up or changelog updates.</remarks>
		/// <param name="notifyRequestParameters">The notify request parameters.</param>
		[OperationContract]
		void NotifyReceived(AuthenticationToken authToken, NotifyRequestParameters notifyRequestParameters);

		/// <summary>
		/// Saves any entities that have been modified during the mobile sync.
		/// </summary>
		/// <param name="authToken">The authentication token.</param>
		/// <param name="saveRequestParameters">The save request parameters.</param>
		[OperationContract]
		void SaveEntities(AuthenticationToken authToken, SaveRequestParameters saveRequestParameters);

		/// <summary>
		/// Save any status files to be used for diagnostics or data recorvery in the event of a crash
		/// or other exception.
		/// </summary>
		[OperationContract]
		string SaveStatusFile(SaveFileRequestParameters saveFileRequestParameters);

		/// <summary>
		/// Check if the WCF service can be reached and will respond.
		/// </summary>
		/// <returns>Always returns true.</returns>
		[OperationContract]
		bool ProbeConnection();

		/// <summary>
		/// Performs the standard Mobile360 service diagnostics.
		/// </summary>
		/// <param name="authToken">The authentication token.</param>
		/// <returns>
		/// The collection of tests that have been run.
		/// </returns>
		[OperationContract]
		IList<SystemDiagnosticsTestEntity> PerformMobileServiceDiagnostics(AuthenticationToken authToken,
			MobileRequestParameters mobileRequestParameters);

		/// <summary>
		/// Performs the standard ERP diagnostics.
		/// </summary>
		/// <returns>
		/// The result of the ERP diagnostics.
		/// </returns>
		[OperationContract]
		IList<SystemDiagnosticsTestEntity> PerformERPDiagnostics(MobileRequestParameters mobileRequestParameters);

		/// <summary>
		/// Performs the standard ERP features enabled diagnostics.
		/// </summary>
		/// <returns>The result of the features enabled diagnostics.</returns>
		[OperationContract]
		IList<SystemDiagnosticsTestEntity> PerformFeaturesEnabledDiagnostics(MobileRequestParameters mobileRequestParameters);

		/// <summary>
		/// Gets the mobile backup upload URL.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		/// <returns>
		/// The URL for the mobile service as a string. This returned string should contain the filename and path.
		/// </returns>
		[OperationContract]
		string GetMobileBackupUploadUrl(string fileName);

		/// <summary>
		/// Determines whether API for the specified mobile device is available.
		/// </summary>
		/// <param name="authToken">The authentication token.</param>
		/// <param name="device">The device.</param>
		/// <param name="appVersion">The application version.</param>
		/// <param name="v">if set to <c>true</c> [v].</param>
		[OperationContract]
		bool IsApiAvailable(AuthenticationToken authToken, string device, string appVersion, bool v);

		/// <summary>
		/// Gets the mobile settings.
		/// </summary>
		[OperationContract]
		MobileSettings GetMobileSettings();

		/// <summary>
		/// Gets the commands.
		/// </summary>
		/// <param name="authToken">The authentication token.</param>
		/// <param name="deviceId">The device identifier.</param>
		/// <param name="lastCommandId">The last command identifier.</param>
		[OperationContract]
		List<RemoteCommand> GetCommands(AuthenticationToken authToken, string deviceId, string lastCommandId);
	}
}
