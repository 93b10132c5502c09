/*
 * Tests GpsMatchingUtils on stops placed known distances apart along one meridian: each stop's
 * range comes from the gap to its nearest neighbour, held to a maximum, and a position matches a
 * stop only inside that range.
 */
using System.Collections.Generic;
using SYNOLIO.GPSMatching;
using Xunit;

namespace GarvoTra.Tests
{
    public class GpsMatchingTests
    {
        // Metres per degree of latitude in GpsMatchingUtils.GetDistance.
        const double MetresPerDegree = 69.1 * 1609.344;

        class Stop : IGPSMatchableItem
        {
            public int GPSMatchableItemId { get; set; }
            public double? Latitude { get; set; }
            public double? Longitude { get; set; }
            public bool DisableAutoGPSMatching { get; set; }
            public double? DistanceToNeighbour { get; set; }
            public double? GPSMatchingRange { get; set; }
            public GPSMatchingRangeStatusEnum GPSMatchingRangeStatus { get; set; }
        }

        /// <summary>
        /// Puts a stop the given metres north of latitude 51 at longitude 1, using the same
        /// metres-per-degree as the utility, so distances it computes equal the metres passed here.
        /// </summary>
        static Stop At(int id, double metresNorth) => new Stop { GPSMatchableItemId = id, Latitude = 51 + metresNorth / MetresPerDegree, Longitude = 1 };

        [Fact]
        public void NeighboursSplitTheGapAndMatchOnlyWithinRange()
        {
            var a = At(301, 0);
            var b = At(302, 300);
            var stops = new List<Stop> { a, b };

            GpsMatchingUtils.PopulateGpsMatchingRanges(stops, 200, 20);

            // Stops 300 m apart each get half the gap, 150 m, below the 200 m maximum; a point 100
            // m north of a is matched to a, and one 200 m south lies outside every range.
            Assert.Equal(150, a.GPSMatchingRange.Value, 3);
            Assert.Equal(GPSMatchingRangeStatusEnum.OK, a.GPSMatchingRangeStatus);
            Assert.Same(a, GpsMatchingUtils.MatchToItemWithinRange(At(0, 100).Latitude.Value, 1, stops));
            Assert.Null(GpsMatchingUtils.MatchToItemWithinRange(At(0, -200).Latitude.Value, 1, stops));
        }

        [Fact]
        public void StopWithNoNeighbourLeftGetsTheFullRangeOnTheNextRun()
        {
            var a = At(311, 0);
            GpsMatchingUtils.PopulateGpsMatchingRanges(new List<Stop> { a, At(312, 300) }, 200, 20);

            // Run again on its own, the stop must not keep the 150 m from its earlier neighbour
            // but get the 200 m maximum.
            GpsMatchingUtils.PopulateGpsMatchingRanges(new List<Stop> { a }, 200, 20);

            Assert.Equal(200, a.GPSMatchingRange.Value, 3);
        }
    }
}
