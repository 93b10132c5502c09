/*
 * Base reason picker that reports the chosen reason or Cancel, is filled with reasons, and holds a
 * RejectReasonId.
 */
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IReasonSelectorView : IView
    {
        Action<ReasonEntity> SelectReason { get; set; }
        Action Cancel { get; set; }
        int RejectReasonId { get; set; }
        void SetReasons(List<ReasonEntity> reasons);
    }
}
