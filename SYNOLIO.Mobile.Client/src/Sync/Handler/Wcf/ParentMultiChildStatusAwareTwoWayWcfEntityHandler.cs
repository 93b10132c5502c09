/*
 * Status-aware two-way handler for a parent entity type that has two child entity types, each with
 * its own child handler. Complete, ConfirmCancel and Reject first apply the base behaviour to the
 * parent. Each then broadcasts one request per child type for that parent's children, with a
 * callback that applies the same operation to every child through the matching child handler. The
 * ChildType1 request is broadcast before the ChildType2 request. When the callbacks run depends on
 * whatever handles the broadcast message.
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
    public class ParentMultiChildStatusAwareTwoWayWcfEntityHandler<ParentType, ChildType1, ChildType2> : StatusAwareTwoWayWcfEntityHandler<ParentType>
    where ParentType : StatusAwareMobileEntity, new()
    where ChildType1 : StatusAwareMobileEntity, IChildMobileEntity, new()
    where ChildType2 : StatusAwareMobileEntity, IChildMobileEntity, new()
    {
        /// <summary>
        /// Receives Complete, ConfirmCancel or Reject for each ChildType1 child returned for a
        /// parent; childHandler2 does the same for ChildType2.
        /// </summary>
        private readonly StatusAwareTwoWayWcfEntityHandler<ChildType1> childHandler1;
        private readonly StatusAwareTwoWayWcfEntityHandler<ChildType2> childHandler2;

        public ParentMultiChildStatusAwareTwoWayWcfEntityHandler(IBroadcastController broadcastController,
            ILocalDataManager localDataManager,
            string webServiceUrl,
            string device,
            string appVersion,
            AuthenticationToken authToken,
            bool sendOutboundItemsIndividually,
            IStringEncryptor encryptor,
            StatusAwareTwoWayWcfEntityHandler<ChildType1> childHandler1,
            StatusAwareTwoWayWcfEntityHandler<ChildType2> childHandler2,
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
            this.childHandler1 = childHandler1;
            this.childHandler2 = childHandler2;
        }

        /// <summary>
        /// Generic over the child type so one helper serves both child types. The callback receives
        /// the list of children of type T found for the parent.
        /// </summary>
        private void GetChildren<T>(ParentType parent, Action<IList<T>> callback) where T : StatusAwareMobileEntity, IChildMobileEntity, new()
        {
            var getChildrenMessage = new GetEntitiesByParentTemplateMessage<T>(parent, callback)
            {
                //Callback is run after the base handler has received the children of type T
                //Call a method specific to ChildType1 in the child handler for each child
                //so the child handler can complete the child the same way the parent is completed in this handler 
            };

            Broadcast(getChildrenMessage);
        }

        public override void Complete(ParentType item)
        {
            // The parent is handled before its children are requested, so if the base call throws,
            // no child request is broadcast.
            base.Complete(item);

            GetChildren<ChildType1>(item, children =>
            {
                foreach (var child in children)
                {
                    childHandler1.Complete(child);
                }
            });

            GetChildren<ChildType2>(item, children =>
            {
                foreach (var child in children)
                {
                    childHandler2.Complete(child);
                }
            });
        }

        public override void ConfirmCancel(ParentType item)
        {
            base.ConfirmCancel(item);

            // Same pattern as Complete: after the parent, each child of either type gets
            // ConfirmCancel through its own handler.
            GetChildren<ChildType1>(item, children =>
            {
                foreach (var child in children)
                {
                    childHandler1.ConfirmCancel(child);
                }
            });

            GetChildren<ChildType2>(item, children =>
            {
                foreach (var child in children)
                {
                    childHandler2.ConfirmCancel(child);
                }
            });
        }

        public override void Reject(ParentType item)
        {
            base.Reject(item);

            // Rejection cascades the same way. With two ChildType1 children and one ChildType2
            // child, childHandler1.Reject runs twice and childHandler2.Reject runs once.
            GetChildren<ChildType1>(item, children =>
            {
                foreach (var child in children)
                {
                    childHandler1.Reject(child);
                }
            });

            GetChildren<ChildType2>(item, children =>
            {
                foreach (var child in children)
                {
                    childHandler2.Reject(child);
                }
            });
        }
    }
}
