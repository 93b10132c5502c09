/*
 * Uploads a local file to a blob URL with a single HTTP PUT.
 */
using System.IO;
namespace SYNOLIO.Mobile.GarvoTra.Client.Services;

public class HttpClientImplementation : IHttpClient
{
    /// <summary>
    /// One HttpClient is created per instance and reused for every upload.
    /// </summary>
    private readonly HttpClient httpClient;

    public HttpClientImplementation()
    {
        httpClient = new HttpClient();
    }

    public async Task UploadToBlobContainer(string filePath, string uploadUrl)
    {
        // Envía el archivo PUT a la url de azure
        using (var fileStream = File.OpenRead(filePath))
        {
            var content = new StreamContent(fileStream);
            // The x-ms-blob-type header tells Azure Blob Storage to store the body as a block
            // blob.
            content.Headers.Add("x-ms-blob-type", "BlockBlob");
            var response = await httpClient.PutAsync(new Uri(uploadUrl), content);
            // Any non-success status throws HttpRequestException.
            response.EnsureSuccessStatusCode();
        }
    }
}
