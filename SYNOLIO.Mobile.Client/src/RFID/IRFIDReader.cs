/*
 * Raw bytes go in through ProcessReceivedData, read tags leave as text through TagRead, and
 * outgoing bytes leave through SendData; both outputs are settable delegates.
 */
namespace SYNOLIO.Mobile.Client.RFID
{
    public interface IRFIDReader
    {
        Action<string> TagRead { get; set; }
        Action<byte[]> SendData { get; set; }

        void ProcessReceivedData(byte[] data);
    }
}
