/*
 * Defines an error as a numeric code paired with a message.
 */
namespace SYNOLIO.Mobile.Hardware.Services.Interface
{
    public interface IError
    {
        int ErrorCode { get; set; }
        string ErrorMessage { get; set; }
    }
}
