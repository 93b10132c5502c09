/*
 * Static file helpers for copying a file by stream, deleting several files without failing,
 * creating a directory only when absent, and formatting a byte count through the ToDataStorageUnit
 * extension. The methods share no state and can be called in any order.
 */
using System.IO;
using System.Threading.Tasks;
using SYNOLIO.Mobile.Entity.Util;

namespace SYNOLIO.Mobile.GarvoTra.Client.Util
{
    public static class FileUtils
    {
        public static async Task CopyAsync(string sourcePath, string destinationPath)
        {
            // File.Create truncates an existing destination, and both streams are disposed whether
            // the copy finishes or throws.
            using (var source = File.OpenRead(sourcePath))
            using (var destination = File.Create(destinationPath))
            {
                await source.CopyToAsync(destination);
            }
        }

        // Empty paths and files that are not there are skipped, and a file that cannot be deleted
        // does not stop the others.
        public static void SafeDelete(params string[] paths)
        {
            foreach (var path in paths)
            {
                try
                {
                    if (!string.IsNullOrEmpty(path) && File.Exists(path))
                    {
                        File.Delete(path);
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        public static void SafeCreateDirectory(string path)
        {
            // The existence check only skips a redundant call, since CreateDirectory also builds
            // any missing parent folders.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        public static string ConvertBytes(long bytes)
        {
            return bytes.ToDataStorageUnit();
        }
    }
}
