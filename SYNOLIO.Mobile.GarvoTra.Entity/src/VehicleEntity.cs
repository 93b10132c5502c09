using System;
using System.Collections.Generic;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Basic details of a Vehicle.  Used to instantiate a container hopper
    /// </summary>
    [Serializable]
    public class VehicleEntity : BaseVehicleEntity
    {
        /// <summary>
        /// Odometer reading as an integer.
        /// </summary>
        public int OdometerData { get; set; }

        public int? SubContractorId { get; set; }

        public List<int> LinkedOutletIds { get; set; }

        public List<CompanyOutletEntity> CompanyOutlets { get; set; }

        public bool DvrEnabled { get; set; }

        /// <summary>
        /// Null means no delay value was sent.
        /// </summary>
        public int? DvrPhotoDelay { get; set; }
    }
}
