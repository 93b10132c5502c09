/*
 * View contract for diagnostics: RunDiagnostics passes the controller a string, and the controller
 * then sets results, reads them back and updates progress.
 */
using SYNOLIO.Mobile.Entity;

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
