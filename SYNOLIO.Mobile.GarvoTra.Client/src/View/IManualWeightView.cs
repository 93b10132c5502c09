/*
 * The manual weight screen reuses the disposal trip view contract unchanged.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IManualWeightView : IDisposalTripView
    {
    }
}
