/*
 * Keeps the set of in-flight message transactions for one channel, keyed by transaction id, and
 * removes tracked ones when they complete or abort. New and joined transactions come from the
 * transaction factory with callbacks that wrap this class's own completion and abort handlers.
 * Each is recorded under a lock and only then processed, so a callback raised during Process finds
 * its entry. Aborts are passed on to the delegate given at construction, and AbortAllTransactions
 * aborts and forgets whatever is still recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Portable.Message.Envelope;

namespace SYNOLIO.Portable.Message.Transaction
{
	/// <summary>
	/// Encapsulated message transaction management
	/// </summary>
	class ChannelTransactionManager : IChannelTransactionManager
	{
		private IMessageChannel _channel;
		private IMessageTransactionFactory _transactionFactory;
		private EventHandler<MessageTransactionEventArgs> _onTransactionAborted;
		/// <summary>
		/// Transactions awaiting completion or abort. Every read or change of the contents goes
		/// through _activeTransactionsLock.
		/// </summary>
		private IDictionary<Guid, IMessageTransaction> _activeTransactions;

		private readonly object _activeTransactionsLock = new object();

		/// <summary>
		/// Initializes a new instance of the <see cref="ChannelTransactionManager" /> class.
		/// </summary>
		/// <param name="transactionFactory">The transaction factory.</param>
		/// <param name="channel">The channel.</param>
		/// <param name="onTransactionAborted">Delegeate to invoke when transaction is aborted</param>
		/// <exception cref="System.ArgumentNullException">
		/// transactionFactory must have a value
		/// or
		/// channel must have a value
		/// </exception>
		public ChannelTransactionManager(IMessageTransactionFactory transactionFactory, IMessageChannel channel, EventHandler<MessageTransactionEventArgs> onTransactionAborted)
		{
			if (transactionFactory == null) throw new ArgumentNullException("transactionFactory must have a value");
			if (channel == null) throw new ArgumentNullException("channel must have a value");

			_channel = channel;
			_transactionFactory = transactionFactory;
			// onTransactionAborted is optional, and each call site checks it for null.
			_onTransactionAborted = onTransactionAborted;
			_activeTransactions = new Dictionary<Guid, IMessageTransaction>();
		}


		private void OnTransactionComplete(object sender, MessageTransactionEventArgs e)
		{
			if (e == null || e.Transaction == null) throw new ArgumentNullException("transaction must have a value");
			var id = e.Transaction.TransactionId;

            var timer = System.Diagnostics.Stopwatch.StartNew();
			lock (_activeTransactionsLock)
			{
				// Only tracked transactions reach this handler. An id that is not recorded was
				// either never added or already removed, and it raises KeyNotFoundException
				// instead of being ignored.
				if (!_activeTransactions.ContainsKey(e.Transaction.TransactionId)) throw new KeyNotFoundException(String.Format("Notified that transaction with Id '{0}' has completed however have no record of it", id));
				_activeTransactions.Remove(e.Transaction.TransactionId);
			}
            timer.Stop();
            Log.Trace("ChannelTransactionManager.OnTransactionComplete:  _activeTransactions.Remove took " + timer.ElapsedMilliseconds + "ms.");
		}

		private void OnTransactionAborted(object sender, MessageTransactionEventArgs e)
		{
			if (e == null || e.Transaction == null) throw new ArgumentNullException("transaction must have a value");
			var id = e.Transaction.TransactionId;

            var timer = System.Diagnostics.Stopwatch.StartNew();
            lock (_activeTransactionsLock)
			{
				if (!_activeTransactions.ContainsKey(e.Transaction.TransactionId)) throw new KeyNotFoundException(String.Format("Notified that transaction with Id '{0}' has been aborted however have no record of it", id));
				_activeTransactions.Remove(e.Transaction.TransactionId);
			}
            timer.Stop();
            Log.Trace("ChannelTransactionManager.OnTransactionAborted:  _activeTransactions.Remove took " + timer.ElapsedMilliseconds + "ms.");

            // The outside delegate runs after the lock is released, with this manager as the
            // sender.
            if (_onTransactionAborted != null) _onTransactionAborted(this, e);
		}

		public void NewTransaction<TEnvelope>(IMessage message) where TEnvelope : IEnvelope
		{
			NewTransaction<TEnvelope>(message, null, null);
		}

		public void NewTransaction<TEnvelope>(IMessage message, EventHandler<MessageTransactionEventArgs> onTransferComplete)
			where TEnvelope : IEnvelope
		{
			NewTransaction<TEnvelope>(message, null, onTransferComplete);
		}

		public void NewTransaction<TEnvelope>(IMessage message, EventHandler<MessageTransactionEventArgs> onDeliveryAcknowledged, EventHandler<MessageTransactionEventArgs> onTransferComplete)
			where TEnvelope : IEnvelope
		{
			if (message == null) throw new ArgumentNullException("message must have a value");
			if (message.TransactionId.HasValue) throw new MessageTransactionException("message is already enroled within a transaction");

			EventHandler<MessageTransactionEventArgs> onTransferCompleteHandler = null;
			// The completion wrapper, and with it tracking, exists only when the caller asks for a
			// delivery or completion callback. For example, NewTransaction(message) passes both as
			// null, so nothing is recorded.
			if (onDeliveryAcknowledged != null || onTransferComplete != null) onTransferCompleteHandler = ((s, e) =>
			{
				OnTransactionComplete(s, e);
				if (onTransferComplete != null) onTransferComplete(s, e);
			});

            var timer = System.Diagnostics.Stopwatch.StartNew();
			EventHandler<MessageTransactionEventArgs> onAbortedHandler = OnTransactionAborted;
			// An untracked transaction cannot use OnTransactionAborted, which would throw
			// KeyNotFoundException for an id it never recorded, so its abort only forwards to the
			// outside delegate.
			if (onTransferCompleteHandler == null) onAbortedHandler = (s, e) =>
			{
				if (_onTransactionAborted != null) _onTransactionAborted(this, e);
			};
            var transaction = _transactionFactory.Create<TEnvelope>(message, _channel, onDeliveryAcknowledged, onTransferCompleteHandler, onAbortedHandler);
            timer.Stop();
            Log.Trace("ChannelTransactionManager.NewTransaction:  _transactionFactory.Create took " + timer.ElapsedMilliseconds + "ms.");
			// Entries are added only when the completion wrapper exists, because only that wrapper
			// removes them again.
			if (onTransferCompleteHandler != null)
			{
				lock (_activeTransactionsLock)
				{
					_activeTransactions.Add(transaction.TransactionId, transaction);
				}
			}


            timer.Restart();
            // Process runs after the entry is recorded, so a completion raised inside Process can
            // remove it.
            transaction.Process();
            timer.Stop();
            Log.Trace("ChannelTransactionManager.NewTransaction:  transaction.Process took " + timer.ElapsedMilliseconds + "ms.");
		}

		public void JoinTransaction<TEnvelope>(IMessage message) where TEnvelope : IEnvelope
		{
			JoinTransaction<TEnvelope>(message, null, null);
		}

		public void JoinTransaction<TEnvelope>(IMessage message, EventHandler<MessageTransactionEventArgs> onTransferComplete)
			where TEnvelope : IEnvelope
		{
			JoinTransaction<TEnvelope>(message, null, onTransferComplete);
		}

		/// <summary>
		/// Joins an existing transaction (as signified by having a TransactionId) or starts a new one.
		/// </summary>
		/// <typeparam name="TEnvelope">The type of the envelope.</typeparam>
		/// <param name="message">The message.</param>
		/// <param name="onReceipt">Invoked when the message has arrived in the remote channels buffer.</param>
		/// <param name="onTransferComplete">Invoked when the remote channel considers the transfer is complete.</param>
		public void JoinTransaction<TEnvelope>(IMessage message, EventHandler<MessageTransactionEventArgs> onReceipt, EventHandler<MessageTransactionEventArgs> onTransferComplete) where TEnvelope : IEnvelope
		{
			// A message without a TransactionId has to go through NewTransaction instead. A null
			// message fails here with NullReferenceException.
			if (!message.TransactionId.HasValue) throw new MessageTransactionException("message must have a transaction id before it can join an existing transaction");


            var timer = System.Diagnostics.Stopwatch.StartNew();

            bool isActiveTransaction;
            timer.Restart();
			lock (_activeTransactionsLock)
			{
				isActiveTransaction = _activeTransactions.ContainsKey(message.TransactionId.Value);
			}
            timer.Stop();
            Log.Trace("ChannelTransactionManager.JoinTransaction:  isActiveTransaction check took " + timer.ElapsedMilliseconds + "ms.");
			// A recorded id belongs to a transaction this manager is already running, so the call
			// only logs and starts nothing.
			if (!isActiveTransaction)
			{
				// Unlike in NewTransaction, joined transactions are always tracked. Completion
				// therefore always goes through OnTransactionComplete, and aborts use
				// OnTransactionAborted directly.
				var transferCompleteAction = new EventHandler<MessageTransactionEventArgs>((s, e) =>
				{
					OnTransactionComplete(s, e);
					if (onTransferComplete != null) onTransferComplete(s, e);
				});

                timer.Restart();
                var transaction = _transactionFactory.Join<TEnvelope>(message, _channel, onReceipt, transferCompleteAction, OnTransactionAborted);
                timer.Stop();
                Log.Trace("ChannelTransactionManager.JoinTransaction:  _transactionFactory.Join took " + timer.ElapsedMilliseconds + "ms.");

                timer.Restart();
                lock (_activeTransactionsLock)
				{
					_activeTransactions.Add(transaction.TransactionId, transaction);
				}
                timer.Stop();
                Log.Trace("ChannelTransactionManager.JoinTransaction:  _activeTransactions.Add took " + timer.ElapsedMilliseconds + "ms.");


                timer.Restart();
                transaction.Process();
                timer.Stop();
                Log.Trace("ChannelTransactionManager.JoinTransaction:  transaction.Process took " + timer.ElapsedMilliseconds + "ms.");
            }
			else
			{
				Log.Debug(String.Format("ChannelTransactionManager.JoinTransaction: TransactionId '{0}' is an active transaction. It should be handled by another event listener on Received event.", message.TransactionId.Value));
			}
		}

		public void AbortAllTransactions(bool throwExceptions)
		{
			var timer = System.Diagnostics.Stopwatch.StartNew();
			lock (_activeTransactionsLock)
			{
				// The timer stops inside the lock, so the logged time is the wait to acquire it.
				timer.Stop();
                Log.Trace("ChannelTransactionManager.AbortAllTransactions:  _activeTransactionsLock access took " + timer.ElapsedMilliseconds + "ms.");
				if (_activeTransactions != null && _activeTransactions.Count > 0)
				{
					// ToArray takes a snapshot because the loop removes entries from the same
					// dictionary, which would invalidate a live enumerator.
					foreach (var transaction in _activeTransactions.Values.ToArray())
					{
						try
						{
							transaction.Abort();
						}
                        catch (Exception ex)
						{
                            // With throwExceptions set, the first failure propagates and the
                            // remaining transactions, including the failing one, stay recorded.
                            // Otherwise the failure is logged and the loop continues.
                            if (throwExceptions) throw;
                            try
                            {
                                // The inner catch discards any exception raised while building or
                                // writing the warning, for example from a null Channel, so the
                                // loop carries on.
                                Log.Warning("ChannelTransactionManager.AbortAllTransactions: Unhandled exception invoking Abort on transaction '" + transaction.TransactionId + "' on channel '" + transaction.Channel.Name + "'. " + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace);
                            }
                            catch { }
                        }
                        // Each transaction is dropped whether or not Abort succeeded. If Abort
                        // raises the abort callback on this thread, OnTransactionAborted re-enters
                        // the lock (Monitor allows this) and removes the entry first, and Remove
                        // then simply returns false.
                        _activeTransactions.Remove(transaction.TransactionId);
					}
				}
			}
		}
	}
}
