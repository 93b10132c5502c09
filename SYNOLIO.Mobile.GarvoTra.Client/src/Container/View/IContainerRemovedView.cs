/*
 * Contract for a view that lists tip locations and lets the chosen one be read and set.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Container.View
{
    public interface IContainerRemovedView
    {
        TipLocationEntity GetSelectedTipLocation();
        void SetSelectedTipLocation(TipLocationEntity TipLocation);

        void SetTipLocations(IList<TipLocationEntity> TipLocations);
    }
}
