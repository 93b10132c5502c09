using System;

namespace SYNOLIO.Mobile.Entity
{
	/// <summary>
	/// Represents the <see cref="MobileEntity"/> that is saved to persisted storage.
	/// </summary>
	public class SaveRequestEventArgs : EventArgs
    {
        /// <summary>
        /// The setter is private, so the entity can only be set through the constructor.
        /// </summary>
        public MobileEntity Entity { get; private set; }

        public SaveRequestEventArgs(MobileEntity entity)
        {
            this.Entity = entity;
        }
    }
}
