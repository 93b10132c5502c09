/*
 * Loads and saves one route's statistics as JSON through storage messages on the broadcaster,
 * keyed by route id; for example route 42 uses RouteStatistic_42. Storage errors are reported as
 * notifications instead of being thrown.
 */
using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using Newtonsoft.Json;
namespace SYNOLIO.Mobile.GarvoTra.Client.Collection.Route.Statistics;

///	<summary>
///		Used to persist RouteStatistics to a file using JSON notation.
///	</summary>
public class JsonRouteStatisticPersister : IRouteStatisticPersister
{
	private readonly IBroadcaster broadcaster;
	private readonly string fileName = string.Empty;
	private readonly int routeId;

	public JsonRouteStatisticPersister(IBroadcaster broadcaster, int routeId)
	{
		this.broadcaster = broadcaster;
		this.routeId = routeId;

		fileName = $"RouteStatistic_{this.routeId}";
	}

	/// <summary>
	/// Static, so loads and saves are serialized across all instances and routes.
	/// </summary>
	private static object statsLock = new();

	///	<inheritdoc />
	public RouteStatistics LoadStatistics()
	{
		var stats = new RouteStatistics
		{
			RouteId = routeId,
		};

		try
		{
			lock (statsLock)
			{
				broadcaster.Broadcast(new LoadDataMessage(fileName, loadedData =>
				{
					if (!string.IsNullOrEmpty(loadedData))
					{
						// Only properties present in the JSON are overwritten; with no stored data
						// the result has just RouteId and default values.
						JsonConvert.PopulateObject(loadedData, stats);
					}
				}));
			}
		}
		catch (Exception exception)
		{
			broadcaster.Broadcast(new NotificationMessage("Error loading file " + fileName, exception));
		}

		return stats;
	}

	///	<inheritdoc />
	public void SaveStatistics(RouteStatistics stats)
	{
		if (stats == null)
		{
			// Thrown before the try block, so it reaches the caller instead of becoming a
			// notification.
			throw new ArgumentNullException(nameof(stats));
		}

		try
		{
			lock (statsLock)
			{
				var statsJson = JsonConvert.SerializeObject(stats);

				broadcaster.Broadcast(new SaveDataMessage(fileName, statsJson));
			}
		}
		catch (Exception exception)
		{
			broadcaster.Broadcast(new NotificationMessage("Error saving file " + fileName, exception));
		}
	}
}
