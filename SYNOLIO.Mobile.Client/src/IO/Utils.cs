using System;
using System.IO;
using System.IO.Abstractions;
using System.Linq;

namespace SYNOLIO.Mobile.Client.IO
{
	public static class Utils
    {
		public static void DirectoryCopy(IFileSystem io, string sourceDirName, string destDirName)
		{
			// Copies only the top-level files, without overwriting.
			DirectoryCopy(io, sourceDirName, destDirName, false);
		}

		//**************************************
		// Copies a directory to the destination specified, along with all files
		//**************************************
		public static void DirectoryCopy(IFileSystem io, string sourceDirName, string destDirName, bool copySubDirs)
		{
			// Recurses into subdirectories when asked, with nothing excluded and no overwriting.
			DirectoryCopy(io, sourceDirName, destDirName, copySubDirs, new string[]{}, false);
		}

		//**************************************
		// Copies a directory excluding those sub directories specified in the exclude
		//**************************************
		public static void DirectoryCopy(IFileSystem io, string sourceDirName, string destDirName, bool copySubDirs, string[] excludeSubDirs, bool allowOverwrite = false)
		{
			// the source dir... broken down.
			var dir = io.DirectoryInfo.New(sourceDirName);
			// Subdirectories are listed before the existence check, so a missing source may fail
			// here rather than with the message below.
			var dirs = dir.GetDirectories();

			if (!dir.Exists)
			{
				throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
			}

			// create the destination
			if (!io.Directory.Exists(destDirName))
			{
				io.Directory.CreateDirectory(destDirName);
			}

			// Files are copied before recursing, so each level's files land before its
			// subdirectories are created.
			foreach (var fileBase in dir.GetFiles().Cast<FileInfoBase>())
			{
				// create the full path to where we will copy the file.
				var temppath = io.Path.Combine(destDirName, fileBase.Name);
				// copy the file
				fileBase.CopyTo(temppath, allowOverwrite);
			}

			// go through and process each directory
			if (copySubDirs)
			{
				// Exclusions match by bare name at every depth, so excluding "bin" skips any
				// folder named "bin" anywhere below the source.
				foreach (var subDir in dirs.Where(d => !excludeSubDirs.Contains(d.Name)))
				{
					var subDirBase = (DirectoryInfoBase)subDir;
					// and now we need to figure out the full path to each dir, and copy that ...
					var temppath = io.Path.Combine(destDirName, subDirBase.Name);
					// The same exclude list and overwrite flag are passed down, so one call's
					// rules apply to the whole tree.
					DirectoryCopy(io, subDirBase.FullName, temppath, copySubDirs, excludeSubDirs, allowOverwrite);
				}
			}
		}
	}
}
