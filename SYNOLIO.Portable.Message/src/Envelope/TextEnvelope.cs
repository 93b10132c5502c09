using System;
using System.Collections.Generic;
using System.IO;

namespace SYNOLIO.Portable.Message.Envelope
{
	/// <summary>
	/// <para>
	///     Used to encapsulate messages when being sent over the network.  Inspirted
	///     by RFC7464 but utilising the SerializedType as the means to determine the
	///     message type.
	/// </para>
	/// <para>
	///     See http://tools.ietf.org/html/rfc7464 for details on this format
	/// </para>
	/// </summary>
	public abstract class TextEnvelope : Envelope
	{

		/// <summary>
		/// Holds every byte of the message in progress, from the first byte through the terminating
		/// byte, across InitialiseFromStream and any number of ResumeInitialiseFromStream calls.
		/// </summary>
		private List<byte> initialiseBuffer;

		/// <summary>
		/// Initializes a new instance of the <see cref="TextEnvelope" /> class.
		/// </summary>
		public TextEnvelope() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="TextEnvelope" /> class.
		/// </summary>
		/// <param name="message">The message.</param>
		public TextEnvelope(IMessage message)
			: base(message)
		{
		}

		/// <summary>
		/// Initialises the envelope from the first byte in a stream.
		/// </summary>
		/// <param name="firstByte">The byte which has already been read from the stream (and is being used to determine the envelope type).</param>
		/// <param name="stream">The stream, which will only contain any remaining bytes for this message.</param>
		/// <returns>
		/// true if the current message is complete, otherwise falls false
		/// </returns>
		/// <exception cref="System.InvalidOperationException">InitialiseFromStream already started but never completed using ResumeInitialiseFromStream.</exception>
		public override bool InitialiseFromStream(byte firstByte, Stream stream)
		{
			if (stream == null || !stream.CanRead)
				throw new ArgumentException("stream cannot be read from");

			// A new start is refused while a read is incomplete, so bytes already buffered are not
			// thrown away; after completion the instance can be initialised again.
			if (IsInitialiseStarted == true && IsInitialised == false)
				throw new InvalidOperationException("InitialiseFromStream already started but never completed using ResumeInitialiseFromStream.");

			IsInitialised = false;
			IsInitialiseStarted = true;

			// The caller has already consumed the first byte to choose the envelope type, so it is
			// put back here for Decode to see the whole message.
			initialiseBuffer = new List<byte>();
			initialiseBuffer.Add(firstByte);

			return ResumeInitialiseFromStream(stream);
		}

		/// <summary>
		/// Resumes an envelope initialisation that was started with InitialiseFromStream()
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <returns>
		/// true if the current message is complete, otherwise falls false
		/// </returns>
		/// <exception cref="System.InvalidOperationException">InitialiseFromStream must be invoked prior to calling ResumeInitialiseFromStream.</exception>
		public override bool ResumeInitialiseFromStream(Stream stream)
		{
			if (IsInitialiseStarted == false)
				throw new InvalidOperationException("InitialiseFromStream must be invoked prior to calling ResumeInitialiseFromStream.");

			var endofMessageFound = false;
			var b = -1;
			// ReadByte gives -1 at the end of the stream. Reading stops right after the
			// terminator, so bytes of any following message stay unread in the stream.
			while ((b = stream.ReadByte()) > -1)
			{
				var bByte = (byte)b;
				initialiseBuffer.Add(bByte);
				if (CheckIsByteEndOfMessage(bByte))
				{
					endofMessageFound = true;
					break;
				}
			}

			// Without a terminator the instance stays started but not initialised, and the caller
			// is expected to supply more data through ResumeInitialiseFromStream.
			if (endofMessageFound == false)
				return false;

			var envelopeAsBytes = initialiseBuffer.ToArray();
			// Decode builds a separate envelope; only its Message is copied onto this instance.
			var envelope = Decode(envelopeAsBytes);
			Message = envelope.Message;
			IsInitialised = true;

			return true;
		}

		/// <summary>
		/// Decodes an envelope from a text format
		/// </summary>
		/// <param name="envelopeAsBytes">The encoded envelope.</param>
		/// <returns></returns>
		protected abstract IEnvelope Decode(byte[] envelopeAsBytes);

		/// <summary>
		/// Checks whether the specificed byte is the character which ends this type of encoded message.
		/// </summary>
		/// <param name="readByte">The read byte.</param>
		/// <returns></returns>
		protected abstract bool CheckIsByteEndOfMessage(byte readByte);

	}
}
