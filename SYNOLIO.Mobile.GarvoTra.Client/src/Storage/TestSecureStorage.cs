/*
 * Keeps ISecureStorage values in an in-memory dictionary for the life of the instance.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.Storage
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public class TestSecureStorage : ISecureStorage
    {
        private Dictionary<string, string> storage = new Dictionary<string, string>();

        public Task<string> GetAsync(string key)
        {
            // Reading a key that was never set throws KeyNotFoundException.
            return Task.FromResult(this.storage[key]);
        }

        public bool Remove(string key)
        {
            return this.storage.Remove(key);
        }

        public Task SetAsync(string key, string value)
        {
            // Add throws ArgumentException if the key is already present.
            this.storage.Add(key, value);
            return Task.CompletedTask;
        }
    }
}
