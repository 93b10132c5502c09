/*
 * Byte codes for the arm reader's command and status bytes.
 */
namespace SYNOLIO.Mobile.Client.RFID.ArmReader
{
    public enum Command
    {
        ClearPacketNumber = 0x10,
        ReadData = 0x20,
        WriteData = 0x21,
        DeviceSendsData = 0x22,
        Unknown1 = 0x23,
        Unknown2 = 0x24,
        ReadTime = 0x30,
        WriteTime = 0x31,
        DeviceRequestsTime = 0x32,
        ReadAllData = 0x50
    }

    /// <summary>
    /// The values match the ASCII control codes ENQ, ACK and NAK, so a received status byte can be
    /// cast straight to this enum.
    /// </summary>
    public enum Status
    {
        ENQ = 0x05,
        ACK = 0x06,
        NACK = 0x15
    }
}
