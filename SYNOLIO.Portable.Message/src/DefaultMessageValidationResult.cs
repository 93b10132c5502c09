/*
 * Holds the outcome of validating a message as a pass/fail flag with an optional reason, fixed
 * once constructed.
 */
namespace SYNOLIO.Portable.Message
{
    public class DefaultMessageValidationResult : IMessageValidationResult
    {
        public bool Failed
        {
            get;
            private set;
        }
        public string FailedReason
        {
            get;
            private set;
        }

        /// <summary>
        /// The reason stays null here, even when failed is true.
        /// </summary>
        public DefaultMessageValidationResult(bool failed)
            : this(failed, null)
        {
        }

        /// <summary>
        /// Supplying a reason always marks the result as failed.
        /// </summary>
        public DefaultMessageValidationResult(string failedReason)
            : this(true, failedReason)
        {
        }
        private DefaultMessageValidationResult(bool failed, string failedReason)
        {
            Failed = failed;
            FailedReason = failedReason;
        }
    }
}
