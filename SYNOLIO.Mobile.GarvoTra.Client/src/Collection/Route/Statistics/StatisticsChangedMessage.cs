namespace SYNOLIO.Mobile.GarvoTra.Client.Collection.Route.Statistics;

///	<summary>
///		Message to notify that the route statistics have changed.
///	</summary>
public class StatisticsChangedMessage
{
	private readonly CollectionStatisticsViewModel stats;

	public StatisticsChangedMessage(CollectionStatisticsViewModel stats)
	{
		this.stats = stats;
	}

	///	<summary>
	///		Creates a copy of this message as a RouteStatistics.
	///	</summary>
	public RouteStatistics ToRouteStatistics(int routeId)
	{
		// RouteId comes from the caller because the view model carries none; every count is copied
		// at call time, so later changes to the view model are not reflected.
		return new RouteStatistics
		{
			RouteId = routeId,
			PendingVisits = stats.PendingVisits,
			CompletedVisits = stats.CompletedVisits,
			AcceptedCallouts = stats.AcceptedCallouts,
			PendingCallouts = stats.PendingCallouts,
			RejectedVisits = stats.RejectedVisits,
			TotalVisits = stats.TotalVisits,
			BlockedItems = stats.BlockedItems,
		};
	}
}
