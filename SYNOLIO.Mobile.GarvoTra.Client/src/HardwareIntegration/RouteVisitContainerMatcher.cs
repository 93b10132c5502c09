using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.GPSMatching;

namespace SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration
{
    /// <summary>
    /// Container matcher that matches containers to route visits using tag lookups with GPS fallback.
    ///
    /// Matching strategy:
    /// 1) Indexed tag lookup — preferred path, position-order tiebreaker when ambiguity exists.
    /// 2) GPS proximity to the candidate visits supplied in the match criteria, when GPS matching is enabled.
    /// </summary>
    public class RouteVisitContainerMatcher : ILiftEventContainerMatcher
    {
        #region Methods
        public RouteVisitContainerMatcher() { }
        #endregion

        #region Fields
        /// <summary>
        /// Well-known tags indexed by tag name.
        /// </summary>
        private readonly Dictionary<string, List<LiftEventItemMatchEntity>> containerTagIndex = new Dictionary<string, List<LiftEventItemMatchEntity>>();
        #endregion

        #region Methods

        /// <summary>
        /// Adds the containers of the supplied route visits to the tag index.
        /// </summary>
        /// <param name="routeVisitItems">The route visit items.</param>
        public void BuildTagIndex(IList<RouteVisitEntity> routeVisitItems)
        {
            // Only containers with a non-empty tag are indexed. A visit with several tagged
            // containers adds one entry under each tag.
            foreach (var (visit, containerType) in routeVisitItems
                .SelectMany(v => v.AssociatedContainers.Where(container => !string.IsNullOrEmpty(container.Tag)),
                    (visit, containerType) => (visit, containerType)))
            {
                AddTagIndex(visit, containerType);
            }
        }

        /// <summary>
        /// Attempts to match a container to a route visit using multiple strategies.
        /// </summary>
        /// <remarks>Matching precedence: tag index first (with position-order disambiguation), then GPS
        /// proximity fallback against a caller-scoped visit set.</remarks>
        /// <param name="matchCriteria">The container match criteria.</param>
        /// <returns>The matching route visit item, or null if no match found.</returns>
        public LiftEventItemMatchEntity Match(ContainerMatchCriteria matchCriteria)
        {
            LiftEventItemMatchEntity matchedItem = null;

            if (matchCriteria != null)
            {
                #region Container tag matching
                // A tag match always wins over GPS, even when GPS matching is enabled.
                if (matchCriteria.MatchKey != null && containerTagIndex.ContainsKey(matchCriteria.MatchKey))
                {
                    // If every candidate has a positive Position, the lowest position is taken,
                    // for example positions 3 and 7 give 3. If any candidate has Position 0 or
                    // less, the lowest RouteVisitId is taken instead.
                    matchedItem = containerTagIndex[matchCriteria.MatchKey].All(x => x.Position > 0)
                                    ? containerTagIndex[matchCriteria.MatchKey].OrderBy(x => x.Position).First()
                                    : containerTagIndex[matchCriteria.MatchKey].OrderBy(x => x.RouteVisitId).First();
                    // The indexed entry itself is returned and its MatchType is set in place, so
                    // every later match on the same tag gets the same instance.
                    matchedItem.MatchType = MatchTypeEnum.Tag;
                    return matchedItem;
                }
                #endregion

                #region GPS matching

                // The GPS latitude and longitude must both be present and valid before the visit
                // list is checked. The trailing == true turns a null count into false.
                if (matchCriteria.GPSMatchingEnabled && matchCriteria.GPSLatitude.HasValue && matchCriteria.GPSLongitude.HasValue && CoordinateHelper.ValidateCoordinate(matchCriteria.GPSLatitude.Value, matchCriteria.GPSLongitude.Value) && matchCriteria.GPSMatchableVisits?.Count > 0 == true)
                {
                    var matchedVisit = GpsMatchingUtils.MatchToItemWithinRange<RouteVisitEntity>(
                        matchCriteria.GPSLatitude.Value,
                        matchCriteria.GPSLongitude.Value,
                        matchCriteria.GPSMatchableVisits);

                    if (matchedVisit != null)
                    {
                        // A GPS match carries only the visit id and match type. Container and
                        // customer details come only from a tag match.
                        matchedItem = new LiftEventItemMatchEntity
                        {
                            RouteVisitId = matchedVisit.RouteVisitId,
                            MatchType = MatchTypeEnum.Gps
                        };
                    }
                }
                #endregion
            }

            return matchedItem;
        }

        /// <summary>
        /// Removes the specified route visit from the tag index, including all of its associated container tags.
        /// </summary>
        /// <param name="routeVisit">The route visit.</param>
        public void RemoveTagIndex(RouteVisitEntity routeVisit)
        {
            // Entries are removed only where the RouteVisitId matches. A tag shared by other
            // visits stays indexed until its list is empty.
            if (containerTagIndex?.Count > 0)
            {
                foreach (var tag in routeVisit?.AssociatedContainers?.Select(container => container.Tag) ?? Enumerable.Empty<string>())
                {
                    if (!string.IsNullOrWhiteSpace(tag) && containerTagIndex.ContainsKey(tag))
                    {
                        containerTagIndex[tag].RemoveAll(p => p.RouteVisitId == routeVisit.RouteVisitId);
                        if (containerTagIndex[tag].Count == 0)
                        {
                            containerTagIndex.Remove(tag);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the specified route visit to the tag index, including all of its associated container tags.
        /// </summary>
        /// <param name="routeVisit">The route visit.</param>
        public void AddTagIndexByRouteVisit(RouteVisitEntity routeVisit)
        {
            // Containers with a blank tag are skipped inside AddTagIndex, so they are not filtered
            // here.
            foreach (var containerType in routeVisit?.AssociatedContainers ?? Enumerable.Empty<RouteVisitAssociatedContainerTypeEntity>())
            {
                AddTagIndex(routeVisit, containerType);
            }
        }

        private void AddTagIndex(RouteVisitEntity routeVisit, RouteVisitAssociatedContainerTypeEntity containerType)
        {
            // The house number goes before the address when present, for example "12" and "High
            // St" give "12 High St".
            string fullAddress = routeVisit.Address;

            if (string.IsNullOrWhiteSpace(containerType.Tag))
            {
                return;
            }

            if (!string.IsNullOrEmpty(routeVisit.HouseNumber))
            {
                fullAddress = routeVisit.HouseNumber + " " + routeVisit.Address;
            }

            if (!containerTagIndex.ContainsKey(containerType.Tag))
            {
                containerTagIndex.Add(containerType.Tag, new List<LiftEventItemMatchEntity> { CreateMatchEntity(routeVisit, containerType, fullAddress) });
            }
            else
            {
                // Each visit is listed at most once per tag, so adding the same visit again does
                // not create a duplicate candidate.
                if (!containerTagIndex[containerType.Tag].Any(p => p.RouteVisitId == routeVisit.RouteVisitId))
                {
                    containerTagIndex[containerType.Tag].Add(CreateMatchEntity(routeVisit, containerType, fullAddress));
                }
            }
        }

        /// <summary>
        /// Creates a match entity from route visit and container type data.
        /// </summary>
        private LiftEventItemMatchEntity CreateMatchEntity(RouteVisitEntity routeVisit, RouteVisitAssociatedContainerTypeEntity containerType, string address)
        {
            return new LiftEventItemMatchEntity
            {
                Tag = containerType.Tag,
                RouteVisitId = routeVisit.RouteVisitId,
                ContainerId = containerType.ContainerId,
                SiteOrderItemId = containerType.SiteOrderItemId,
                ContainerDetails = containerType.ContainerTypeDescription,
                ContainerTypeId = containerType.ContainerTypeId,
                CustomerDetails = address,
                Position = routeVisit.Position
            };
        }
        #endregion
    }
}
