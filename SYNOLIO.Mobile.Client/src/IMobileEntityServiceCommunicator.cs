/*
 * Uploads entities as an XML string with an auth token, device GUID and app version, and builds
 * upload URLs. It is disposable.
 */
using System;
using SYNOLIO.Security;

namespace SYNOLIO.Mobile.Client
{
    public interface IMobileEntityServiceCommunicator : IDisposable
    {
        void SaveEntities(AuthenticationToken authToken, string deviceGuid, string appVersion, string objectsAsXml);

        string GetUploadUrl(string fileName);
    }
}
