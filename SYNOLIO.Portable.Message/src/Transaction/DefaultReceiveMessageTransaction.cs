/*
 * Handles one incoming message as a transaction. The constructor takes the transaction id carried
 * by the message in place of the fresh one the base creates. Process runs the receipt callback,
 * sends an AckMessage back on the channel when the sender asked for one, then completes. Failures
 * along that path become an abort without a rethrow, so the outcome reaches callers through the
 * Aborted callback and AbortException.
 */
using System;
using SYNOLIO.Portable.Message.Envelope;

namespace SYNOLIO.Portable.Message.Transaction
{
    public class DefaultReceiveMessageTransaction<TEnvelope> : MessageTransaction<TEnvelope>, IReceiveMessageTransaction where TEnvelope : IEnvelope
    {
        public EventHandler<MessageTransactionEventArgs> Receipt { get; private set; }

        public DefaultReceiveMessageTransaction(
            IMessage message,
            IMessageChannel channel,
            TimeSpan timeout,
            EventHandler<MessageTransactionEventArgs> onReceipt,
            EventHandler<MessageTransactionEventArgs> onComplete,
            EventHandler<MessageTransactionEventArgs> onAbort)
            : base(channel, timeout, onComplete, onAbort)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message must have a value");
            }

            // The id is required because it replaces the base-generated TransactionId below and is
            // echoed in any acknowledgement.
            if (!message.TransactionId.HasValue)
            {
                throw new ArgumentException("message does not have a transaction id");
            }

            if (channel == null)
            {
                throw new ArgumentNullException("channel must have a value");
            }

            if (timeout <= TimeSpan.Zero)
            {
                throw new ArgumentNullException("timeout must have be a postive value");
            }

            // Overwrites the Guid created by the base constructor, so this transaction, its log
            // lines and the ack all use the sender's id.
            TransactionId = message.TransactionId.Value;

            Message = message;

            Receipt = onReceipt;
        }

        public override void Process()
        {
            Stage = TransactionStage.InProgress;

            try
            {
				Log.Debug("DefaultReceiveMessageTransaction.Process: Invoking Receipt for message type '" + Message.GetType().FullName + "' transaction id '" + TransactionId + "'");
				// Runs before any ack is sent; if the handler throws, no ack goes out and the
				// transaction is aborted instead.
				Receipt?.Invoke(this, new MessageTransactionEventArgs(this, typeof(TEnvelope)));

                StageDetails = "Message received";
				Log.Debug("DefaultReceiveMessageTransaction.Process: Message Receipt without error for message type '" + Message.GetType().FullName + "' transaction id '" + TransactionId + "'");

				if (Message.IsAckRequired)
                {
                    // This message is signed - keep the same signature in the response to make matching the response with the original message possible
                    var signedMessage = Message as ISignedMessage;

                    // Stays null for unsigned messages, so the ack then carries no signature.
                    string signature = null;

                    if (signedMessage != null)
                    {
                        signature = signedMessage.GetSignature();
                    }

					Log.Debug("DefaultReceiveMessageTransaction.Process: Sending acknowledgement for message type '" + Message.GetType().FullName + "' transaction id '" + TransactionId + "'" + (signature != null ? " with signature '" + signature + "'" : " (message not signed)."));

					SendAck(new AckMessage(TransactionId, signature));
                }

				Log.Debug("DefaultReceiveMessageTransaction.Process: Completing for message type '" + Message.GetType().FullName + "' transaction id '" + TransactionId + "'");

				// Complete throws if the stage has already ended; the catch then calls Abort,
				// which also finds an ended stage and throws, so that exception leaves Process.
				Complete();
            }
            catch (Exception exc)
            {
                var abortException = new MessageTransactionAbortException($"The message transaction failed at the '{Stage}' stage and has been aborted.  See inner exception for details", exc);
                // false keeps the abort exception from being rethrown; the base Abort still stores
                // it in AbortException.
                Abort(abortException,false);
            }
        }

        private void SendAck(AckMessage ack)
        {
            // Taking StageLock makes the ended-stage check and the send atomic with respect to
            // Complete and Abort, which change Stage under the same lock.
            lock (StageLock)
            {
                if (Stage == TransactionStage.Complete || Stage == TransactionStage.Aborted)
                {
                    throw new MessageTransactionException($"Sending acknowledgement failed. Transaction already ended and in '{Stage}' stage");
                }

                StageDetails = "Sending acknowledgement";
                Channel.Send<TEnvelope>(ack);
            }
        }
    }
}
