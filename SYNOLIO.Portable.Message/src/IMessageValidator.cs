/*
 * Checks a receipt and returns a result saying whether it failed, and why.
 */
using SYNOLIO.Portable.Message.Util;

namespace SYNOLIO.Portable.Message
{
    public interface IMessageValidationResult
    {
        bool Failed { get; }
        string FailedReason { get; }
    }

    public interface IMessageValidator
    {
        IMessageValidationResult Validate(IMessageReceipt receipt);
    }
}
