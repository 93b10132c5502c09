/*
 * Two-way status handler for a parent entity type that passes each status change on to that
 * parent's child entities. Children are found by filtering the child handler's inbound queue on
 * ParentId against the parent's id. Complete, ConfirmCancel and Reject each apply the base
 * behaviour to the parent first and then call the same operation on every child found. Children
 * that are not in the child handler's inbound queue are not touched.
 */
using System
    .Collections.Generic;
using System.Linq;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Sync.Handler
{
    public class ParentStatusAwareTwoWayEntityHandler<ParentType, ChildType> : StatusAwareTwoWayEntityHandler<ParentType>
        where ParentType : StatusAwareMobileEntity, new()
        where ChildType : StatusAwareMobileEntity, IChildMobileEntity, new()
    {
        private StatusAwareTwoWayEntityHandler<ChildType> childHandler;

        public ParentStatusAwareTwoWayEntityHandler(IBroadcastController broadcastController, IInboundEntityHandler<ParentType> inboundHandler,
            IOutboundEntityHandler<ParentType> outboundHandler, StatusAwareTwoWayEntityHandler<ChildType> childHandler) : base(broadcastController, inboundHandler, outboundHandler)
        {
            this.childHandler = childHandler;
        }

        public IList<ChildType> GetChildren(ParentType parent)
        {
            // ToList builds a separate list, so the loops below enumerate that copy and not the
            // queue the child handler changes. A parent with no matching children gives an empty
            // list, and then only the parent is updated.
            return childHandler.GetInboundQueue().Where(c => ((IChildMobileEntity)c).ParentId == parent.GetId()).ToList();
        }

        public override void Complete(ParentType item)
        {
            // The parent goes first; if the base call throws, no child is updated.
            base.Complete(item);
            foreach (var child in GetChildren(item))
            {
                childHandler.Complete(child);
            }
        }

        public override void ConfirmCancel(ParentType item)
        {
            base.ConfirmCancel(item);
            foreach (var child in GetChildren(item))
            {
                childHandler.ConfirmCancel(child);
            }
        }

        public override void Reject(ParentType item)
        {
            base.Reject(item);
            foreach (var child in GetChildren(item))
            {
                childHandler.Reject(child);
            }
        }
    }
}
