/*
 * Mobile entity that also carries a settable deletion flag.
 */
namespace SYNOLIO.Mobile.Entity
{
    public interface IDeletableEntity : IMobileEntity
    {
        bool IsDeleted { get; set; }
    }
}
