/*
 * Configures a solution by name and class, with an integer log level.
 */
namespace SYNOLIO.Mobile.Hardware.Services.Interface
{
    using System;

    public interface ISolutionConfiguration
    {
        string SolutionName { get; set; }
        Int32 LogLevel { get; set; }
        string SolutionClass { get; set; }
    }
}
