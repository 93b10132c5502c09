/*
 * Plain data holder for one price line on a job, with optional unit and pricing-basis ids and a
 * driver-edit flag that starts out false.
 */
namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class JobPriceEntity
    {
        public int JobPriceId { get; set; }


        public int PriceId { get; set; }
        public string Description { get; set; }

        public bool IsChecked { get; set; }

        public bool IsChangedByDriver { get; set; } = false;

        public int? UnitOfMeasurementId { get; set; }

        public int? PricingBasisId { get; set; }

        public double Qunatity { get; set; }


    }
}
