using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.Collection;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Collection.View
{
    public interface IFlexiblePrePricedJobEditorView : ICollectionJobEditorView
    {
        Action<int> RemoveCombination { get; set; }
        Action<JobContainerTypeMaterialCombination> UpdateCombination { get; set; }
    }
}
