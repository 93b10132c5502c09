/*
 * Status-aware two-way handler for a parent entity type with one child entity type. Complete,
 * ConfirmCancel and Reject apply the base behaviour to the parent first. Each then broadcasts a
 * request for that parent's children, whose callback applies the same operation to every child
 * through the child handler. The two constructors differ only in whether an inbound handler is
 * passed on to the base.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Security;
using System;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.Client.Sync.Handler.Wcf
{
    public class ParentStatusAwareTwoWayWcfEntityHandler<ParentType, ChildType> : StatusAwareTwoWayWcfEntityHandler<ParentType>
    where ParentType : StatusAwareMobileEntity, new()
    where ChildType : StatusAwareMobileEntity, IChildMobileEntity, new()
    {
        /// <summary>
        /// Handles the cascaded Complete, ConfirmCancel and Reject calls for each child returned
        /// for a parent.
        /// </summary>
        private readonly StatusAwareTwoWayWcfEntityHandler<ChildType> childHandler;

        public ParentStatusAwareTwoWayWcfEntityHandler(IBroadcastController broadcastController,
            ILocalDataManager localDataManager,
            string webServiceUrl,
            string device,
            string appVersion,
            AuthenticationToken authToken,
            bool sendOutboundItemsIndividually,
            IStringEncryptor encryptor,
            StatusAwareTwoWayWcfEntityHandler<ChildType> childHandler)
            : base(broadcastController,
                localDataManager,
                webServiceUrl,
                device,
                appVersion,
                authToken,
                sendOutboundItemsIndividually,
                encryptor)
        {
            this.childHandler = childHandler;
        }

        /// <summary>
        /// Passes the given inbound handler to the base; the other constructor calls the base
        /// overload that takes none.
        /// </summary>
        public ParentStatusAwareTwoWayWcfEntityHandler(IBroadcastController broadcastController,
            ILocalDataManager localDataManager,
            string webServiceUrl,
            string device,
            string appVersion,
            AuthenticationToken authToken,
            bool sendOutboundItemsIndividually,
            IStringEncryptor encryptor,
            StatusAwareTwoWayWcfEntityHandler<ChildType> childHandler,
            IInboundEntityHandler<ParentType> inboundHandler)
            : base(broadcastController,
                localDataManager,
                webServiceUrl,
                device,
                appVersion,
                authToken,
                sendOutboundItemsIndividually,
                encryptor,
                inboundHandler)
        {
            this.childHandler = childHandler;
        }
        /// <summary>
        /// The parent and the callback travel in the broadcast message. The callback runs when a
        /// receiver of that message invokes it with the child list.
        /// </summary>
        private void GetChildren(ParentType parent, Action<IList<ChildType>> callback)
        {
            var getChildrenMessage = new GetEntitiesByParentTemplateMessage<ChildType>(parent, callback)
            {
                //Callback is run after the base handler has received the children of type ChildType
                //Call a method specific to ChildType in the child handler for each child
                //so the child handler can complete the child the same way the parent is completed in this handler
            };

            Broadcast(getChildrenMessage);
        }

        public override void Complete(ParentType item)
        {
            // The base runs first, so the parent's own completion happens before its children are
            // requested.
            base.Complete(item);

            GetChildren(item, children =>
            {
                foreach (var child in children)
                {
                    childHandler.Complete(child);
                }
            });
        }

        public override void ConfirmCancel(ParentType item)
        {
            base.ConfirmCancel(item);

            // Each child gets ConfirmCancel from the child handler, mirroring what was done to the
            // parent.
            GetChildren(item, children =>
            {
                foreach (var child in children)
                {
                    childHandler.ConfirmCancel(child);
                }
            });
        }

        public override void Reject(ParentType item)
        {
            base.Reject(item);

            // With three children returned, childHandler.Reject runs three times, once per child,
            // in list order.
            GetChildren(item, children =>
            {
                foreach (var child in children)
                {
                    childHandler.Reject(child);
                }
            });
        }
    }
}
