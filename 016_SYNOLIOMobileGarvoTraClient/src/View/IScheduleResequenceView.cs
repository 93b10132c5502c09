using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;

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
