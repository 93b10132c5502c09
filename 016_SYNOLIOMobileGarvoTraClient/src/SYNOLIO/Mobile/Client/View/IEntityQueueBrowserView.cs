using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Resources;
using SYNOLIO.Mobile.Client.Sync;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.View
{
    public interface IEntityQueueBrowserView : IView
    {
        Action OpenEntityEditor { get; set; }
        Action EntityTypeChanged { get; set; }
        SYNOLIO.Mobile.Entity.IMobileEntity GetSelectedEntity();
        string GetSelectedEntityType();
        void SetEntities(IList<SYNOLIO.Mobile.Entity.IMobileEntity> entities, Sync.EntityQueue? queueType);
        void SetEntityTypes(string[] entityTypes);
    }
}
