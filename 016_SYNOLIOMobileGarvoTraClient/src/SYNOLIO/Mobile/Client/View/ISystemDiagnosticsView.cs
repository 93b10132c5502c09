using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Broadcast.Connectivity;
using SYNOLIO.Mobile.Client.Broadcast.Location;
using SYNOLIO.Mobile.Client.Resources;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Security;

namespace SYNOLIO.Mobile.Client.View
{
    public interface ISystemDiagnosticsView : IView
    {
        Action<string> RunDiagnostics { get; set; }
        void SetDiagnostics(IList<SystemDiagnosticsTestEntity> listOfDiagnostics);
        IList<SystemDiagnosticsTestEntity> GetDiagnostics();
        void UpdateProgress(string message, bool dismiss);
    }
}
