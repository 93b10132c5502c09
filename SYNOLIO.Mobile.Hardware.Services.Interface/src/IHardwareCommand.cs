namespace SYNOLIO.Mobile.Hardware.Services.Interface
{
    /// <summary>
    /// Data represents one command to be sent to the hardware.
    /// </summary>
    public interface IHardwareCommand : IRecord
    {
        /// <summary>
        /// Name of the possible command
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// Id to match possible response messages coming from hardware (LiftRecord, Alert Message ...) or write information to the logs.
        /// </summary>
        int CycleId { get; set; }
        /// <summary>
        /// The commands values.
        /// </summary>
        string Values { get; set; }
    }
}
