/*
 * Pairs an owner type with an owner ID that may be null.
 */
namespace SYNOLIO.Mobile.Entity
{
	public class EntityOwnerDetails
    {
        public EntityOwnerType OwnerType { get; set; }

        public int? OwnerId { get; set; }
    }
}
