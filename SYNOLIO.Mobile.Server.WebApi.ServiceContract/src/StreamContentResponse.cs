using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace SYNOLIO.Mobile.Server.WebApi.ServiceContract
{
    /// <summary>
    /// Wrapper around HttpContent to return stream result
    /// </summary>
    public class StreamContentResponse : IDisposable
    {
        /// <summary>
        /// Create instance from response.
        /// </summary>
        public static async Task<StreamContentResponse> CreateFromResponse(HttpResponseMessage response)
        {
            // Reads the range headers before taking the stream, so all length fields are set
            // before any caller reads the content.
            StreamContentResponse instance = new StreamContentResponse();
            instance.HttpContent = response.Content;
            instance.ContentLength = response.Content.Headers.ContentLength;
            var contentRange = response.Content.Headers.ContentRange;
            // Without a range header the reply is the whole resource, so the total length equals
            // this reply's length and the offset is zero.
            if (contentRange != null && contentRange.HasRange)
            {
                // An open range with no start is treated as offset zero; the total length stays
                // null when the server reports it as unknown.
                instance.ContentOffset = contentRange.From.GetValueOrDefault(0);
                instance.ContentTotalLength = contentRange.Length;
            }
            else
            {
                instance.ContentOffset = 0;
                instance.ContentTotalLength = instance.ContentLength;
            }
            instance.Content = await response.Content.ReadAsStreamAsync();

            return instance;
        }

        private StreamContentResponse()
        { }

        /// <summary>
        /// Gets the stream content.
        /// </summary>
        public Stream Content { get; private set; }

        /// <summary>
        /// Gets the length of the content in the stream.
        /// </summary>
        public long? ContentLength { get; private set; }

        /// <summary>
        /// Gets the offset within the stream from the first byte read.
        /// </summary>
        public long? ContentOffset { get; private set; }

        /// <summary>
        /// Gets the total length of the complete stream that the HttpContent came from.
        /// </summary>
        public long? ContentTotalLength { get; private set; }

        /// <summary>
        /// Gets the underlying HttpContent object.
        /// </summary>
        public HttpContent HttpContent { get; private set; }


        /// <summary>
        /// Dispose the underlying Stream object
        /// </summary>
        public void Dispose()
        {
            // Only the stream is disposed here; the HttpContent and the response that owns it are
            // left to the caller.
            this.Content.Dispose();
        }
    }
}
