namespace SYNOLIO.Mobile.Client.HardwareIntegration
{
    using SYNOLIO.Portable.Message.Signing;

    /// <summary>
    /// The stop-list CRC, computed as the hardware services compute it.
    /// </summary>
    public static class CrcExtensions
    {
        public static ushort ComputeCRC(this byte[] data, uint crc)
        {
            return MicroCRC.ComputeCRC(data, (ushort)crc);
        }

        public static short ToShort(this ushort crc)
        {
            return unchecked((short)crc);
        }
    }
}
