/*
 * Shares one static list of seven event entity types, from EnRoute through Completed and
 * Incomplete, for code to test job state against.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Util;

public class RouteConstants
{
    public static readonly List<EventEntityTypeEnum> ActiveJobStates = new()
    {
        EventEntityTypeEnum.EnRoute,
        EventEntityTypeEnum.ExtraProductTipped,
        EventEntityTypeEnum.Arrived,
        EventEntityTypeEnum.Tipping,
        EventEntityTypeEnum.Leaving,
        EventEntityTypeEnum.Completed,
        EventEntityTypeEnum.Incomplete
    };
}
