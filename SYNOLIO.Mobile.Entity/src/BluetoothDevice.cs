namespace SYNOLIO.Mobile.Entity
{
    /// <summary>
    /// Simple Bluetooth device entity for transferring bluetooth device information.
    /// </summary>
    public class BluetoothDevice
    {
        /// <summary>
        /// Gets or sets the name of the Bluetooth device.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the MAC address of the Bluetooth device.
        /// </summary>
        public string Address { get; set; }
    }
}
