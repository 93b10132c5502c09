/*
 * View contract for demo setup: the controller assigns the three actions as button handlers,
 * pushes demo names, progress and running state, and reads the chosen name back through
 * GetDemoName.
 */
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
