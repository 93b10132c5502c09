namespace SYNOLIO.Portable.Message
{
    // A receipt that the message validator rejected, with the validation result.
    public class MessageReceiptRejectedEventArgs : MessageReceiptEventArgs
    {
        public MessageReceiptRejectedEventArgs(IMessageReceipt receipt, IMessageValidationResult validationResult)
            : base(receipt)
        {
            ValidationResult = validationResult;
        }

        public IMessageValidationResult ValidationResult { get; private set; }
    }
}
