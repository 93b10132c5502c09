/*
 * Timed event screen for a refuel, filled with the refuel entity and the list of refuel sites.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IRefuelEventView : ITimedEventView
    {
        void SetRefuelEvent(RefuelEventEntity refuelEventEntity);
        void SetRefuelSites(IList<RefuelSupplierSiteEntity> sites);
    }
}
