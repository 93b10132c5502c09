/*
 * Mobile entity that also exposes a settable Description string.
 */
namespace SYNOLIO.Mobile.Entity
{
    public interface IListableEntity : IMobileEntity
    {
        string Description { get; set; }
    }
}
