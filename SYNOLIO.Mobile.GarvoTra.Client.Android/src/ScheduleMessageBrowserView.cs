/*
 * Reuses MessageBrowserView unchanged, adding only the IScheduleMessageBrowserView interface to
 * its type.
 */
using SYNOLIO.Mobile.GarvoTra.Client.View;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{

    public class ScheduleMessageBrowserView : MessageBrowserView, IScheduleMessageBrowserView
    {        
    }
}
