/*
 * Sends JSON or prebuilt content as POST requests to the DVR API and turns error responses into
 * DvrRequestException. ReadAuthCookie takes the session value from a response's Set-Cookie header,
 * and later PostAsync calls send it back as a Cookie header, so it must run on a login response
 * first.
 */
using System.Net.Http.Headers;
using System.Text;
using SYNOLIO.Mobile.Client;
using Newtonsoft.Json;

namespace SYNOLIO.Mobile.GarvoTra.Client.Services;

public class RestClient : IRestClient
{
    private readonly HttpClient _httpClient;

    /// <summary>
    /// Set only by ReadAuthCookie; each call overwrites it, with null when no matching cookie is
    /// found.
    /// </summary>
    private string Cookie { get; set; }

    public string Sid = "sid";

    public RestClient()
    {
        // Urls passed to PostAsync are relative to the configured DvrApiUrl; a request taking
        // longer than two seconds is cancelled by HttpClient.
        _httpClient = new HttpClient
        {
            BaseAddress = new Uri(ApplicationManager.Instance.GetConfiguration().DvrApiUrl),
            Timeout = TimeSpan.FromSeconds(2)
        };
    }

    public async Task<HttpResponseMessage> PostAsync(string url, object message, bool setAuthCookie = true)
    {
        var requestMessage = CreateRequestMessage(url, message);
        // Without an earlier ReadAuthCookie the header becomes "sid=" with no value.
        if (setAuthCookie && !string.IsNullOrEmpty(Sid))
        {
            requestMessage.Headers.Authorization = null;
            requestMessage.Headers.Add("Cookie", Sid + "=" + Cookie);
        }

        var responseMessage = await _httpClient.SendAsync(requestMessage);

        // Handle error response from DVR
        await HandleResponse(responseMessage);
        
        return responseMessage;
    }

    public string ReadAuthCookie(HttpResponseMessage response)
    {
        // Picks the first Set-Cookie value starting with Sid; for "sid=abc123" the stored cookie
        // is "abc123".
        var cookieValue = response.Headers.FirstOrDefault(p => p.Key == "Set-Cookie").Value?.FirstOrDefault(p => p.StartsWith(Sid));
        Cookie = cookieValue?.Replace(Sid + "=", string.Empty).Trim();

        return Cookie;
    }

    private async Task HandleResponse(HttpResponseMessage responseMessage)
    {
        // The error body is read as a DvrResponse; when it deserializes to null, the exception
        // carries only the HTTP reason phrase.
        if (!responseMessage.IsSuccessStatusCode)
        {
            var errorMessage = await responseMessage.Content.ReadAsStringAsync();
            var dvrResponse = JsonConvert.DeserializeObject<DvrResponse>(errorMessage);
            if (dvrResponse == null)
            {
                throw new DvrRequestException(responseMessage.ReasonPhrase);
            }
            
            throw new DvrRequestException(dvrResponse.Description)
            {
                StatusCode = dvrResponse.Status
            };
        }
    }
    
    private HttpRequestMessage CreateRequestMessage(string url, object data)
    {
        // HttpContent such as a multipart form is sent unchanged; anything else is serialized to
        // UTF-8 JSON.
        if (data is HttpContent content)
        {
            return new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = content
            };
        }

        var json = JsonConvert.SerializeObject(data);
        return new HttpRequestMessage(HttpMethod.Post, url)
        {
            Content = new StringContent(json, Encoding.UTF8, "application/json")
        };
    }
}
