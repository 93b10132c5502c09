namespace SYNOLIO.Mobile.Entity
{
    /// <summary>
    /// Interface for entities to load thier parent if required.
    /// </summary>
    public interface IChildMobileEntity : IMobileEntity
    {
        /// <summary>
        /// The id of the parent.
        /// </summary>
        int ParentId { get; set; }
    }
}
