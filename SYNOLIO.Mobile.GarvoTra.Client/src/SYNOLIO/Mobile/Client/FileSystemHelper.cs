/*
 * Copies a directory tree on the real disk by passing a new FileSystem, both paths, the
 * subdirectory switch, an empty string array and true to IO.Utils.DirectoryCopy.
 */
using System.IO.Abstractions;
using SYNOLIO.Mobile.Client.IO;

namespace SYNOLIO.Mobile.Client
{
    public static class FileSystemHelper
    {
        // Files already at the destination are overwritten.
        public static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            IO.Utils.DirectoryCopy(new FileSystem(), sourceDirName, destDirName, copySubDirs, new string[0], true);
        }
    }
}
