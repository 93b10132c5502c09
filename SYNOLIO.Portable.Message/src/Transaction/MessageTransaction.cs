/*
 * Holds the state shared by send and receive transactions: the id, channel, timeout, message,
 * current stage and the completion and abort callbacks. Subclasses implement Process and end it
 * through Complete or Abort; both move Stage to a final value under StageLock and refuse to do so
 * twice, raising the -ing handler before the change and the -ed handler after it. The public Abort
 * lets outside code cancel a running transaction, and IsAbortRequested tells Process the abort
 * came from outside.
 */
using System;
using SYNOLIO.Portable.Message.Envelope;

namespace SYNOLIO.Portable.Message.Transaction
{
    public abstract class MessageTransaction<TEnvelope> : IMessageTransaction where TEnvelope : IEnvelope
    {
		/// <summary>
		/// True only while the public Abort() is running; subclasses check it to tell an outside
		/// abort from their own failure.
		/// </summary>
		protected bool IsAbortRequested;

		public EventHandler<MessageTransactionEventArgs> Aborting { get; private set; }
        public EventHandler<MessageTransactionEventArgs> Aborted { get; private set; }
        public EventHandler<MessageTransactionEventArgs> Completing { get; private set; }
        public EventHandler<MessageTransactionEventArgs> Completed { get; private set; }

        /// <summary>
        /// Starts as a new Guid; subclasses may replace it, as the receiving transaction does with
        /// the sender's id.
        /// </summary>
        public Guid TransactionId { get; protected set; }
        public TimeSpan Timeout { get; protected set; }
        public IMessageChannel Channel { get; private set; }

        public IMessage Message { get; protected set; }

        public TransactionStage Stage { get; protected set; }
        public string StageDetails { get; protected set; }
        public Exception AbortException { get; private set; }

        /// <summary>
        /// Guards every check-and-set of Stage; send paths also hold it across Channel.Send so a
        /// send never overlaps the move to a final stage.
        /// </summary>
        protected readonly object StageLock = new object();

        public MessageTransaction(
            IMessageChannel channel,
            TimeSpan timeout,
            EventHandler<MessageTransactionEventArgs> onComplete,
            EventHandler<MessageTransactionEventArgs> onAbort)
        {
            if (channel == null)
            {
                throw new ArgumentNullException("channel must have a value");
            }

            if (timeout <= TimeSpan.Zero)
            {
                throw new ArgumentException("timeout must have a positive value");
            }

            TransactionId = Guid.NewGuid();

            Timeout = timeout;
            Channel = channel;
            Completed = onComplete;
            Aborted = onAbort;
        }

        public abstract void Process();

        /// <summary>
        /// A new transaction starts as NotStarted, the enum default, until Process sets InProgress.
        /// </summary>
        public enum TransactionStage
        {
            NotStarted,
            InProgress,
            Complete,
            Aborted
        }

        /// <summary>
        /// Each On* method wraps a handler's exception in a new Exception, so callers of Complete
        /// and Abort see handler failures tagged with the event name.
        /// </summary>
        protected virtual void OnCompleting(MessageTransactionEventArgs e)
        {
            try
            {
                Completing?.Invoke(this, e);
            }
            catch (Exception exc)
            {
                throw new Exception("Completing event handler threw exception", exc);
            }
        }

        protected virtual void OnCompleted(MessageTransactionEventArgs e)
        {
            try
            {
                Completed?.Invoke(this, e);
            }
            catch (Exception exc)
            {
                throw new Exception("Completed event handler threw exception", exc);
            }
        }

		protected virtual void OnAborting(MessageTransactionEventArgs e)
		{
			try
			{
				Aborting?.Invoke(this, e);
			}
			catch (Exception exc)
			{
				throw new Exception("Aborting event handler threw exception", exc);
			}
		}

		protected virtual void OnAborted(MessageTransactionEventArgs e)
        {
            try
            {
                Aborted?.Invoke(this, e);
            }
            catch (Exception exc)
            {
                throw new Exception("Aborted event handler threw exception", exc);
            }
        }

        /// <summary>
        /// Completing runs before the stage check, so it fires even when the transaction has
        /// already ended and Complete then throws; Completed fires only after a successful move to
        /// Complete. Handler exceptions end up wrapped twice, once here and once in the On* method.
        /// </summary>
        protected void Complete()
        {
            // Be super careful changing this!  you risk deadlocking the channel sometimes on sends
            // best not to use anything off a channel on a transaction object as this runs on a threadpool thread.

            try
            {
                OnCompleting(new MessageTransactionEventArgs(this, typeof(TEnvelope)));
            }
            catch (Exception exc)
            {
                throw new Exception("Completing Event Handler threw unhandled exception. See inner exception for further details.", exc);
            }

            lock (StageLock)
            {
                if (Stage == TransactionStage.Complete || Stage == TransactionStage.Aborted)
                {
                    throw new MessageTransactionException($"Transaction already ended and in '{Stage}' stage");
                }

                Stage = TransactionStage.Complete;
                StageDetails = "Transaction completed successfully";
            }

            try
            {
                OnCompleted(new MessageTransactionEventArgs(this, typeof(TEnvelope)));
            }
            catch (Exception exc)
            {
                throw new Exception("Completed Event Handler threw unhandled exception. See inner exception for further details.", exc);
            }
        }

        /// <summary>
        /// Cancels from outside with throwException false, so nothing is rethrown unless the stage
        /// has already ended; then the base Abort throws and the finally still clears the flag.
        /// </summary>
        public void Abort()
        {
			this.IsAbortRequested = true;

			try
			{
				Abort(new MessageTransactionAbortException("Abort requested"), false);
			}
			finally
			{
				this.IsAbortRequested = false;
			}
        }

        /// <summary>
        /// Order matters: OnAborting runs first, which in the send transaction releases waiting
        /// threads, then AbortException is stored, then Stage changes under the lock and Aborted is
        /// raised. AbortException is overwritten even when the stage has already ended and the call
        /// throws.
        /// </summary>
        protected void Abort(MessageTransactionAbortException abortException, bool throwException)
        {
			OnAborting(new MessageTransactionEventArgs(this, typeof(TEnvelope)));

			AbortException = abortException;

            lock (StageLock)
            {
                if (Stage == TransactionStage.Complete || Stage == TransactionStage.Aborted)
                {
                    throw new MessageTransactionAbortException($"Transaction already ended and in '{Stage}' stage", abortException);
                }

                Stage = TransactionStage.Aborted;
                StageDetails = "Transaction was aborted.  See AbortException for details.";
            }

            OnAborted(new MessageTransactionEventArgs(this, typeof(TEnvelope)));

            if (throwException)
            {
                throw abortException;
            }
        }

    }
}
