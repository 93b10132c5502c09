/*
 * Async access to a stored encryption key and stored login data; either task may yield null, so
 * callers must handle that.
 */
namespace SYNOLIO.Mobile.Client.Persistance
{
    public interface ISecureTokenStorage
    {
        Task<string?> GetEncryptionKey();
        Task<string?> RestoreLoginData();
    }
}
