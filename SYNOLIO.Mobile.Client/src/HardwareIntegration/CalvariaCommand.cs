namespace SYNOLIO.Mobile.Client.HardwareIntegration
{
    /// <summary>
    /// Commands sent through TriggerCalvariaCommand.
    /// </summary>
    public enum CalvariaCommand
    {
        CustomerArrival,
        CustomerDeparture,
        WakeUp,
        RestartApplication,
    }
}
