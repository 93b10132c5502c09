/*
 * Gives each GPS item a circular matching range, rates that range with a status, and matches a
 * position to the single item whose range contains it. PopulateGpsMatchingRanges resets the items
 * and keeps those with valid coordinates. It seeds each range by a recursive nearest-neighbour
 * walk, then shrinks overlapping ranges or widens an isolated pair, and sets each status. Both
 * passes use PopulateNeighboursDictionary, which fills the shared static dictionary and writes
 * each neighbour's DistanceToNeighbour relative to the item just scanned, so those distances must
 * be read right after that scan.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.GPSMatching
{
    public static class GpsMatchingUtils
    {
        /// <summary>
        /// Static and shared across calls; the entry for any item id whose later scan finds no
        /// neighbours is removed.
        /// </summary>
        private static Dictionary<int, IList<IGPSMatchableItem>> itemsAndNeighbours = new Dictionary<int, IList<IGPSMatchableItem>>();

        /// <summary>
        /// Ranges end up clamped to [minProximity, maxRange] in metres, the unit GetDistance
        /// returns; items with invalid coordinates keep a null range and NotSet status because no
        /// later step touches them.
        /// </summary>
        public static void PopulateGpsMatchingRanges<T>(IList<T> itemsToPopulate, double maxRange, double minProximity) where T : IGPSMatchableItem
        {
            foreach (var item in itemsToPopulate)
            {
                // Every item is reset first, including those with invalid coordinates, so values
                // from an earlier run do not remain.
                item.GPSMatchingRange = null;
                item.DistanceToNeighbour = null;
                item.GPSMatchingRangeStatus = GPSMatchingRangeStatusEnum.NotSet;
            }

            // Invalid limits stop here, after the reset, so every item is left with a null range
            // and NotSet status.
            if (maxRange < minProximity || maxRange <= 0 || minProximity <= 0) return; 

            IList<T> itemsToUseForGPSMatching= new List<T>();

            foreach (var item in itemsToPopulate)
            {
                if (CoordinateHelper.ValidateCoordinate(item.Latitude, item.Longitude))
                {
                    itemsToUseForGPSMatching.Add(item);
                }
            }

            foreach (var item in itemsToUseForGPSMatching)
            {
                try
                {
                    // Passing 0 as parentId marks a top-level call; a null result, from a failure
                    // inside the recursion, falls back to minProximity below.
                    var gpsMatchingRange = GetGPSMatchingRanges(item, itemsToUseForGPSMatching, 0, maxRange, minProximity);
                    // Clamp the seed: with minProximity 50 and maxRange 500, a seed of 20 becomes
                    // 50 and a seed of 800 becomes 500.
                    item.GPSMatchingRange = !gpsMatchingRange.HasValue || gpsMatchingRange < minProximity ? minProximity :
                        (gpsMatchingRange > maxRange ? maxRange : gpsMatchingRange);
                }
                catch (Exception)
                {
                }
            }

            //the itemsAndNeighbours dictionary is used to determine if newly calculated gpsmatchingranges need to be considered in the calculation for already existing items in the dictionary
            foreach (var item in itemsToUseForGPSMatching)
            {
               // Each call overwrites the DistanceToNeighbour of the shared neighbour objects, so
               // the distances read below are always relative to item.
               PopulateNeighboursDictionary(item, itemsToUseForGPSMatching, maxRange);

                IList<IGPSMatchableItem> allNeighbours;
                // Without an entry, the seeded range is kept and only the status is set.
                if (itemsAndNeighbours.TryGetValue(item.GPSMatchableItemId, out allNeighbours))
                {
                    // With two or more neighbours, each overlap between item's range and a
                    // neighbour's range is removed pair by pair, in neighbour list order.
                    if (allNeighbours.Count > 1)
                    {
                        foreach (var neighbourItem in allNeighbours)
                        {
                            {
                                IGPSMatchableItem neighbourItemAgain = itemsToUseForGPSMatching.FirstOrDefault(x => x.GPSMatchableItemId == neighbourItem.GPSMatchableItemId);
                                if (neighbourItemAgain != null)
                                {
                                    // The overlap is the sum of both ranges minus the distance
                                    // between them; a null range or distance makes it null, and
                                    // the comparison below then skips the pair.
                                    double? gpsMatchingRangeMin =
                                        (item.GPSMatchingRange + neighbourItemAgain.GPSMatchingRange) - neighbourItem.DistanceToNeighbour;
                                    if (gpsMatchingRangeMin > 0)
                                    {
                                        // When both ranges are above minProximity, each gives up
                                        // half the overlap. For example, ranges 300 and 300 at 400
                                        // m overlap by 200, so each drops by 100 to 200 and the
                                        // circles just touch. A range not larger than the half
                                        // stays unchanged.
                                        if (neighbourItemAgain.GPSMatchingRange > minProximity && item.GPSMatchingRange > minProximity)
                                        {
                                            double? modifiedValue = gpsMatchingRangeMin / 2;
                                            item.GPSMatchingRange = item.GPSMatchingRange > modifiedValue
                                                ? item.GPSMatchingRange - modifiedValue
                                                : item.GPSMatchingRange;
                                            neighbourItemAgain.GPSMatchingRange = neighbourItemAgain.GPSMatchingRange >
                                                                                  modifiedValue
                                                ? neighbourItemAgain.GPSMatchingRange - modifiedValue
                                                : neighbourItemAgain.GPSMatchingRange;
                                        }
                                        else if (neighbourItemAgain.GPSMatchingRange > minProximity && item.GPSMatchingRange <= minProximity)
                                        {
                                            // Only the neighbour can shrink, so it takes the whole
                                            // overlap when its range is larger than the overlap.
                                            neighbourItemAgain.GPSMatchingRange = neighbourItemAgain.GPSMatchingRange >
                                                                                  gpsMatchingRangeMin
                                                ? neighbourItemAgain.GPSMatchingRange - gpsMatchingRangeMin
                                                : neighbourItemAgain.GPSMatchingRange;
                                        }
                                        else if (neighbourItemAgain.GPSMatchingRange <= minProximity && item.GPSMatchingRange > minProximity)
                                        {
                                            // Only item can shrink here, so it takes the whole
                                            // overlap when its range is larger than the overlap.
                                            item.GPSMatchingRange = item.GPSMatchingRange > gpsMatchingRangeMin
                                                ? item.GPSMatchingRange - gpsMatchingRangeMin
                                                : item.GPSMatchingRange;
                                        }
                                        else
                                        {
                                            // Neither range can shrink further, so both are pinned
                                            // to minProximity even if they still overlap.
                                            neighbourItemAgain.GPSMatchingRange = minProximity;
                                            item.GPSMatchingRange = minProximity;
                                        }

                                        item.GPSMatchingRange = (item.GPSMatchingRange < minProximity
                                            ? minProximity
                                            : (item.GPSMatchingRange > maxRange ? maxRange : item.GPSMatchingRange));

                                        var neighbourItemAgainAgain = itemsToUseForGPSMatching.FirstOrDefault(x => x.GPSMatchableItemId == neighbourItem.GPSMatchableItemId);
                                        neighbourItemAgainAgain.GPSMatchingRange =
                                            (neighbourItemAgain.GPSMatchingRange < minProximity
                                                ? minProximity
                                                : (neighbourItemAgain.GPSMatchingRange > maxRange
                                                    ? maxRange
                                                    : neighbourItemAgain.GPSMatchingRange));
                                    }
                                }
                            }
                        }
                    }
                    else if (allNeighbours.Count == 1)
                    {
                        // With a single neighbour, any gap between the two ranges is given to item,
                        // capped at maxRange. For example, ranges 100 and 100 at 500 m leave a gap
                        // of 300, so item grows to 400.
                        var neighbourItem = allNeighbours.FirstOrDefault();
                        if (neighbourItem != null)
                        {
                            IGPSMatchableItem neighbourItemAgain = itemsToUseForGPSMatching.FirstOrDefault(x => x.GPSMatchableItemId == neighbourItem.GPSMatchableItemId);
                            if (neighbourItemAgain != null)
                            {
                                // A null distance or range makes the gap null, which leaves item
                                // unchanged.
                                double? gpsMatchingRangeMin = (neighbourItem.DistanceToNeighbour -
                                                                (item.GPSMatchingRange + neighbourItemAgain.GPSMatchingRange));

                                if (gpsMatchingRangeMin > 0)
                                {
                                    item.GPSMatchingRange =
                                        (item.GPSMatchingRange + gpsMatchingRangeMin > maxRange
                                            ? maxRange
                                            : item.GPSMatchingRange + gpsMatchingRangeMin);
                                }
                            }
                        }
                    }
                }
                // The status is set once per item in this loop; a later item's pass can still
                // change this item's range as a neighbour without recomputing its status.
                PopulateGpsMatchingStatus(item, maxRange, minProximity);
            }
        }

        /// <summary>
        /// Returns and stores a range for itemToInvestigate from its nearest neighbour, recursing
        /// along nearest neighbours until two items are each other's nearest. Example: A's nearest
        /// is B at 300 m, B's nearest is C at 200 m, and C's nearest is B. C gets 100, B gets 200 -
        /// 100 = 100, and A gets 300 - 100 = 200, each raised to minProximity if lower.
        /// </summary>
        private static double? GetGPSMatchingRanges<T>(IGPSMatchableItem itemToInvestigate, IList<T> items, int parentId, double maxRange, double minProximity) where T : IGPSMatchableItem
        {
            double? gpsMatchingRange;
            try
            {
                PopulateNeighboursDictionary(itemToInvestigate, items, maxRange);

                IList<IGPSMatchableItem> allNeighbours;
                if (itemsAndNeighbours.TryGetValue(itemToInvestigate.GPSMatchableItemId, out allNeighbours))
                {
                    var neighbourItem = allNeighbours.OrderBy(x => x.DistanceToNeighbour).FirstOrDefault();
                    if (neighbourItem != null)
                    {
                        // The chain has reached the caller, so this mutual nearest pair splits
                        // their distance in half, floored at minProximity.
                        if (parentId == neighbourItem.GPSMatchableItemId)
                        {
                            itemToInvestigate.GPSMatchingRange = (neighbourItem.DistanceToNeighbour / 2) > minProximity ? (neighbourItem.DistanceToNeighbour / 2) : minProximity;
                        }
                        else
                        {
                            // The distance is read before the recursive call, which rescans from
                            // the neighbour and overwrites DistanceToNeighbour fields. A null
                            // result throws on Value and ends in the catch.
                            var gpsMatchingRangeTemp = neighbourItem.DistanceToNeighbour - GetGPSMatchingRanges(neighbourItem, items, itemToInvestigate.GPSMatchableItemId, maxRange, minProximity).Value;
                            itemToInvestigate.GPSMatchingRange = gpsMatchingRangeTemp > minProximity ? gpsMatchingRangeTemp : minProximity;
                        }

                        gpsMatchingRange = itemToInvestigate.GPSMatchingRange;
                    }
                    else
                    {
                        itemToInvestigate.GPSMatchingRange = maxRange;
                        gpsMatchingRange = itemToInvestigate.GPSMatchingRange;
                    }
                }
                else
                {
                    // No dictionary entry means nothing lies within twice maxRange, so the item
                    // gets the full maxRange.
                    itemToInvestigate.GPSMatchingRange = maxRange;
                    gpsMatchingRange = itemToInvestigate.GPSMatchingRange;
                }
            }
            catch (Exception)
            {
                // Any failure, including one deeper in the recursion, yields null for the caller.
                gpsMatchingRange = null;
            }
                
            return gpsMatchingRange;
        }

        /// <summary>
        /// Collects every other item closer than twice maxRange, the farthest apart two circles of
        /// radius maxRange can be and still overlap. It stores that list under itemToInvestigate's
        /// id and overwrites each neighbour's DistanceToNeighbour with its distance to
        /// itemToInvestigate. Failures are swallowed.
        /// </summary>
        private static void PopulateNeighboursDictionary<T>(IGPSMatchableItem itemToInvestigate, IList<T> items, double maxRange) where T : IGPSMatchableItem
        {
            try
            {
                // Items are compared by id, so another item sharing the id is never counted as a
                // neighbour.
                var itemsToInvestigateEvaluatedAgainst = items.Where(x => x.GPSMatchableItemId != itemToInvestigate.GPSMatchableItemId).ToList();

                IList<IGPSMatchableItem> neighbours = new List<IGPSMatchableItem>();
                foreach (var itemToInvestigateEvaluatedAgainst in itemsToInvestigateEvaluatedAgainst)
                {
                    var distance = GetDistance(itemToInvestigate.Latitude, itemToInvestigate.Longitude,
                            itemToInvestigateEvaluatedAgainst.Latitude, itemToInvestigateEvaluatedAgainst.Longitude);
                    if (distance != null)
                    {
                        if (distance < maxRange * 2)
                        {
                            itemToInvestigateEvaluatedAgainst.DistanceToNeighbour = distance.Value;
                            neighbours.Add(itemToInvestigateEvaluatedAgainst);
                        }
                    }
                }

                // An empty result removes any earlier entry for this id.
                if (neighbours.Count <= 0) {itemsAndNeighbours.Remove(itemToInvestigate.GPSMatchableItemId); return;}
                if (itemsAndNeighbours.ContainsKey(itemToInvestigate.GPSMatchableItemId))
                {
                    itemsAndNeighbours[itemToInvestigate.GPSMatchableItemId] = neighbours;
                }
                else
                {
                    itemsAndNeighbours.Add(itemToInvestigate.GPSMatchableItemId, neighbours);
                }
            }
            catch (Exception)
            {
                //swallow exception.  
            }
        }

        /// <summary>
        /// Returns metres between two points by a flat-earth approximation: 69.1 miles per degree
        /// of latitude, longitude degrees scaled by the cosine of latitudeB (57.3 degrees per
        /// radian), combined by Pythagoras, then 1609.344 metres per mile. For example, 0.01
        /// degrees of latitude apart gives 0.691 miles, about 1112 m.
        /// </summary>
        public static double? GetDistance(
            double? latitudeA, 
            double? longitudeA,
            double? latitudeB, 
            double? longitudeB)
        {
            if (CoordinateHelper.ValidateCoordinate(latitudeA, longitudeA) && CoordinateHelper.ValidateCoordinate(latitudeB, longitudeB)) 
            {
                return Math.Pow(
                           Math.Pow(69.1 * (latitudeA.Value - latitudeB.Value), 2) +
                           Math.Pow(69.1 * (longitudeA.Value - longitudeB.Value)
                                    * Math.Cos(latitudeB.Value / (57.3)), 2),
                           0.5)
                       * 1609.344;
            }

            // Null when either point fails validation, including a point at exactly (0, 0).
            return null;
        }

        /// <summary>
        /// The checks run in order and the first that applies wins: invalid limits, disabled
        /// matching, missing range, then the range test.
        /// </summary>
        public static void PopulateGpsMatchingStatus<T>(T item, double maxRange, double minProximity) where T: IGPSMatchableItem
        {
            if (maxRange < minProximity || maxRange <= 0 || minProximity <= 0)
            {
                item.GPSMatchingRangeStatus = GPSMatchingRangeStatusEnum.NotSet;
                return;
            }

            if (item.DisableAutoGPSMatching)
            {
                item.GPSMatchingRangeStatus = GPSMatchingRangeStatusEnum.AutoGpsMatchingDisabled;
                return;
            }

            if (!item.GPSMatchingRange.HasValue)
            {
                item.GPSMatchingRangeStatus = GPSMatchingRangeStatusEnum.NotSet;
                return;
            }

            // OK needs a range strictly above minProximity, so with minProximity 50 and maxRange
            // 500, a range clamped to 50 gives LessThanMinProximity while 500 gives OK.
            if (item.GPSMatchingRange > minProximity && item.GPSMatchingRange <= maxRange)
            {
                item.GPSMatchingRangeStatus = GPSMatchingRangeStatusEnum.OK;
                return;
            }

            if (item.GPSMatchingRange <= minProximity)
            {
                item.GPSMatchingRangeStatus = GPSMatchingRangeStatusEnum.LessThanMinProximity;
                return;
            }
            
            item.GPSMatchingRangeStatus = GPSMatchingRangeStatusEnum.InvalidRange;
        }

        /// <summary>
        /// Returns the one OK-status item whose range contains the given point; no match or several
        /// matches give default(T).
        /// </summary>
        public static T MatchToItemWithinRange<T>(double latitude, double longitude, IList<T> itemsToMatchAgainst) where T : IGPSMatchableItem
        {
            T matchedItem = default(T);
            List<T> matchedItems= new List<T>();

            // Items without a range, or with any status other than OK, never match.
            foreach (var itemToMatchAgainst in itemsToMatchAgainst.Where(x => x.GPSMatchingRange.HasValue && x.GPSMatchingRangeStatus == GPSMatchingRangeStatusEnum.OK))
            {
                var distance = GetDistance(latitude, longitude, itemToMatchAgainst.Latitude, itemToMatchAgainst.Longitude);
                if (distance != null)
                {
                    // A point exactly at the range distance still matches.
                    if (distance <= itemToMatchAgainst.GPSMatchingRange)
                    {
                        matchedItems.Add(itemToMatchAgainst);
                    }
                }
            }

            if (matchedItems.Count == 1)
            {
                matchedItem = matchedItems[0];
            }

            return matchedItem;
        }
    }
}
