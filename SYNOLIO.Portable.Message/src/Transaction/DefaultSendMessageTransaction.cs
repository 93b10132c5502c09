/*
 * Sends one message as a transaction and, when the caller supplied an acknowledgement or
 * confirmation callback, waits for the matching AckMessage before completing. Without an ack,
 * Process sends directly. Otherwise it queues WaitForAck on the thread pool, which subscribes to
 * the channel's Received event, and the two threads coordinate through a pair of ManualResetEvents
 * plus a per-wait inner event. Each of these events is registered in a lock-guarded list, so an
 * abort can set them and wake any waiting thread early. The ack reaches Process through a captured
 * local that WaitForAck writes via its out parameter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using SYNOLIO.Portable.Message.Envelope;

namespace SYNOLIO.Portable.Message.Transaction
{
    public class DefaultSendMessageTransaction<TEnvelope> : MessageTransaction<TEnvelope>, ISendMessageTransaction where TEnvelope : IEnvelope
    {
        /// <summary>
        /// Raised from Process after a matching ack arrives, before Complete runs the Completing
        /// and Completed handlers.
        /// </summary>
        public EventHandler<MessageTransactionEventArgs> DeliveryAcknowledged { get; private set; }

        /// <summary>
        /// Guards every add, remove and iteration of _activeWaitHandles, which Process, WaitForAck
        /// and the abort path touch from different threads.
        /// </summary>
        private readonly object _waitHandleCreationLock = new object();
		/// <summary>
		/// Holds the events currently being waited on; ReleaseWaitHandles sets each of them so
		/// blocked waits return at once.
		/// </summary>
		private IList<EventWaitHandle> _activeWaitHandles = new List<EventWaitHandle>();

		public DefaultSendMessageTransaction(IMessage message, IMessageChannel channel, TimeSpan timeout, EventHandler<MessageTransactionEventArgs> onDeliveryAcknowledged, EventHandler<MessageTransactionEventArgs> onDeliveryConfirmed, EventHandler<MessageTransactionEventArgs> onAbort) : base(channel, timeout, onDeliveryConfirmed, onAbort)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message must have a value");
            }

            if (channel == null)
            {
                throw new ArgumentNullException("channel must have a value");
            }

			// The message carries the Guid generated by the base constructor, so the receiver's
			// ack can be matched back to this transaction.
			message.TransactionId = TransactionId;
			// onDeliveryConfirmed is also the base's Completed callback; supplying only that one
			// still turns on the ack wait, so Complete is reached after an ack unless
			// IsAckRequired is later cleared on the message.
			message.IsAckRequired = onDeliveryAcknowledged != null || onDeliveryConfirmed != null;   // An Acknowledge (from recipient) or Confirmation (from sender)

            Message = message;
            DeliveryAcknowledged = onDeliveryAcknowledged;
        }

		/// <summary>
		/// Wakes the blocked waits before raising Aborting; exceptions from either step are
		/// swallowed, so the base Abort goes on to change the stage even if a handler fails.
		/// </summary>
		protected override void OnAborting(MessageTransactionEventArgs e)
		{
			try
			{
				ReleaseWaitHandles();
				base.OnAborting(e);
			}
			catch
			{
				//swallow
			}
		}

		/// <summary>
		/// Only sets the handles; removing and disposing each one stays with the code that created
		/// it.
		/// </summary>
		private void ReleaseWaitHandles()
		{
			lock (_waitHandleCreationLock)
			{
				if (_activeWaitHandles != null)
				{
					foreach (var handle in _activeWaitHandles)
					{
						handle.Set();
					}
				}
			}
		}

		/// <summary>
		/// Example with an ack required and a Timeout of 5 s: Process waits up to 5 s for
		/// WaitForAck to subscribe, sends, then waits up to 5 s more for it to finish. WaitForAck's
		/// own 5 s wait starts before the send, so a slow Channel.Send uses up time left for the
		/// ack.
		/// </summary>
		public override void Process()
        {
            Stage = TransactionStage.InProgress;

            // Declared outside the try so the finally can remove and dispose whichever events were
            // created; they stay null on the no-ack path.
            ManualResetEvent startedWaitingForAckReset = null;
            ManualResetEvent finishedWaitingForAckReset = null;

            // Be super careful changing this!  you risk deadlocking the channel sometimes on sends
            // best not to use anything off a channel on a transaction object as this runs on a threadpool thread.

			Stopwatch stopwatch = new Stopwatch();

            try
            {

				// Without an ack the transaction completes as soon as Channel.Send returns.
				if (!Message.IsAckRequired)
				{
					StageDetails = "Sending message";

					// Just send the message
					stopwatch.Start();
					SendMessage();

					stopwatch.Stop();
					Log.Trace("DefaultSendMessageTransaction.Process: No AckRequired SendMessage completed in " + stopwatch.ElapsedMilliseconds + "ms");
				}
				else
				{
					// Wait for an ack
					if (TransactionId != Message.TransactionId)
					{
						// The message's TransactionId can be changed after the constructor stamped
						// it; WaitForAck filters acks by the message's id, so a mismatch is
						// rejected before anything is sent.
						throw new InvalidOperationException(
							$"Message.TransactionId must match this Transaction's TransactionId '{TransactionId}'");
					}

					// Registered before the worker starts, so an abort arriving from here on can
					// release Process from either wait.
					lock (_waitHandleCreationLock)
					{
						startedWaitingForAckReset = new ManualResetEvent(false);
						_activeWaitHandles.Add(startedWaitingForAckReset);

						finishedWaitingForAckReset = new ManualResetEvent(false);
						_activeWaitHandles.Add(finishedWaitingForAckReset);
					}

					StageDetails = "Sending message and awaiting acknowledgement";
					AckMessage ack = null;

					// ack is a captured local, so the out assignment inside WaitForAck becomes
					// visible here once finishedWaitingForAckReset is set.
					ThreadPool.QueueUserWorkItem(state => WaitForAck(Channel, Message, startedWaitingForAckReset,
                            finishedWaitingForAckReset, out ack));

					stopwatch.Start();
					// Use a start to avoid a race condition
					bool startedWaitingWithinTimeout = startedWaitingForAckReset.WaitOne(Timeout);

					stopwatch.Stop();
					Log.Trace("DefaultSendMessageTransaction.Process: AckRequired: WaitForAck ready took " + stopwatch.ElapsedMilliseconds + "ms");

					// A false result means the worker did not subscribe in time; sending anyway
					// could let the ack arrive before anyone listens, so the transaction fails
					// instead.
					if (!startedWaitingWithinTimeout)
					{
						throw new MessageTransactionException(
							"Message cannot be sent as the thread required for monitoring for acknowledgement was not started in reasonable time.");
					}

					Log.Debug("DefaultSendMessageTransaction.Process: Sending message for TransactionId '" + TransactionId +"'");
					stopwatch.Restart();
					// Sent only after the Received handler is attached, so even an immediate ack
					// is seen.
					SendMessage();

					stopwatch.Stop();
					Log.Trace("DefaultSendMessageTransaction.Process: AckRequired: SendMessage took " + stopwatch.ElapsedMilliseconds + "ms");

					stopwatch.Restart();
					// The result is ignored: timeout, abort release and a failed wait are told
					// apart afterwards only through ack being null and IsAbortRequested.
					finishedWaitingForAckReset.WaitOne(Timeout);

					stopwatch.Stop();
					Log.Trace("DefaultSendMessageTransaction.Process: AckRequired: finishedWaitingForAckReset took " + stopwatch.ElapsedMilliseconds + "ms");

					// An abort sets the events through OnAborting, so the waits return with ack
					// still null; IsAbortRequested separates that case from a plain timeout for
					// the error message.
					if (ack == null)
					{
						if (IsAbortRequested)
						{
							throw new MessageTransactionException("Transaction was aborted while waiting for response, likely due to a channel fault");
						}

						throw new MessageTransactionException(
							"Did not receive acknowledgement within the alloted timeframe or other exception occurred while waiting for ack.");
					}

					Log.Debug("DefaultSendMessageTransaction.Process: Delivery Acknowledged for TransactionId '" + TransactionId + "'");

					// Invoked only after a matching ack, and before Complete raises Completing and
					// the confirmation callback.
					DeliveryAcknowledged?.Invoke(this, new MessageTransactionEventArgs(this, typeof(TEnvelope)));
				}

				stopwatch.Restart();
				Complete();

				stopwatch.Stop();
				Log.Trace("DefaultSendMessageTransaction.Process: AckRequired: Complete took " + stopwatch.ElapsedMilliseconds + "ms");

				Log.Debug("DefaultSendMessageTransaction.Process: Completed for TransactionId '" + TransactionId + "'");
			}
			catch (Exception exc)
            {
                // Built before any abort, so Stage in the message still names where the failure
                // happened.
                var abortException = new MessageTransactionAbortException($"The message transaction failed at the '{Stage}' stage and has been aborted.  See inner exception for details", exc);

                // While the public Abort() is running the abort is left to it and the exception is
                // swallowed; otherwise Abort runs with throwException true, so the wrapped failure
                // leaves Process.
                if (!IsAbortRequested)
                {
					stopwatch.Restart();

					Abort(abortException, true);

					stopwatch.Stop();
					Log.Trace("DefaultSendMessageTransaction.Process: AckRequired: Abort took " + stopwatch.ElapsedMilliseconds + "ms");
				}
            }
			finally
			{
				stopwatch.Restart();

				// Each event leaves the shared list under the lock before disposal, so
				// ReleaseWaitHandles cannot set a disposed handle.
				if (startedWaitingForAckReset != null)
				{
					lock (_waitHandleCreationLock)
					{
						_activeWaitHandles.Remove(startedWaitingForAckReset);
					}

					startedWaitingForAckReset.Dispose();
				}

				if (finishedWaitingForAckReset != null)
				{
					lock (_waitHandleCreationLock)
					{
						_activeWaitHandles.Remove(finishedWaitingForAckReset);
					}

					finishedWaitingForAckReset.Dispose();
				}

				stopwatch.Stop();
				Log.Trace("DefaultSendMessageTransaction.Process: AckRequired: Event handler disposal took " + stopwatch.ElapsedMilliseconds + "ms");
			}
		}

        /// <summary>
        /// StageLock is held across the whole send, so Complete or Abort cannot change Stage
        /// between the check and Channel.Send; the first stopwatch measures how long the lock was
        /// contended.
        /// </summary>
        private void SendMessage()
        {
			var stopwatch = Stopwatch.StartNew();

			lock (StageLock)
            {
				stopwatch.Stop();
				Log.Trace("DefaultSendMessageTransaction.SendMessage: Wait for StageLock took " + stopwatch.ElapsedMilliseconds + "ms");
				
				if (Stage == TransactionStage.Complete || Stage == TransactionStage.Aborted)
                {
                    throw new MessageTransactionException($"Sending message failed. Transaction already ended and in '{Stage}' stage");
                }

				stopwatch.Restart();

				Channel.Send<TEnvelope>(Message);

				stopwatch.Stop();
				Log.Trace("DefaultSendMessageTransaction.SendMessage: Channel.Send took " + stopwatch.ElapsedMilliseconds + "ms");
			}
        }

        /// <summary>
        /// Runs on a thread-pool thread. Once subscribed it sets startedWaitingReset, waits up to
        /// Timeout on its own event, and in the finally unsubscribes and sets finishedWaitingReset,
        /// so Process is released whether the wait ended by ack, timeout or abort.
        /// </summary>
        private void WaitForAck(
            IMessageChannel channel,
            IMessage forMessage,
            ManualResetEvent startedWaitingReset,
            ManualResetEvent finishedWaitingReset,
            out AckMessage ack)
        {
            // An out parameter must be assigned before return; null is what Process reads as no
            // ack.
            ack = null;

			ManualResetEvent innerReset = null;

			// Registering the inner event lets ReleaseWaitHandles cut this wait short during an
			// abort.
			lock (_waitHandleCreationLock)
			{
				// Ensure unique wait handle for this thread so that no race condition can occur in process
				innerReset = new ManualResetEvent(false);
				_activeWaitHandles.Add(innerReset);
			}

			var signedMessage = forMessage as ISignedMessage;

            string expectedSignature = null;

            if (signedMessage != null)
            {
                // The correct response will bear the signature of this message in response
                expectedSignature = signedMessage.GetSignature();
            }

            AckMessage receivedAck = null;

            if (!forMessage.TransactionId.HasValue)
            {
                throw new NullReferenceException("TransactionId should never be null here.");
            }

            var transactionId = forMessage.TransactionId.Value;

            // Called on whichever thread raises Received. It ignores malformed receipts, receipts
            // another subscriber already handled, other transaction ids and non-ack messages; a
            // matching ack is marked handled, stored in receivedAck, and the inner event is set.
            var onReceived = new EventHandler<MessageReceiptEventArgs>((s, e) =>
            {
                if (e == null)
                {
                    Log.Error("DefaultSendMessageTransaction.WaitForAck : onReceived MessageReceiptEventArgs is null");
                    return;
                }

                if (e.Receipt == null)
                {
                    Log.Error("DefaultSendMessageTransaction.WaitForAck : onReceived MessageReceiptEventArgs.Receipt is null");
                    return;
                }

                if (e.Receipt.Message == null)
                {
                    Log.Error("DefaultSendMessageTransaction.WaitForAck : onReceived MessageReceiptEventArgs.Receipt.Message is null");
                    return;
                }

                if (e.IsHandled)
                {
                    Log.Debug("DefaultSendMessageTransaction.WaitForAck : onReceived MessageReceiptEventArgs.IsHandled is true. Not handling.");
                    return;
                }

                // Comparing against the captured id lets acks for other transactions on the same
                // channel pass through untouched to their own waiters.
                if (e.Receipt.Message.TransactionId != transactionId)
                {
                    Log.Debug(
                        "DefaultSendMessageTransaction.WaitForAck : onReceived MessageReceiptEventArgs.Receipt.Message.TransactionId '" +
                        e.Receipt.Message.TransactionId + "' does not match expected '" + transactionId + "'. Not handling.");
                    return;
                }

                var receivedAckMessage = e.Receipt.Message as AckMessage;

                if (receivedAckMessage != null)
                {
                    if (expectedSignature == null)
                    {
                        // The sent message wasn't signed for some reason, just accept any ack with the expected transaction id
                        Log.Debug("DefaultSendMessageTransaction.WaitForAck: Received AckMessage.");
                        e.IsHandled = true;
                        receivedAck = receivedAckMessage;
                        innerReset.Set();

                        return;
                    }

                    if (receivedAckMessage.AckMessageSignature == expectedSignature)
                    {
                        // The signature matched the original message's signature, so we're all good
                        Log.Debug("DefaultSendMessageTransaction.WaitForAck: Received AckMessage with matching AckMessageSignature='" + expectedSignature + "'");
                        e.IsHandled = true;
                        receivedAck = receivedAckMessage;
                        innerReset.Set(); // At this point we've seen the matching ack had Set the reset to allow the main thread to proceed 

                        return;
                    }

                    // The sent original message's signature *didn't* match the received ack message's signature:
                    // This can happen when:
                    // (a) another Acknowledge response was received on the transaction id before it expired (our SignedMessage.DefaultSigner id range 0..int.MaxValue is intentionally large to minimise this).
                    // (b) there's a bug in how messages are signed
                    // In either case, it's important to make noise as this would be a transient, serious error 
                    // knowing why and how will help determine a fix.

                    var exc = new MessageTransactionException(
                        $"Ack Message Signature did not match Original Message Signature for TransactionId: {transactionId} \n Original/Expected Signature: {expectedSignature} \n Ack Signature: {receivedAckMessage.AckMessageSignature}");
                    // The exception is thrown on the thread raising Received, not in WaitForAck;
                    // the inner event stays unset, so this wait runs until Timeout and Process
                    // reports no acknowledgement.
                    Log.Exception(exc);

                    throw exc;
				}

                // Non-ack messages with this transaction id are only logged, leaving IsHandled
                // false for other subscribers.
                Log.Debug("DefaultSendMessageTransaction.WaitForAck: Received Message '" + e.Receipt.Message.GetType().FullName + "' but expected '" + typeof(AckMessage).FullName + "'");
            });

            try
            {
                channel.Received += onReceived;

                try
                {
                    startedWaitingReset.Set();

                    Log.Debug("DefaultSendMessageTransaction.WaitForAck: Waiting for AckMessage for TransactionId='" + transactionId + "' with Signature='" + expectedSignature + "'");
                    // Example: when an abort sets innerReset, result is true but receivedAck is
                    // still null, so ack stays null and Process reports the abort.
                    var result = innerReset.WaitOne(Timeout);

                    if (result)
                    {
                        ack = receivedAck;
                    }
                }
                finally
                {
                    innerReset.Reset();

                    // Unsubscribed before signalling, as Process may dispose the handle once it
                    // has given up waiting, and then Set throws.
                    channel.Received -= onReceived;

                    finishedWaitingReset.Set();
                }
            }
            catch (Exception exc)
            {
                // Logged and not rethrown; Process sees the failure only as ack staying null after
                // finishedWaitingReset.
                Log.Debug("DefaultSendMessageTransaction.WaitForAck:  Waiting for AckMessage with Signature='" + expectedSignature + "' threw exception.");
                Log.Exception(exc);
            }
			finally
			{
				try
				{
					// innerReset is removed from the shared list before being disposed, so an
					// abort cannot set it afterwards.
					if (innerReset != null)
					{
						lock (_waitHandleCreationLock)
						{
							_activeWaitHandles.Remove(innerReset);
						}
						
						innerReset.Dispose();
					}
				}
				catch (Exception exc)
				{
					Log.Error("DefaultSendMessageTransaction.WaitForAck: finally block  innerReset disposal threw exception.");
					Log.Exception(exc);
				}
			}
		}

    }
}
