/*
 * Timed event screen for a miscellaneous time sink, filled with the entity and its selectable
 * reasons.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IMiscTimeSinkView : ITimedEventView
    {
        void SetMiscTimeSink(MiscTimeSinkEntity timeSink);
        void SetMiscTimeSinkReasons(IList<ReasonEntity> reasons);
    }
}
