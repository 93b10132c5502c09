/*
 * Holds one flag: a level, a description, and whether it prevents an action.
 */
namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class RouteItemFlagEntity
    {
        public FlagLevel Level { get; set; }
        public string Description { get; set; }
        public bool IsActionPrevented { get; set; }
    }
}
