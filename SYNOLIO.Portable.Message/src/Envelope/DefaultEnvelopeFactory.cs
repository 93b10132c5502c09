using System;

namespace SYNOLIO.Portable.Message.Envelope
{
	/// <summary>
	/// Default provider of envelopes
	/// </summary>
	public class DefaultEnvelopeFactory : IEnvelopeFactory
	{
		/// <summary>
		/// Constructs an envelope of the specified type
		/// </summary>
		/// <typeparam name="TEnvelope">The type of the envelope to construct.</typeparam>
		/// <returns></returns>
		public virtual TEnvelope Create<TEnvelope>() where TEnvelope : IEnvelope
		{
			return Activator.CreateInstance<TEnvelope>();
		}

		/// <summary>
		/// Constructs an envelope of the specified type
		/// </summary>
		/// <typeparam name="TEnvelope">The type of the envelope to construct.</typeparam>
		/// <param name="message">The message.</param>
		/// <returns></returns>
		public virtual TEnvelope Create<TEnvelope>(IMessage message) where TEnvelope : IEnvelope
		{
			return (TEnvelope)Activator.CreateInstance(typeof(TEnvelope), message);
		}

		/// <summary>
		/// Creates the specified envelope by type identification byte
		/// </summary>
		/// <param name="typeIdentificationByte">The type identification byte.</param>
		/// <returns></returns>
		/// <exception cref="System.ArgumentException">Invalid typeIdentificationByte value</exception>
		public virtual IEnvelope Create(byte typeIdentificationByte)
		{
			switch (typeIdentificationByte)
			{
				case JsonEnvelope.StartOfEnvelope:
					return new JsonEnvelope();
				case XmlEnvelope.StartOfEnvelope:
					return new XmlEnvelope();
			}
			throw new ArgumentException("Invalid typeIdentificationByte value");
		}
	}
}
