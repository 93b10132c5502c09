/*
 * The abstract base for mobile entities. Subclasses supply an integer ID, a sync direction,
 * whether arrival should notify, and whether to persist. Each instance owns an EntityMetadata
 * created at construction for send tracking. OverwriteWith copies every public settable property
 * from another instance by reflection, and GetMetadata recreates the metadata if it has been
 * cleared.
 */
using System.Reflection;

namespace SYNOLIO.Mobile.Entity
{
    /// <summary>
    /// This is the abstract mobile entity class.
    /// All Mobile entities inherit from this class.
    /// </summary>
    [Serializable]
    public abstract class MobileEntity : IMobileEntity
    {
        public abstract int GetId();

        public abstract void SetId(int id);

        public abstract SyncTypeEnum GetSyncType();

        public abstract bool NotifyOnArrival();

        public abstract bool Persist();

        public EntityMetadata Metadata { get; set; }

        /// <summary>
        /// Creating Metadata here means every subclass instance starts with send-tracking state
        /// without further setup.
        /// </summary>
        protected MobileEntity()
        {
            Metadata = new EntityMetadata();
        }

        public void OverwriteWith(MobileEntity entity)
        {
            var inboundType = entity.GetType();
            var currentType = GetType();

            // Passes when the argument's runtime type equals this type or is an ancestor of it;
            // for example, passing a HardwareLiftEventEntity to another works, but passing a
            // BaseVehicleEntity to a lift event throws.
            if (currentType.Equals(inboundType) == false && inboundType.IsInstanceOfType(this) == false)
            {
                // If thrown, this is a programming error.
                throw new Exception($"The arguments type ({inboundType.FullName}) must be the same or in the inheritance heirarchy of the containing type ({currentType.FullName})");
            }

            // GetSetMethod returns only public setters, so properties with private setters are
            // skipped. Metadata is copied as a reference, so afterwards both entities share one
            // metadata object, and null values overwrite existing ones.
            foreach (var propertyInfo in inboundType.GetProperties())
            {
                if (propertyInfo.GetSetMethod() != null)
                {
                    var value = propertyInfo.GetValue(entity, null);

                    propertyInfo.SetValue(this, value, null);
                }
            }
        }

        /// <summary>
        /// Uses the compile-time T rather than the argument's runtime type, so with T as a base
        /// type only that type's properties are copied.
        /// </summary>
        public void OverwriteWith<T>(T entity)
        {
            if (GetType().Equals(typeof(T)) == false && typeof(T).IsInstanceOfType(this) == false)
            {
                // If thrown, this is a configuration error.
                throw new Exception($"The arguments type ({typeof(T).FullName}) must be the same or in the inheritance heirarchy of the containing type ({GetType().FullName})");
            }

            foreach (PropertyInfo propertyInfo in typeof(T).GetProperties())
            {
                if (propertyInfo.GetSetMethod() != null)
                {
                    var value = propertyInfo.GetValue(entity, null);

                    propertyInfo.SetValue(this, value, null);
                }
            }
        }

        /// <summary>
        /// Defaults to an empty string; the vehicle entity overrides it to return its registration
        /// number.
        /// </summary>
        public virtual string GetDescription()
        {
            return string.Empty;
        }

        /// <inheritdoc/>
        public EntityMetadata GetMetadata()
        {
            // Metadata has a public setter and can be nulled, for instance by OverwriteWith
            // copying a null value, so it is recreated here on demand.
            if (this.Metadata == null)
            {
                this.Metadata = new EntityMetadata();
            }

            return this.Metadata;
        }
    }
}
