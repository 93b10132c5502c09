using SYNOLIO.Mobile.Entity.Util;
namespace SYNOLIO.Mobile.Entity
{
    /// <summary>
    /// The mobile entity interface.
    /// </summary>
    public interface IMobileEntity
    {
        /// <summary>
        /// Gets the id.
        /// </summary>
        /// <returns>int value</returns>
        int GetId();

        /// <summary>
        /// Sets the id.
        /// </summary>
        /// <param name="id">Id value</param>
        /// <returns>void</returns>
        void SetId(int id);

        /// <summary>
        /// Gets the sync type.
        /// </summary>
        /// <returns>SyncTypeEnum</returns>
        SyncTypeEnum GetSyncType();

        /// <summary>
        /// Notifies the arrival.
        /// </summary>
        /// <returns>bool value</returns>
        bool NotifyOnArrival();

        /// <summary>
        /// Persists the query.
        /// </summary>
        /// <returns>bool value</returns>
        bool Persist();

        /// <summary>
        /// Gets the description, which is how this entity will appear in a list of entities.
        /// </summary>
        /// <returns>string value</returns>
        string GetDescription();

        /// <summary>
        /// Returns the metadata that describes this entity.
        /// </summary>
        EntityMetadata GetMetadata();
    }
}
