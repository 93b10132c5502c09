using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Consumables and Planned parts are functionally identical, so we are just going to map Planned Parts
    /// to Consumables as the Driver UI will act as though these are the same.
    /// </summary>
    public class ContainerRepairPart : IConsumable
    {
        /// <summary>
        /// Planned parts are exposed through IConsumable, so the driver UI treats them like
        /// consumables.
        /// </summary>
        public int ContainerPartId { get; set; }

        public string Description { get; set; }

        public decimal Planned { get; set; }

        /// <summary>
        /// Null until the driver records an actual quantity.
        /// </summary>
        public decimal? Actual { get; set; }

        public int GetId()
        {
            return ContainerPartId;
        }
    }
}
