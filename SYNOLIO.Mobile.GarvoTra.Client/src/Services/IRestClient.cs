/*
 * Posts an object to a URL, setting an auth cookie unless told not to, and reads the auth cookie
 * from a response.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace SYNOLIO.Mobile.GarvoTra.Client.Services
{
    public interface IRestClient
    {
        Task<HttpResponseMessage> PostAsync(string url, object message, bool setAuthCookie = true);
        string ReadAuthCookie(HttpResponseMessage response);
    }
}
