namespace SYNOLIO.Portable.Message
{
    /// <summary>
    /// A receipt that the message validator rejected, with the validation result.
    /// </summary>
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
