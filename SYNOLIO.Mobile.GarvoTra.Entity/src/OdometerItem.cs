/*
 * Holds one odometer pair, a start reading and an end reading, under an Id.
 */
namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    using SYNOLIO.Mobile.Entity;

    public class OdometerItem
    {
        public int Id { get; set; }
        public int StartValue { get; set; }
        public int EndValue { get; set; }
    }
}
