using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.GPSMatching;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Resources;

namespace SYNOLIO.Mobile.Client.View
{
    public interface IDemoConfigurationView : IView
    {
        Action StartDemo { get; set; }
        Action StartNormally { get; set; }
        Action ContinueDemo { get; set; }
        void SetDemoNames(string[] demoNames);
        void SetCurrentDemoName(string demoName);
        void SetIsDemoCurrentlyRunning(bool isRunningADemo);
        string GetDemoName();
        void SetDemoLoadProgress(string message, bool isComplete);
    }
}
