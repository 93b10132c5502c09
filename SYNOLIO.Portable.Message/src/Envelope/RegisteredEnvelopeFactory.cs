using System;
using System.Collections.Generic;

namespace SYNOLIO.Portable.Message.Envelope
{
	/// <summary>
	/// Envelope factory method supporting registrations of envelope types
	/// </summary>
	public class RegisteredEnvelopeFactory : DefaultEnvelopeFactory
	{
		/// <summary>
		/// One factory function per type identification byte; the function is handed the byte it
		/// was registered under.
		/// </summary>
		Dictionary<byte, Func<byte, IEnvelope>> registeredFactories;

		/// <summary>
		/// Initializes a new instance of the <see cref="RegisteredEnvelopeFactory"/> class.
		/// </summary>
		public RegisteredEnvelopeFactory()
		{
			registeredFactories = new Dictionary<byte, Func<byte, IEnvelope>>();
		}

		/// <summary>
		/// Creates the specified envelope for the signified envelope type
		/// </summary>
		/// <param name="typeIdentificationByte">The type identification byte.</param>
		/// <returns></returns>
		/// <exception cref="System.ArgumentException">typeIdentificationByte value '" + typeIdentificationByte.ToString("X2") + "' is not registered.</exception>
		public override IEnvelope Create(byte typeIdentificationByte)
		{
			// This override never falls back to the base factory, so only registered bytes can be
			// created.
			if (registeredFactories.ContainsKey(typeIdentificationByte))
			{
				return registeredFactories[typeIdentificationByte].Invoke(typeIdentificationByte);
			}
			// An unknown byte throws instead of returning null; the byte appears in hex, for
			// example 10 shows as "0A".
			throw new ArgumentException("typeIdentificationByte value '" + typeIdentificationByte.ToString("X2") + "' is not registered.");
		}

		/// <summary>
		/// Registers the specified type identification byte.
		/// </summary>
		/// <param name="typeIdentificationByte">The type identification byte that will be used to recognised the envelope type during deserialization.</param>
		/// <param name="envelopeFactoryFunc">Function that will be invoked to create the envelope type</param>
		/// <param name="allowReplace">if set to <c>true</c> [allow replace].</param>
		public void Register(byte typeIdentificationByte, Func<byte, IEnvelope> envelopeFactoryFunc, bool allowReplace = false)
		{
			if (registeredFactories.ContainsKey(typeIdentificationByte))
			{
				// An existing registration is replaced only on request; otherwise a duplicate
				// throws and the first registration stays in place.
				if (allowReplace)
				{
					registeredFactories[typeIdentificationByte] = envelopeFactoryFunc;
					return;
				}
				throw new InvalidOperationException("typeIdentificationByte '" + typeIdentificationByte.ToString("X2") + "' already registered and allowReplace is false.");
			}
			registeredFactories.Add(typeIdentificationByte, envelopeFactoryFunc);
		}

		/// <summary>
		/// Unregisters the specified type identification byte.
		/// </summary>
		/// <param name="typeIdentificationByte">The type identification byte.</param>
		public void Unregister(byte typeIdentificationByte)
		{
			// Removing a byte that was never registered does nothing and does not throw.
			registeredFactories.Remove(typeIdentificationByte);
		}
	}

	public class RegisteredEnvelopeFactory<TEnvelope> : RegisteredEnvelopeFactory where TEnvelope : IEnvelope, new()
	{
		public RegisteredEnvelopeFactory() : base()
		{
			// A throwaway instance is built just to read its type byte, so TEnvelope's constructor
			// runs once here and again on every Create, which returns a new instance each time.
			Register(new TEnvelope().TypeIdentificationByte, (b) => new TEnvelope());
		}
	}
}
