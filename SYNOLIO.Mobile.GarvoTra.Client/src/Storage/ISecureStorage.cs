namespace SYNOLIO.Mobile.GarvoTra.Client.Storage
{
    /// <summary>
    /// Async key-value storage for secret values.
    /// </summary>
    public interface ISecureStorage
    {
	    /// <summary>
	    /// Gets value for given key
	    /// </summary>
	    System.Threading.Tasks.Task<string> GetAsync(string key);

	    /// <summary>
	    /// Sets value for given key
	    /// </summary>
	    System.Threading.Tasks.Task SetAsync(string key, string value);

	    /// <summary>
	    /// Removes a key and value for a specific key
	    /// </summary>
	    bool Remove(string key);
	}
}
