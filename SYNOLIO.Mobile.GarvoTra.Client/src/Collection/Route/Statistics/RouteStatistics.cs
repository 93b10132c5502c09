namespace SYNOLIO.Mobile.GarvoTra.Client.Collection.Route.Statistics;

///	<summary>
///		Represents all the statistics of a route.
///	</summary>
public class RouteStatistics
{
	///	<summary>
	///		Gets the SYNOLIO route id.
	///	</summary>
	public int RouteId { get; set; }

	///	<summary>
	///		Gets the total nr of pending visits.
	///	</summary>
	public int? PendingVisits { get; set; }

	///	<summary>
	///		Gets the total nr of visits.
	///	</summary>
	public int? TotalVisits { get; set; }

	///	<summary>
	///		Gets the total nr of completed visits.
	///	</summary>
	public int CompletedVisits { get; set; }

	///	<summary>
	///		Gets the total nr of rejected visits.
	///	</summary>
	public int RejectedVisits { get; set; }

	///	<summary>
	///		Gets the total nr of accepted callouts.
	///	</summary>
	public int AcceptedCallouts { get; set; }

	///	<summary>
	///		Gets the total nr of pending callouts.
	///	</summary>
	public int? PendingCallouts { get; set; }

	///	<summary>
	///		Gets the total nr of blocked items.
	///	</summary>
	public int? BlockedItems { get; set; }
}
