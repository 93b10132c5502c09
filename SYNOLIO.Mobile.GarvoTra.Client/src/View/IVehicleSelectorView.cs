/*
 * Contract for a vehicle selector that only shows and ends a loading state.
 */
using SYNOLIO.Mobile.Client.View;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IVehicleSelectorView : IView
    {
        void InitiateLoadingUI();
        void CompleteLoadingUI();
    }
}
