/*
 * Reports whether the hardware runs correctly, with status text, per-solution statuses and the
 * stoplist version.
 */
namespace SYNOLIO.Mobile.Hardware.Services.Interface
{
    public interface IHardwareStatus : IRecord
    {
        bool RunningOk { get; set; }
        string Text { get; set; }
        ISolutionStatus[] Solutions { get; set; }
        string StoplistVersion { get; set; }
    }
}
