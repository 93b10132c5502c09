/*
 * Inherits everything from MessageView, with an empty body, and adds the IScheduleMessageView
 * interface.
 */
using SYNOLIO.Mobile.GarvoTra.Client.View;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    public class ScheduleMessageView : MessageView, IScheduleMessageView
    {
    }
}
