namespace SYNOLIO.Portable.Message.Signing
{
    // A small table-free CRC-16/CCITT (polynomial 0x1021) over a byte array, continuing from the
    // given starting value.
    public static class MicroCRC
    {
        public static ushort ComputeCRC(byte[] data, ushort crc)
        {
            foreach (var b in data)
            {
                crc ^= (ushort)(b << 8);
                for (var i = 0; i < 8; i++)
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
            }

            return crc;
        }
    }
}
