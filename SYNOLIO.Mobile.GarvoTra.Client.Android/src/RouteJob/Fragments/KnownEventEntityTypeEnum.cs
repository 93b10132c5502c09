using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments
{
    /// <summary>
    /// Event types the job pages test for by number.
    /// </summary>
    public enum KnownEventEntityTypeEnum
    {
        EventDisposalArrive = EventEntityTypeEnum.QueuedAtDisposal
    }
}
