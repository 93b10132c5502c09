/*
 * Callbacks for a hardware summary fragment's matched and unmatched clicks and its broadcast
 * messages.
 */
using Android.Bluetooth;

using SYNOLIO.Broadcast;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Fragments.Hardware;

public interface IHardwareSummaryFragmentContext
{
    void UnMatchedClick();
    void MatchedClick();
    void Broadcast(IBroadcastMessage message);
}
