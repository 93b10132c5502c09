/*
 * Adds serial-port GPS settings to the shared configuration: a port name, plus baud rate, data
 * bits, parity, stop bits and handshake as integers.
 */
namespace SYNOLIO.Mobile.Client.Configuration
{
    public interface IWindowsConfigurationCollection : IConfigurationCollection
    {
        // GPS settings

        string GPSComPort { get; set; }
        int GPSComBaudRate { get; set; }
        int GPSComDataBits { get; set; }
        int GPSComParity { get; set; }
        int GPSComStopBits { get; set; }
        int GPSComHandshakeType { get; set; }
    }
}
