/*
 * Stores and finds files on disk under WorkingDirectory/BaseDirectory/OwnerTypeName/OwnerId,
 * naming each one Prefix + Id + "." + Extension, and keeps a separate area of named blobs
 * (LocalDataStore) under WorkingDirectory/AppData. Save creates the owner directory, picks the
 * next numeric id when the template has none and writes the bytes. Load searches that directory
 * and its subdirectories for matching names and returns initialised File objects with their
 * content; Delete removes whatever Load returns. Failures in Load and in path lookups are
 * broadcast as notification messages and come back as empty lists or null rather than exceptions.
 * All disk reads and writes, including those of LocalDataStore, go through the private helpers
 * GetBytes and SaveBytes.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Resources;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace SYNOLIO.Mobile.Client.IO
{
    public class FileManager : Broadcaster, IFileManager
    {
        /// <summary>
        /// Reads and writes named blobs under the AppData folder of the parent's working directory,
        /// or under a given root plus subdirectory. As a nested class it can call the parent's
        /// private SaveBytes, GetBytes and directory properties.
        /// </summary>
        public class LocalDataStore
        {
            private readonly FileManager parentFileManager;

            private const string LocalDataStoreDirectoryName = "AppData";
            /// <summary>
            /// Cached on the first read of LocalDataStoreDirectoryPath; null or empty means it has
            /// not been computed yet.
            /// </summary>
            private string localDataStoreDirectoryPath;

            public string LocalDataStoreDirectoryPath
            {
                // Builds the path lazily and creates the folder if it is missing, so every Save,
                // Load or Delete that goes through this property can rely on AppData existing.
                get
                {
                    if (string.IsNullOrEmpty(localDataStoreDirectoryPath))
                    {
                        localDataStoreDirectoryPath = Path.Combine(parentFileManager.WorkingDirectory, LocalDataStoreDirectoryName);

                        if (!Directory.Exists(localDataStoreDirectoryPath))
                        {
                            Directory.CreateDirectory(localDataStoreDirectoryPath);
                        }
                    }
                    return localDataStoreDirectoryPath;
                }
            }

            public string GetLocalDataDirectoryPath()
            {
                return LocalDataStoreDirectoryPath;
            }

            // internal use only, for unit testing
            public LocalDataStore(FileManager parent)
            {
                parentFileManager = parent;
            }

            /// <summary>
            /// Text is stored as UTF-8 bytes; LoadAsString decodes it the same way.
            /// </summary>
            public void Save(string filename, string data)
            {
                Save(filename, Encoding.UTF8.GetBytes(data));
            }

            public void Save(string filename, byte[] data)
            {
                string path = Path.Combine(LocalDataStoreDirectoryPath, filename);
                parentFileManager.SaveBytes(path, false, data);
            }

            /// <summary>
            /// An empty subdirectory falls back to the plain AppData save, and rootDirectory is
            /// then ignored.
            /// </summary>
            public void Save(string filename, string rootDirectory, string subdirectory, string data)
            {
                if (string.IsNullOrEmpty(subdirectory))
                {
                    Save(filename, data);
                    return;
                }

                Save(filename, rootDirectory, subdirectory, Encoding.UTF8.GetBytes(data));
            }

            public void Save(string filename, string rootDirectory, string subdirectory, byte[] data)
            {
                // A blank root means AppData; for example, a blank root with subdirectory "jobs/7"
                // gives AppData/jobs/7.
                string subPath = Path.Combine(string.IsNullOrWhiteSpace(rootDirectory) ? LocalDataStoreDirectoryPath : rootDirectory, subdirectory);
                if (!string.IsNullOrEmpty(subPath))
                {
                    CreateDirectories(subPath);
                }
                string path = Path.Combine(subPath, filename);
                parentFileManager.SaveBytes(path, false, data);
            }

            private void CreateDirectories(string path)
            {
                // create the directories if they don't exist
                string externalRootDir = parentFileManager.ExternalFilesDirectory;
                string currentPath = externalRootDir;

                // The ExternalFilesDirectory prefix is removed, the rest is split on '/', and each
                // level is created in turn. Example: root "/ext" and path "/ext/a/b" give "/a/b",
                // which splits into "", "a" and "b"; the empty segment is skipped, then /ext/a and
                // /ext/a/b are created if missing.
                string[] pathComponents = path.Replace(externalRootDir, string.Empty).Split('/');

                foreach (string component in pathComponents)
                {
                    if (!string.IsNullOrEmpty(component))
                    {
                        currentPath = Path.Combine(currentPath, component);

                        if (!Directory.Exists(currentPath))
                        {
                            Directory.CreateDirectory(currentPath);
                        }
                    }
                }
            }

            /// <summary>
            /// A null from LoadAsBytes (no such file) is passed through as null, not as an empty
            /// string.
            /// </summary>
            public string LoadAsString(string filename)
            {
                byte[] data = LoadAsBytes(filename);
                if (data == null)
                {
                    return null;
                }
                return Encoding.UTF8.GetString(data, 0, data.Length);
            }

            /// <summary>
            /// GetBytes already returns null for a missing file. The catch covers the case where
            /// opening the file still throws FileNotFoundException: it broadcasts a notice and
            /// returns null.
            /// </summary>
            public byte[] LoadAsBytes(string filename)
            {
                string path = Path.Combine(LocalDataStoreDirectoryPath, filename);

                try
                {
                    return parentFileManager.GetBytes(path, false);
                }
                catch (FileNotFoundException)
                {
                    ApplicationManager.Instance.Broadcast(new NotificationMessage("File doesn't exists: " + path));
                    return null;
                }
            }

            public string LoadAsString(string filename, string subdirectory)
            {
                byte[] data = LoadAsBytes(filename, subdirectory);
                if (data == null)
                {
                    return null;
                }
                return Encoding.UTF8.GetString(data, 0, data.Length);
            }

            /// <summary>
            /// The subdirectory is checked first, so a missing folder returns null with a notice
            /// instead of failing when the file is opened.
            /// </summary>
            public byte[] LoadAsBytes(string filename, string subdirectory)
            {
                string directory = Path.Combine(LocalDataStoreDirectoryPath, subdirectory);
                if (!Directory.Exists(directory))
                {
                    ApplicationManager.Instance.Broadcast(new NotificationMessage("Path doesn't exists: " + directory));
                    return null;
                }
                string path = Path.Combine(LocalDataStoreDirectoryPath, subdirectory, filename);
                ApplicationManager.Instance.Broadcast(new NotificationMessage("Loading File: " + path));
                try
                {
                    return parentFileManager.GetBytes(path, false);
                }
                catch (FileNotFoundException)
                {
                    return null;
                }
            }

            /// <summary>
            /// DateTime.MinValue signals a missing file, so it compares as older than any real
            /// timestamp.
            /// </summary>
            public DateTime GetLastModifiedDate(string filename)
            {
                string path = Path.Combine(LocalDataStoreDirectoryPath, filename);
                if (System.IO.File.Exists(path))
                {
                    FileInfo info = new FileInfo(path);
                    return info.LastWriteTime;
                }
                return DateTime.MinValue;
            }

            public void Delete(string filename)
            {
                System.IO.File.Delete(Path.Combine(LocalDataStoreDirectoryPath, filename));
            }

            /// <summary>
            /// Only files directly in AppData are matched, not those in subfolders. Example: prefix
            /// "log" and extension "txt" give the pattern "log*.txt".
            /// </summary>
            public void Delete(string prefix, string fileExtension)
            {
                string searchPattern = prefix + "*." + fileExtension;

                List<string> allFiles = new List<string>();
                var files = Directory.GetFiles(LocalDataStoreDirectoryPath, searchPattern);
                foreach (string file in files)
                {
                    allFiles.Add(Path.Combine(LocalDataStoreDirectoryPath, file));
                }

                foreach (string file in allFiles)
                {
                    System.IO.File.Delete(file);
                }
            }
        }

        public LocalDataStore LocalData { get; private set; }

        /// <summary>
        /// Root for every owner directory; it is combined with BaseDirectory, OwnerTypeName and
        /// OwnerId.
        /// </summary>
        protected string WorkingDirectory { get; set; }
        /// <summary>
        /// Read only by LocalDataStore.CreateDirectories, as the prefix it strips from a path and
        /// the root it rebuilds the path from.
        /// </summary>
        protected string ExternalFilesDirectory { get; set; }

        public FileManager(IBroadcastController broadcastController,
            string workingDirectory, string persistentStoragePath) : base(broadcastController)
        {
            this.WorkingDirectory = workingDirectory;
            this.ExternalFilesDirectory = persistentStoragePath;
            // Passing this lets the store reach WorkingDirectory lazily and reuse the private byte
            // helpers.
            this.LocalData = new LocalDataStore(this);

        }

        /// <summary>
        /// Calls the generic overload with T inferred as File, so a missing owner directory is
        /// reported through a broadcast.
        /// </summary>
        public IList<File> Load(File template)
        {
            return this.Load(template, logErrorIfNoDirectoryFound: true);
        }

        /// <summary>
        /// Returns the stored files of the template's owner, filtered by Id when one is set, each
        /// initialised with its bytes. No exception escapes: any failure ends in a broadcast and
        /// returns the list as built up to that point.
        /// </summary>
        public IList<T> Load<T>(T template, bool logErrorIfNoDirectoryFound = true) where T : File, new()
        {
            List<T> retVal = new List<T>();

            try
            {
                // With logging turned off, a missing owner directory quietly gives an empty list.
                // With logging on, the GetFileDirectory call below throws
                // DirectoryNotFoundException, and the catch at the end broadcasts a notice.
                if (!logErrorIfNoDirectoryFound && !Directory.Exists(this.GetProposedFileDirectoryPath(template)))
                {
                    // If directory doesn't exist and we don't want to log an error then just return the empty list
                    return retVal;
                }

                // build a search pattern which will match against files retrievable which are subject of our template passed in
                string searchPattern = template.Prefix + (template.Id == null ? "*" : "*" + template.Id.Value);
                // Example: prefix "Photo_", id 3 and extension "jpg" give "Photo_*3.jpg"; with no
                // id the pattern is "Photo_*.jpg". A pattern like "Photo_*3.jpg" also matches ids
                // such as 13 and 23, which are skipped below.
                searchPattern += "." + (string.IsNullOrEmpty(template.Extension) ? "*" : template.Extension);

                // for all files which match search pattern in directory structure based on template properties ...
                foreach (string fileAbsolutePath in RecursiveDirectorySearch(GetFileDirectory(template, createIfNotExists: false), searchPattern))
                {
                    // These three steps cut the path down to what follows the owner directory.
                    // Example: "W/Photos/Job/42/Photo_3.jpg" minus "W/Photos" is
                    // "/Job/42/Photo_3.jpg"; removing 3+1 and then 2+1 characters leaves
                    // "/Photo_3.jpg".
                    string fileRelativePath = fileAbsolutePath.Replace(Path.Combine(WorkingDirectory, template.BaseDirectory), string.Empty);
                    fileRelativePath = fileRelativePath.Remove(0, template.OwnerTypeName.Length + 1);
                    fileRelativePath = fileRelativePath.Remove(0, template.OwnerId.ToString().Length + 1);

                    // Skips the leading separator and takes everything up to and including the
                    // first underscore: for "/Photo_3.jpg", IndexOf gives 6 and Substring(1, 6)
                    // gives "Photo_". A name with no underscore makes Substring throw, which ends
                    // in the general catch below.
                    string prefix = fileRelativePath.Substring(1, fileRelativePath.IndexOf("_"));

                    // Group 1 captures the id digits, which may carry a leading minus sign.
                    GroupCollection matchResult = Regex.Match(fileRelativePath, template.Prefix + "(-?[\\d]+)\\." + template.Extension).Groups;
                    if (matchResult.Count >= 2)
                    {
                        int id = int.Parse(matchResult[1].Value);
                        if (template.Id.HasValue && id != template.Id.Value)
                        {
                            continue;
                        }

                        // define a file which represents the properties of our stored file
                        File file = ConstructFileTypeFromPrefix(prefix) ?? this.ConstructFromTemplate(template);

                        // fill out the required attributes based on the file name and its parent directories
                        file.Initialise(template.OwnerTypeName, template.OwnerId, id, GetBytes(fileAbsolutePath, false));

                        // add file to our list of retrieved files
                        retVal.Add((T)file);
                    }
                }

                // Files directly in the owner directory come before those found in its subfolders,
                // following the order of RecursiveDirectorySearch.
                return retVal;
            }
            catch (DirectoryNotFoundException)
            {
                //Log
                this.Broadcast(new NotificationMessage(string.Format(strings.NoFolderFoundNoPicturesTransferred, template.OwnerTypeName, template.OwnerId)));
                // Callers such as Delete get an empty or partly filled list back instead of an
                // exception.
                return retVal;
            }
            catch (Exception ex)
            {
                this.Broadcast(new NotificationMessage(strings.LoadFileFailed, ex));
                return retVal;
            }
        }

        /// <summary>
        /// Creates an instance of the template's runtime type, so a derived template yields derived
        /// objects and the cast to T in Load holds.
        /// </summary>
        private File ConstructFromTemplate<T>(T template) where T : File, new()
        {
            return Activator.CreateInstance(template.GetType()) as T;
        }

        [Obsolete("ConstructFromTemplate instead")]
        private File ConstructFileTypeFromPrefix(string prefix)
        {
            switch (prefix)
            {
                case "Photo_":
                    return new PhotoFile();
                case "DriverSignature_":
                    return new DriverSignatureFile();
                case "CustomerSignature_":
                    return new CustomerSignatureFile();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Ensures the owner directory exists, builds a new instance of the template's type
        /// carrying its owner, id and content, and writes the content to Prefix + Id + "." +
        /// Extension. Because of FileMode.Create, a file that already has that id is overwritten.
        /// </summary>
        public File Save(File template)
        {
            // This method creates the directory if it doesn't exist
            GetFilePath(template, createIfNotExists: true);

            File savedFile = (File)Activator.CreateInstance(template.GetType());
            // if its a new file (no id), save with next available file id
            if (!template.Id.HasValue)
            {
                // Example: with Photo_0.jpg and Photo_4.jpg present, maxId becomes 4 and the new
                // file gets id 5; an empty directory gives id 0.
                int nextFileId = GetNextFileId(template);
                savedFile.Initialise(template.OwnerTypeName, template.OwnerId, nextFileId, template.Content);
            }
            else
            {
                // otherwise, we're updating the existing file
                savedFile.Initialise(template.OwnerTypeName, template.OwnerId, template.Id.Value, template.Content);
            }

            // The check runs after the directory has been created and the id chosen, but before
            // anything is written, so a null Content throws without creating a file.
            if (savedFile.Content == null)
            {
                throw new ArgumentException("File must have Content in order to be saved.");
            }

            SaveBytes(this.GetAbsolutePath(savedFile), false, savedFile.Content);

            return savedFile;
        }

        public T Save<T>(T template) where T : File, new()
        {
            // Delegates to the non-generic Save; the cast holds because that method builds its
            // result from template.GetType().
            return (T)Save((File)template);
        }

        /// <summary>
        /// With no Id on the template, every file of the owner that matches its prefix and
        /// extension is removed; with an Id, only that one is. Each path is broadcast before it is
        /// deleted.
        /// </summary>
        public void Delete(File template)
        {
            foreach (File file in Load(template))
            {
                string fileAbsolutePath = this.GetAbsolutePath(file);
                this.Broadcast(new NotificationMessage(string.Format(strings.DeletingFile, fileAbsolutePath)));
                System.IO.File.Delete(fileAbsolutePath);
            }
        }
        /// <summary>
        /// Same as Delete(File), but loads through the generic overload, with T kept as the
        /// caller's type.
        /// </summary>
        public void Delete<T>(T template) where T : File, new()
        {
            foreach (T file in this.Load(template, true))
            {
                string fileAbsolutePath = this.GetAbsolutePath(file);
                this.Broadcast(new NotificationMessage(string.Format(strings.DeletingFile, fileAbsolutePath)));
                System.IO.File.Delete(fileAbsolutePath);
            }
        }

        /// <summary>
        /// Example: prefix "Photo_", id 3 and extension "jpg" give "Photo_3.jpg". A file without an
        /// Id has no name, so ArgumentException is thrown.
        /// </summary>
        public static string GetFileSystemName(IFile f)
        {
            if (!f.Id.HasValue)
            {
                throw new ArgumentException("File does not yet have an Id, so cannot have a FileName");
            }
            return f.Prefix + f.Id.Value + "." + f.Extension;
        }

        /// <summary>
        /// The owner directory must already exist. If it does not, a notice is broadcast with
        /// forcedSync set and null is returned instead of an exception.
        /// </summary>
        public string GetAbsolutePath(IFile f)
        {
            try
            {
                return Path.Combine(GetFileDirectory(f), this.GetFileName(f));
            }
            catch (DirectoryNotFoundException ex)
            {
                this.Broadcast(new NotificationMessage(string.Format(strings.GetAbsolutePathReturnedEmpty, ex.Message), forcedSync: true));
                return null;
            }
        }

        public string GetFileName(IFile f)
        {
            return GetFileSystemName(f);
        }

        /// <summary>
        /// Only builds the path, without touching the disk; for example "W", "Photos", "Job" and 42
        /// give W/Photos/Job/42.
        /// </summary>
        private string GetProposedFileDirectoryPath(IFile f)
        {
            return Path.Combine(Path.Combine(Path.Combine(WorkingDirectory, f.BaseDirectory), f.OwnerTypeName), f.OwnerId.ToString());
        }

        /// <summary>
        /// Throws DirectoryNotFoundException when the directory is missing; Load, GetAbsolutePath
        /// and the overload below rely on catching it.
        /// </summary>
        private string GetFileDirectory(IFile f)
        {
            string fullPath = GetProposedFileDirectoryPath(f);

            if (!Directory.Exists(fullPath))
            {
                throw new DirectoryNotFoundException("GetFileDirectory failed to find: " + fullPath);
            }

            return fullPath;
        }

        /// <summary>
        /// With createIfNotExists set, the missing directory is created together with any missing
        /// parents; otherwise the exception is rethrown unchanged.
        /// </summary>
        private string GetFileDirectory(File f, bool createIfNotExists)
        {
            try
            {
                return GetFileDirectory(f);
            }
            catch (DirectoryNotFoundException)
            {
                if (createIfNotExists)
                {
                    // This method is called on GetFilePath and can also be used to save, so
                    // we need to create a directory for deep heirarchical structures (i.e. dropOff/1/jobid)
                    // As a side affect, of IO we check whether it exists

                    string fullPath = GetProposedFileDirectoryPath(f);

                    Directory.CreateDirectory(fullPath);

                    return fullPath;
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Depth-first: a directory's own matches come first, then those of each subdirectory, to
        /// any depth.
        /// </summary>
        private List<string> RecursiveDirectorySearch(string path, string searchPattern)
        {
            List<string> allFiles = new List<string>();

            var files = Directory.GetFiles(path, searchPattern);
            foreach (string file in files)
            {
                allFiles.Add(Path.Combine(path, file));
            }

            var dirs = Directory.GetDirectories(path);
            foreach (string dir in dirs)
            {
                allFiles.AddRange(RecursiveDirectorySearch(dir, searchPattern));
            }

            return allFiles;
        }

        /// <summary>
        /// Returns null for a missing file rather than throwing. The whole file is read with a
        /// single Read call, and a general Exception is thrown if fewer bytes come back than the
        /// stream length.
        /// </summary>
        private byte[] GetBytes(string filePath, bool compressed)
        {
            byte[] fileBytes;

            if (System.IO.File.Exists(filePath))
            {

                using (Stream source = new FileStream(filePath, FileMode.Open))
                {
                    fileBytes = new byte[source.Length];
                    if (source.Read(fileBytes, 0, Convert.ToInt32(source.Length)) != source.Length)
                    {
                        throw new Exception("An error has occurred reading the file");
                    }
                    if (compressed)
                    {
                        fileBytes = Compressor.Compress(fileBytes);
                    }
                    return fileBytes;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// FileMode.Create truncates an existing file, so saving replaces the old bytes rather than
        /// appending. The length check after writing throws if the stream ends up a different size
        /// from the data.
        /// </summary>
        private void SaveBytes(string filePath, bool compress, byte[] fileBytes)
        {
            using (Stream source = new FileStream(filePath, FileMode.Create))
            {
                if (compress)
                {
                    fileBytes = Compressor.Compress(fileBytes);
                }

                source.Write(fileBytes, 0, fileBytes.Length);

                if (fileBytes.Length != source.Length)
                {
                    throw new Exception("An error has occurred saving the file");
                }
            }

        }

        /// <summary>
        /// Save calls this for its side effect of creating the directory. With a null Id the name
        /// part has no number, for example "Photo_.jpg".
        /// </summary>
        private string GetFilePath(File f, bool createIfNotExists)
        {
            return Path.Combine(GetFileDirectory(f, createIfNotExists), f.Prefix + f.Id + "." + f.Extension);
        }

        /// <summary>
        /// Starts at -1 so that an empty directory yields id 0. Only the owner directory itself is
        /// scanned, not its subfolders.
        /// </summary>
        private int GetNextFileId(File f)
        {
            int maxId = -1;
            DirectoryInfo directoryInfo = new DirectoryInfo(this.GetFileDirectory(f, createIfNotExists: true));
            FileInfo[] files = directoryInfo.GetFiles(f.Prefix + "*." + f.Extension);
            if (files != null && files.Length > 0)
            {
                foreach (FileInfo file in files)
                {
                    int id = GetIdFromFileName(file.Name, f.Prefix, f.Extension);
                    if (id > maxId)
                    {
                        maxId = id;
                    }
                }
            }

            return ++maxId;
        }

        /// <summary>
        /// The digits captured in group 1 are parsed as the id; int.Parse throws OverflowException
        /// for a run of digits too large for an int.
        /// </summary>
        private int GetIdFromFileName(string filename, string prefix, string extension)
        {
            GroupCollection matchResult = Regex.Match(filename, prefix + "([\\d]+)\\." + extension).Groups;
            if (matchResult.Count < 2)
            {
                throw new ArgumentException("filename not of expected format of {Prefix}{Id}.{Extension}", "filename");
            }
            return int.Parse(matchResult[1].Value);
        }

        #region Async

        /// <summary>
        /// Runs the synchronous Load on the thread pool. Because Load catches everything, errors
        /// still end as broadcasts and an empty or partial list, not as a faulted task.
        /// </summary>
        public Task<IList<T>> LoadAsync<T>(T template, bool logErrorIfNoDirectoryFound = true) where T : File, new()
        {
            return Task.Run(() => this.Load(template, logErrorIfNoDirectoryFound));
        }

        /// <summary>
        /// Runs Delete on the thread pool; an exception from Delete, for example from
        /// System.IO.File.Delete, faults the returned task.
        /// </summary>
        public Task DeleteAsync(File template)
        {
            return Task.Run(() => this.Delete(template));
        }

        #endregion Async
    }
}
