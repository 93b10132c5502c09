/*
 * Serializable request parameter classes, where each request carries the device identifier,
 * friendly name and application version. Sync requests add the entity type name, get requests add
 * one extra identifier and notify requests add an identifier array. Save requests add XML text,
 * and file saves add an application name and raw bytes.
 */
using System;

namespace SYNOLIO.Mobile.Entity
{
	[Serializable]
	public class MobileRequestParameters
	{
		public string DeviceGuid { get; set; }
		public string DeviceFriendlyName { get; set; }
		public string ApplicationVersion { get; set; }
	}

	[Serializable]
	public abstract class SyncRequestParameters : MobileRequestParameters
	{
		/// <summary>
		/// This is the application entity type name (includes the full namespace).
		/// </summary>
		public string TypeFullName { get; set; }
	}

	[Serializable]
	public class GetRequestParameters : SyncRequestParameters
	{
		public object AdditionalIdentifier { get; set; }
	}

	[Serializable]
	public class NotifyRequestParameters : SyncRequestParameters
	{
		/// <summary>
		/// Typed as object, so the element types are not constrained here.
		/// </summary>
		public object[] Identifiers { get; set; }
	}

	[Serializable]
	public class SaveRequestParameters : MobileRequestParameters
	{
		public string ObjectsAsXml { get; set; }
	}

	[Serializable]
	public class SaveFileRequestParameters : MobileRequestParameters
	{
		public string ApplicationName { get; set; }
		public byte[] FileContent { get; set; }
	}
}
