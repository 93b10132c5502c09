/*
 * Controls the DVR camera stream over REST. It logs in once, keeps the auth cookie in the rest
 * client, and posts camera switches, wrapping every call in one shared retry policy.
 */
using System.Net.Http;

namespace SYNOLIO.Mobile.GarvoTra.Client.Services;

using System.Collections.Generic;
using System.Threading.Tasks;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using Polly;
using Polly.Retry;

public class DvrService : IDvrService
{
    private bool _isAuthenticated;
    private const string InvalidRequestError = "An error occurred while sending the request.";
    private readonly IRestClient _restClient;
    private const int InvalidRequestRetry = 3;
    private const int DurationBetweenRequests = 1;
    private AsyncRetryPolicy _policy;

    public int CurrentCamera { get; private set; } = 0;

    public int FrontCameraId => 1;

    public int BackCameraId => 0;
    public DvrService()
    {
        _restClient = new RestClient();
        // Retries up to three more times, one second apart, on any DvrRequestException or on an
        // HttpRequestException with exactly this message. Other errors propagate at once, and a
        // notification is broadcast before each retry.
        _policy = Policy.Handle<HttpRequestException>(ex => ex.Message == InvalidRequestError)
            .Or<DvrRequestException>()
            .WaitAndRetryAsync(InvalidRequestRetry,
                _ => TimeSpan.FromSeconds(DurationBetweenRequests),
                (exception, span) =>
                {
                    ApplicationManager.Instance.Broadcast(new NotificationMessage("#DVR: Unable to connect to the API: " + exception));
                });
    }

    public async Task Login()
    {
        await _policy.ExecuteAsync(LoginInternal);
        // Set only after a login attempt succeeds, so a failed login is attempted again on the
        // next SwitchCamera.
        _isAuthenticated = true;
    }

    public async Task SwitchCamera(int cameraId)
    {
        if (!_isAuthenticated)
        {
            await Login();
        }
        await _policy.ExecuteAsync(async () =>
        {
            return await _restClient.PostAsync("/rtspchn", new { Value = cameraId }, true);
        });
        // Updated only after the post succeeds, so it holds the last camera that was switched
        // successfully.
        CurrentCamera = cameraId;
    }

    private async Task LoginInternal()
    {
        var data = new List<KeyValuePair<string, string>>()
        {
            new("usr", "admin"),
            new("pwd", "<dvr-password>"),
        };

        var response = await _restClient.PostAsync($"/login", new FormUrlEncodedContent(data), true);
        _restClient.ReadAuthCookie(response);
    }
}
