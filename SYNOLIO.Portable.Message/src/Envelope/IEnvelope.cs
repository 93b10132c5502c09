/*
 * Declares the wrapper that carries a message, and a factory that builds envelopes by type or by a
 * type byte.
 */
using System.IO;

namespace SYNOLIO.Portable.Message.Envelope
{  
    public interface IEnvelope
    {
        byte TypeIdentificationByte { get; }
        IMessage Message { get; set; }
        bool IsInitialiseStarted { get; }
        bool IsInitialised { get; }
        /// <summary>
        /// Decoding gets a first byte already read and may continue later through
        /// ResumeInitialiseFromStream, tracked by the two state flags.
        /// </summary>
        bool InitialiseFromStream(byte firstByte, Stream stream);
        bool ResumeInitialiseFromStream(Stream stream);
        byte[] Encode();
    }

    public interface IEnvelopeFactory
    {
        TEnvelope Create<TEnvelope>() where TEnvelope : IEnvelope;
        TEnvelope Create<TEnvelope>(IMessage message) where TEnvelope : IEnvelope;
        IEnvelope Create(byte typeIdentificationByte);
    }
}
