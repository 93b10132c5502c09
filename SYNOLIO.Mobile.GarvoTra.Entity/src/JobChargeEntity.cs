/*
 * Describes a charge on a job by name and UOMName, with an expected quantity and an actual
 * quantity that stays null until it is set.
 */
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
	public class JobChargeEntity
	{
		public int JobChargeId { get; set; }
		public string Name { get; set; }
		public string UOMName { get; set; }
		public bool IsExpected { get; set; }
		public decimal ExpectedQuantity { get; set; }
		public decimal? ActualQuantity { get; set; }
	}
}
