using System;
using System.IO;

namespace SYNOLIO.Portable.Message.Envelope
{
	/// <summary>
	/// General envelope functionality
	/// </summary>
	public abstract class Envelope : IEnvelope
	{
		/// <summary>
		/// Gets the type identification byte assigned to the envelope type being implemented.
		/// </summary>
		/// <value>
		/// The type byte.
		/// </value>
		public abstract byte TypeIdentificationByte { get; }

		/// <summary>
		/// Gets a value indicating whether initialisation has been started.
		/// </summary>
		/// <value>
		///   <c>true</c> if initialisation of this instance has started; otherwise, <c>false</c>.
		/// </value>
		public bool IsInitialiseStarted { get; protected set; }

		/// <summary>
		/// Gets a value indicating whether initialisation has been completed.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is initialised; otherwise, <c>false</c>.
		/// </value>
		public bool IsInitialised { get; protected set; }

		/// <summary>
		/// Gets the message.
		/// </summary>
		/// <value>
		/// The message.
		/// </value>
		public IMessage Message { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="Envelope"/> class.
		/// </summary>
		public Envelope() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="Envelope"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <exception cref="System.ArgumentNullException">message</exception>
		public Envelope(IMessage message)
		{
			// A null message is rejected, so an envelope built through this constructor starts
			// with a message; the parameterless constructor leaves Message null until it is set or
			// read from a stream.
			if (message == null) throw new ArgumentNullException("message must have a value");
			// Message keeps a public setter, so this check covers construction only and later
			// assignments are not checked here.
			Message = message;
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
		public abstract bool InitialiseFromStream(byte firstByte, Stream stream);

		/// <summary>
		/// Resumes an envelope initialisation that was started with InitialiseFromStream()
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <returns>
		/// true if the current message is complete, otherwise falls false
		/// </returns>
		/// <exception cref="System.InvalidOperationException">InitialiseFromStream must be invoked prior to calling ResumeInitialiseFromStream.</exception>
		public abstract bool ResumeInitialiseFromStream(Stream stream);

		/// <summary>
		/// Encodes the message from its original form, to a form which can be transmitted (binary-safe) to a remote endpoint
		/// </summary>
		/// <returns></returns>
		public abstract byte[] Encode();

	}
}
