// Stand-in of Microsoft.Maui.Storage (Microsoft.Maui.Essentials): secure storage kept in a file under the app's data folder.
using System.Text.Json;

namespace Microsoft.Maui.Storage
{
    public interface IFileSystem
    {
        string AppDataDirectory { get; }
    }

    public static class FileSystem
    {
        public static IFileSystem Current { get; } = new FileSystemImplementation();

        public static string AppDataDirectory { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        private class FileSystemImplementation : IFileSystem
        {
            public string AppDataDirectory => FileSystem.AppDataDirectory;
        }
    }

    public interface ISecureStorage
    {
        Task<string> GetAsync(string key);
        Task SetAsync(string key, string value);
        bool Remove(string key);
    }

    public static class SecureStorage
    {
        public static ISecureStorage Default { get; } = new FileSecureStorage();

        private class FileSecureStorage : ISecureStorage
        {
            private readonly object gate = new object();

            private string Path => System.IO.Path.Combine(FileSystem.AppDataDirectory, "securestorage.json");

            private Dictionary<string, string> Read()
            {
                return System.IO.File.Exists(Path)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(Path))
                    : new Dictionary<string, string>();
            }

            private void Write(Dictionary<string, string> values)
            {
                System.IO.Directory.CreateDirectory(FileSystem.AppDataDirectory);
                System.IO.File.WriteAllText(Path, JsonSerializer.Serialize(values));
            }

            public Task<string> GetAsync(string key)
            {
                lock (gate)
                {
                    return Task.FromResult(Read().TryGetValue(key, out var value) ? value : null);
                }
            }

            public Task SetAsync(string key, string value)
            {
                lock (gate)
                {
                    var values = Read();
                    values[key] = value;
                    Write(values);
                }
                return Task.CompletedTask;
            }

            public bool Remove(string key)
            {
                lock (gate)
                {
                    var values = Read();
                    var removed = values.Remove(key);
                    if (removed)
                        Write(values);
                    return removed;
                }
            }
        }
    }
}
