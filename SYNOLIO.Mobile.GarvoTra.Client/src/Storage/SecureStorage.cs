/*
 * Implements ISecureStorage by forwarding each get, set and remove call unchanged to the MAUI
 * platform secure store, returning its tasks and result directly.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.Storage
{
    using System.Threading.Tasks;

    public class SecureStorage : ISecureStorage
    {
        public Task<string> GetAsync(string key)
        {
            return Microsoft.Maui.Storage.SecureStorage.Default.GetAsync(key);
        }

        public bool Remove(string key)
        {
            return Microsoft.Maui.Storage.SecureStorage.Default.Remove(key);
        }

        public Task SetAsync(string key, string value)
        {
            return Microsoft.Maui.Storage.SecureStorage.Default.SetAsync(key, value);
        }
    }
}
