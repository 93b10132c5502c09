/*
 * Kinds of haptic feedback for a scanned item. The later names are aliases; for example,
 * ScanSuccess and OkNeedMore both equal Ok.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public enum ScannedItemHapticFeedbackType
    {
        Error,
        Ok,
        ExpectedQuantityReached,
        OkNeedMore = Ok,
        ScanUnexpectedItem = Error,
        ScanSuccess = Ok,
        JobCompletion = ExpectedQuantityReached
    }
}
