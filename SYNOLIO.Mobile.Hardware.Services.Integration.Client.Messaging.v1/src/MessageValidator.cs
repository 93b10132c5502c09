/*
 * Returns a result built with false for every receipt, without inspecting the receipt.
 */
using SYNOLIO.Portable.Message;

namespace SYNOLIO.Mobile.Hardware.Services.Integration.Client.Messaging.v1
{
    public class MessageValidator : IMessageValidator
    {
        public IMessageValidationResult Validate(IMessageReceipt receipt)
        {
            return new DefaultMessageValidationResult(false);
        }
    }
}
