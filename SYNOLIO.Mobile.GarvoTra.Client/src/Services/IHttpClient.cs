using System.Threading.Tasks;

namespace SYNOLIO.Mobile.GarvoTra.Client.Services
{
    /// <summary>
    /// Http client that allows specific client logic to be implemented in concrete client
    /// </summary>
    public interface IHttpClient
    {
        /// <summary>
        /// Uploads a local file to the given blob upload URL.
        /// </summary>
        Task UploadToBlobContainer(string filePath, string uploadUrl);
    }
}
