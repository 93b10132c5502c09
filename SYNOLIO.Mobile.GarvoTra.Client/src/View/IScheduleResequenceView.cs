/*
 * Contract for a screen that reorders jobs. The job type is a type argument of each generic call
 * rather than of the interface.
 */
using SYNOLIO.Mobile.Client.View;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IScheduleResequenceView : IView
    {
        Action Save { get; set; }
        Action Cancel { get; set; }
        Action MoveUp { get; set; }
        Action MoveDown { get; set; }
        T GetSelectedJob<T>();
        void SetJobs<T>(IList<T> jobs);
        void SetTitle(bool isSchedule);
        void SetSelectedJob<T>(T job);
    }
}
