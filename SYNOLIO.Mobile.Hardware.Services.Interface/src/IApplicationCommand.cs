/*
 * Defines a record that carries an application command and the time it was requested.
 */
namespace SYNOLIO.Mobile.Hardware.Services.Interface
{
    using System;

    public enum ApplicationCommand
    {
        Undefined = 0,
        Shutdown = 1
    }

    public interface IApplicationCommand : IRecord
    {
        ApplicationCommand Command { get; set; }
        DateTime RequestDateTime { get; set; }
    }
}
