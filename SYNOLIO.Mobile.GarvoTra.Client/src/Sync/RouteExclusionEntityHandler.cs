/*
 * Inbound-only WCF handler for route exclusions. Before returning the pulled list, it gives each
 * exclusion whose Id is 0 a local Id from the data manager's GetNextId.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Sync.Handler.Wcf;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Security;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using System.Collections.Generic;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Sync.Handler;

namespace SYNOLIO.Mobile.GarvoTra.Client.Sync
{
    public class RouteExclusionEntityHandler : InboundWcfEntityHandler<RouteExclusionEntity>
    {

        public RouteExclusionEntityHandler(IBroadcastController broadcastController, ILocalDataManager dataManager, string serverAddress, string deviceName, string applicationVersion, AuthenticationToken authToken, IStringEncryptor stringEncrypter)
            : base(broadcastController, dataManager, serverAddress, deviceName, applicationVersion, authToken, stringEncrypter, true)
        {

        }

        public override IList<RouteExclusionEntity> PullInboundEntities(object requestParameters)
        {
            var items = base.PullInboundEntities(requestParameters);

            if (items != null)
            {
                foreach (var item in items)
                {
                    // Only items with Id 0 get a new Id. Items that already have an Id keep it,
                    // and a null list is returned unchanged.
                    if (item.GetId() == 0)
                        item.SetId(DataManager.GetNextId<RouteExclusionEntity>());
                }
            }

            return items;
        }
    }
}
