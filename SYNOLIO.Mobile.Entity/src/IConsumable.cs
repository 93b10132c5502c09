/*
 * Consumable with a required Planned quantity and a nullable Actual quantity.
 */
namespace SYNOLIO.Mobile.Entity
{
    public interface IConsumable
    {
        int GetId();

        string Description { get; set; }

        decimal Planned { get; set; }

        decimal? Actual { get; set; }
    }
}
