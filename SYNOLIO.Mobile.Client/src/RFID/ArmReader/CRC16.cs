/*
 * Computes a 16-bit CRC bit by bit from a caller-supplied start value, so a checksum can continue
 * across buffers; only the first length bytes are read.
 */
namespace SYNOLIO.Mobile.Client.RFID.ArmReader
{
    /// <summary>
    /// CRC-CCITT (polynomial 0x1021, most significant bit first).
    /// </summary>
    public static class CRC16
    {
        public static ushort CRC_ccitt(ushort crc, byte[] data, ushort length)
        {
            for (int i = 0; i < length; i++)
            {
                crc ^= (ushort)(data[i] << 8);
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
                }
            }
            return crc;
        }
    }
}
