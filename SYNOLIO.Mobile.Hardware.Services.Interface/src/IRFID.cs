/*
 * Holds an RFID tag as text, shared by the lift record types.
 */
namespace SYNOLIO.Mobile.Hardware.Services.Interface
{
    public interface IRFID
    {
        string Tag { get; set; }
    }
}
