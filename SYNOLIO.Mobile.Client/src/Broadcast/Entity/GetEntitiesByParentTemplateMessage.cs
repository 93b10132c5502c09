/*
 * Requests entities of one child entity type for a parent template entity, with an AsCopy flag, a
 * result callback and an error callback. The base constructor is internal, so other assemblies
 * build the generic form, which fixes MobileEntityType to typeof(T).
 */
using System;
using System.Collections.Generic;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Broadcast.Entity
{
    public class GetEntitiesByParentTemplateMessage : BroadcastMessage
    {
        public Type MobileEntityType { get; private set; }

        public IMobileEntity ParentEntityTemplate { get; private set; }

        public bool AsCopy { get; private set; }

        public Action<IList<IMobileEntity>> Callback { get; private set; }

        public Action<String> OnErrorCallback { get; set; }

        internal GetEntitiesByParentTemplateMessage(Type mobileEntityType, IMobileEntity parentEntityTemplate, bool asCopy, Action<IList<IMobileEntity>> callback, Action<String> onErrorCallback = null)
        {
            this.MobileEntityType = mobileEntityType;
            this.ParentEntityTemplate = parentEntityTemplate;
            this.AsCopy = asCopy;
            this.Callback = callback;
            this.OnErrorCallback = onErrorCallback;
        }
    }

    public class GetEntitiesByParentTemplateMessage<T> : GetEntitiesByParentTemplateMessage, IAsyncMessage<IList<T>> where T : IChildMobileEntity
    {
        /// <summary>
        /// These hide the base members. The generic constructors pass a null callback and no error
        /// callback to the base, so the base Callback stays null, and the base OnErrorCallback
        /// stays null unless it is set through a base-typed reference.
        /// </summary>
        public new Action<IList<T>> Callback { get; set; }
        public new Action<String> OnErrorCallback { get; set; }

        /// <summary>
        /// Leaves AsCopy false.
        /// </summary>
        public GetEntitiesByParentTemplateMessage(IMobileEntity parentEntityTemplate, Action<IList<T>> callback = null, Action<String> onErrorCallback = null) : base(typeof(T), parentEntityTemplate, false, null)
        {
            this.Callback = callback;
            this.OnErrorCallback = onErrorCallback;
        }

        /// <summary>
        /// Same as the form above, but with an explicit AsCopy.
        /// </summary>
        public GetEntitiesByParentTemplateMessage(IMobileEntity parentEntityTemplate, bool asCopy, Action<IList<T>> callback, Action<String> onErrorCallback = null) : base(typeof(T), parentEntityTemplate, asCopy, null)
        {
            this.Callback = callback;
            this.OnErrorCallback = onErrorCallback;
        }
    }
}
