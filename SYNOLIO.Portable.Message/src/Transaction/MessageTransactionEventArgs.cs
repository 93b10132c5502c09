/*
 * Carries the transaction that raised an event and the envelope type it runs with, rejecting a
 * null transaction, a null type, or a type that does not implement IEnvelope; for example
 * typeof(string) fails with ArgumentException. Transactions pass typeof(TEnvelope), which meets
 * the check through their generic constraint.
 */
using System;
using SYNOLIO.Portable.Message.Envelope;

namespace SYNOLIO.Portable.Message.Transaction
{
    public class MessageTransactionEventArgs : EventArgs
    {
        public Type EnvelopeType { get; private set; }
        public IMessageTransaction Transaction { get; private set; }

        public MessageTransactionEventArgs(IMessageTransaction transaction, Type envelopeType)
        {
            if (transaction == null)
            {
                throw new ArgumentNullException("transaction must have a value");
            }

            if (envelopeType == null)
            {
                throw new ArgumentNullException("envelopeType must have a value");
            }

            if (!typeof(IEnvelope).IsAssignableFrom(envelopeType))
            {
                throw new ArgumentException(
                    $"envelopeType must derive from {typeof (IEnvelope).FullName}");
            }

            Transaction = transaction;
            EnvelopeType = envelopeType;
        }
    }
}
