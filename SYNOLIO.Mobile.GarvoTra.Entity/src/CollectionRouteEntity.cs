namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    using System;
    using System.Collections.Generic;

    /*
     * Object to model a collection route for use on the mobile device.
     * Includes all base property specifications in RouteEntity.
     */
    [Serializable]
    public class CollectionRouteEntity : RouteEntity
    {
        /// <summary>
        /// Completion details, filled in once the route is finished.
        /// </summary>
        public string CompletedByUserName { get; set; }

        public string CompletedByVehicleCode { get; set; }

        public int CompletedByVehicleId { get; set; }

        /*
         * User location on route completion
         */
        public double? Latitude { get; set; }

        /*
        * User location on route completion
        */
        public double? Longitude { get; set; }

        /// <summary>
        /// Null unless set. An empty list means no crew was expected.
        /// </summary>
        public List<int> ExpectedCrewMemberIds { get; set; }
    }
}
