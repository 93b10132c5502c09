using System;
using System.Linq;

namespace SYNOLIO.Mobile.Entity
{
    /// <summary>
    /// Vehicle routing profile entity for transferring data from the vehicle profile.
    /// </summary>
    [Serializable]
    public class VehicleRoutingProfileEntity
    {
        /// <summary>
        /// Gets or sets the ID.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        public double? Height { get; set; }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        public double? Width { get; set; }

        /// <summary>
        /// Gets or sets the length.
        /// </summary>
        public double? Length { get; set; }

        /// <summary>
        /// Gets or sets the weight.
        /// </summary>
        public double? Weight { get; set; }

        /// <summary>
        /// Gets or sets the number of axles.
        /// </summary>
        public int? NumberOfAxles { get; set; }

        /// <summary>
        /// Gets or sets the maximum weight per axle.
        /// </summary>
        public double? MaxWeightPerAxle { get; set; }
    }
}
