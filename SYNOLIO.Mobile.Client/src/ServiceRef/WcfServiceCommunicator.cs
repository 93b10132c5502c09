/*
 * Each PerformOperation call creates a new channel from one cached factory and runs the caller's
 * delegate on it. The channel is closed afterwards, or aborted and the exception rethrown if
 * anything fails. The factory is the only shared state. Abort and Dispose release it and set it to
 * null, so a later operation builds a new one from the binding as it stands then. The binding's
 * security mode follows the endpoint address scheme.
 */
using System;
using System.ServiceModel;
using System.Xml;

namespace SYNOLIO.Mobile.Client.Wcf
{
    // Opens a channel of TChannel over a BasicHttpBinding to the given address. The channel factory
    // is built on the first operation, so the binding can still be changed by the derived class.
    // Timeouts are in milliseconds.
    public abstract class WcfServiceCommunicator<TChannel> : IDisposable
    {
        private readonly EndpointAddress endpointAddress;
        private ChannelFactory<TChannel> channelFactory;

        protected BasicHttpBinding WebServiceBinding { get; }

        /// <summary>
        /// An https address gets transport security and any other scheme gets none. Each timeout
        /// argument is in milliseconds, so 30000 becomes 30 seconds.
        /// </summary>
        protected WcfServiceCommunicator(string webServiceUrl, int openTimeout, int closeTimeout, int sendTimeout, int receiveTimeout, EndpointAddress endpointAddress)
        {
            this.endpointAddress = endpointAddress;

            WebServiceBinding = new BasicHttpBinding(endpointAddress.Uri.Scheme == Uri.UriSchemeHttps ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None)
            {
                MaxBufferSize = int.MaxValue,
                MaxReceivedMessageSize = int.MaxValue,
                ReaderQuotas = XmlDictionaryReaderQuotas.Max,
                AllowCookies = true,
                OpenTimeout = TimeSpan.FromMilliseconds(openTimeout),
                CloseTimeout = TimeSpan.FromMilliseconds(closeTimeout),
                SendTimeout = TimeSpan.FromMilliseconds(sendTimeout),
                ReceiveTimeout = TimeSpan.FromMilliseconds(receiveTimeout)
            };
        }

        /// <summary>
        /// This changes the binding the factory is built from. Call it before the first operation,
        /// or after Abort or Dispose, so the factory is built with it.
        /// </summary>
        protected void SetReceiveTimeout(TimeSpan timeout)
        {
            WebServiceBinding.ReceiveTimeout = timeout;
        }

        protected void SetBindingName(string name)
        {
            WebServiceBinding.Name = name;
        }

        public void PerformOperation(Action<TChannel> operation)
        {
            // The void form runs through the generic path with a null result, so both forms share
            // the close and abort handling.
            PerformOperation<object>(channel =>
            {
                operation(channel);
                return null;
            });
        }

        public TResult PerformOperation<TResult>(Func<TChannel, TResult> operation)
        {
            // Built once and kept until Abort or Dispose clears it.
            if (channelFactory == null)
            {
                channelFactory = new ChannelFactory<TChannel>(WebServiceBinding, endpointAddress);
            }

            var channel = channelFactory.CreateChannel();
            var communicationObject = (ICommunicationObject)channel;

            try
            {
                var result = operation(channel);
                // The result is held while the channel closes and is returned only after a
                // successful close.
                communicationObject.Close();
                return result;
            }
            catch
            {
                // A failure in the delegate or in Close aborts the channel instead of closing it,
                // and the original exception is rethrown.
                communicationObject.Abort();
                throw;
            }
        }

        public void Abort()
        {
            // The factory is dropped at once, and the next operation builds a new one.
            channelFactory?.Abort();
            channelFactory = null;
        }

        public void Dispose()
        {
            if (channelFactory == null)
            {
                return;
            }

            // A faulted factory cannot be closed gracefully, so it is aborted. Any other state is
            // closed normally.
            if (channelFactory.State == CommunicationState.Faulted)
            {
                channelFactory.Abort();
            }
            else
            {
                channelFactory.Close();
            }

            channelFactory = null;
        }
    }
}
