namespace SYNOLIO.Mobile.Hardware.Services.Interface
{
    using System;

    /// <summary>
    /// Levels are powers of two for Flags, but All is 0, so it cannot be tested with HasFlag: every
    /// value matches 0.
    /// </summary>
    [Flags]
    public enum LogLevelValues
    {
        /// <summary>
        /// ALL Log Level will log all logging calls regardless of class type or level.
        /// </summary>
        All = 0,

        /// <summary>
        /// DEBUG Log Level will log all debug, error, and fatal logging calls.
        /// </summary>
        Debug = 1,

        /// <summary>
        /// INFO Log Level will log all info, error, and fatal logging calls.
        /// </summary>
        Info = 2,

        /// <summary>
        /// WARN Log Level will log all warning, error, and fatal logging calls.
        /// </summary>
        Warn = 4,

        /// <summary>
        /// ERROR Log Level will log all error and fatal logging calls.
        /// </summary>
        Error = 8,

        /// <summary>
        /// FATAL Log Level will log all fatal logging calls.
        /// </summary>
        Fatal = 16,

        /// <summary>
        /// OFF Log Level will log all <b>NO</b> logging calls. 
        /// </summary>
        Off = 32
    }
}
