using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration
{
    /// <summary>
    /// Matches lift events to containers through a tag index built from route visits.
    /// </summary>
    public interface ILiftEventContainerMatcher
    {
        /// <summary>
        /// Creates the tag index using the specified route visit items
        /// </summary>
        /// <param name="routeVisitItems">route visit items</param>
        void BuildTagIndex(IList<RouteVisitEntity> routeVisitItems);

        /// <summary>
        /// Removes the tag index using the specified route visit
        /// </summary>
        /// <param name="routeVisit">route visit</param>
        void RemoveTagIndex(RouteVisitEntity routeVisit);

        /// <summary>
        /// Adds the tag index using the specified route visit
        /// </summary>
        /// <param name="routeVisit">route visit</param>
        void AddTagIndexByRouteVisit(RouteVisitEntity routeVisit);

        /// <summary>
        /// Matches the container using the specified match criteria
        /// </summary>
        /// <param name="matchCriteria">match criteria</param>
        /// <returns>lift event item match entity</returns>
        LiftEventItemMatchEntity Match(ContainerMatchCriteria matchCriteria);
    }
}
