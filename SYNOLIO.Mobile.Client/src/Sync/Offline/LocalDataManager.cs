/*
 * Persists entities as one XML file per item under a storage root, grouping items into lists by
 * list id and type name. Each file name is built from an item number, the type name and the list
 * id, and lists are read back by matching that name pattern and sorting on the leading number.
 * Items with id 0 get negative numbers from a per-instance cache, while GetNextId counts upward
 * from the largest stored number. Saves replace any existing file, broadcast a notification when
 * they do, and wrap the write in a retry policy.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.CommsServer.Policies;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Entity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace SYNOLIO.Mobile.Client.Sync.Offline
{

    public class LocalDataManager : Broadcaster, IFileLocalDataManager, ILocalDataManager
    {
        /// <summary>
        /// SaveItem runs each write through this policy, which handles any exception by retrying
        /// under the given backoff profile.
        /// </summary>
        private static readonly RetryPolicy Retry = RetryPolicy.Handle<Exception>().Backoff(new BackoffProfile(TimeSpan.FromMilliseconds(20), 3, TimeSpan.FromMilliseconds(50)));

            private readonly string persistPath;

            private static readonly string FileExtension = ".obj";

            /// <summary>
            /// Keyed by (list id, type name), it holds the last number GetNextFileNumber handed out
            /// for that list, so later calls count down from it without rescanning the directory.
            /// </summary>
            private Dictionary<(string, string), int> nextIdCache = new();

            public LocalDataManager(IBroadcastController broadcastController, string persistentStorageRoot) : base(broadcastController)
            {
                if (string.IsNullOrEmpty(persistentStorageRoot))
                {
                    throw new InitialisationException("LocalDataManager Persist storage path has not been defined.");
                }
                this.persistPath = persistentStorageRoot;

                // The directory is created here if missing, so later file calls can assume it
                // exists.
                if (!Directory.Exists(this.persistPath))
                {
                    Directory.CreateDirectory(this.persistPath);
                }
            }

        private string GetFilename(string listId, string fileTypeName, int fileNumber)
        {
            // Example: root "data", list "inbox", type "Note" and number -2 give
            // "data/-2_Note_inbox.obj" where the separator is '/'. Negative numbers keep their
            // minus sign in the name.
            return $"{persistPath}{Path.DirectorySeparatorChar}{fileNumber}_{fileTypeName}_{listId}{FileExtension}";
        }

        private string GetFilename<T>(string listId, int itemId)
        {
            return GetFilename(listId, typeof(T).Name, itemId);
        }

        public IList<string> GetFilenamesInList(string listId, string filenameType)
        {
            IList<string> fileList = new List<string>();

            DirectoryInfo directoryInfo = new DirectoryInfo(persistPath);

            // The pattern matches every file ending in _type_list.obj, and the text before the
            // first underscore is parsed for sorting. Files 3, 1, -1 and -2 come back in that
            // order, and a prefix that is not an integer makes Convert.ToInt32 throw.
            foreach (FileInfo file in directoryInfo.GetFiles("*_" + filenameType + "_" + listId + FileExtension).OrderByDescending(f => Convert.ToInt32(f.Name.Substring(0, f.Name.IndexOf("_")))).ToList())
            {
                fileList.Add(file.FullName);
            }
            return fileList;
        }

        public IList<string> GetFilenamesInList<T>(string listId)
        {
            return GetFilenamesInList(listId, typeof(T).Name);
        }

        public int GetNextFileNumber(string listId, string fileTypeName)
        {
            int nextFileNumber = default;
            // The first request for a list scans the directory once, and each later request
            // decrements the cached value, so a list that starts empty gets -1, -2, -3. Files
            // saved or deleted afterwards do not change the cache.
            if (!nextIdCache.TryGetValue((listId, fileTypeName), out nextFileNumber))
            {
                nextFileNumber = CalculateInitialFileNumber(listId, fileTypeName);
                nextIdCache.Add((listId, fileTypeName), nextFileNumber);
            }
            else
            {
                nextFileNumber--;
                nextIdCache[(listId, fileTypeName)] = nextFileNumber;
            }
            return nextFileNumber;
        }

        private int CalculateInitialFileNumber(string listId, string fileTypeName)
        {
            // Starting from 0 means positive file numbers never lower the result. Files 3 and -2
            // give -3, files 1 and 2 give -1, and no files give -1.
            int initialFileId = 0;
            foreach (string filename in GetFilenamesInList(listId, fileTypeName))
            {
                // Strips the _type_list.obj suffix, leaving only the number.
                int fileId = Convert.ToInt32(Path.GetFileName(filename).Replace("_" + fileTypeName + "_" + listId + FileExtension, string.Empty));
                if (fileId < initialFileId)
                {
                    initialFileId = fileId;
                }
            }
            return --initialFileId;
        }

        public int GetNextFileNumber<T>(string listId)
        {
            return GetNextFileNumber(listId, typeof(T).Name);
        }

        private T LoadItem<T>(string filename)
        {
            using (FileStream fs = File.OpenRead(filename))
            {
                // The serializer is taken for the requested T, not for the runtime type of the
                // stored object.
                return (T)XmlSerializers.Get(typeof(T)).Deserialize(fs);
            }
        }

        public void DeleteList(string listId, string filenameType)
        {
            foreach (string filename in GetFilenamesInList(listId, filenameType))
            {
                File.Delete(filename);
            }
        }

        public void DeleteList<T>(string listId)
        {
            DeleteList(listId, typeof(T).Name);
        }

        public void DeleteItem<T>(string listId, T item) where T : MobileEntity
        {
            // The file is located from the item's current id. An item whose id is still 0 looks
            // for file 0, and a missing file is ignored.
            string filename = GetFilename<T>(listId, item.GetId());

            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
        }

        public void DeleteItems<T>(string listId, IList<T> items) where T : MobileEntity
        {
            foreach (T item in items)
            {
                DeleteItem(listId, item);
            }
        }

        public void SaveItem(string listId, string fileTypeName, int fileNumber, object item)
        {
            var filename = GetFilename(listId, fileTypeName, fileNumber);

            if (File.Exists(filename))
            {
                File.Delete(filename);
                // Deleting first means the stream opened below starts on a new file, so a shorter
                // object leaves no trailing bytes from the old one.
                Broadcast(new NotificationMessage(string.Format(Resources.strings.FileAlreadyExistedWasOverwritten, filename), true));
            }

            Retry.Retry(() =>
            {
                var serializer = XmlSerializers.Get(item.GetType());
                using Stream stream = File.OpenWrite(filename);
                serializer.Serialize(stream, item);
            });
        }

        public void SaveItem<T>(string listId, T item) where T : MobileEntity
        {
            int newFileNumber = item.GetId();

            // Id 0 marks an item with no file yet. It gets the next negative number, and SetId
            // writes that number back so later saves and deletes find the same file.
            if (newFileNumber == 0)
            {
                newFileNumber = GetNextFileNumber<T>(listId);
                item.SetId(newFileNumber);
            }
            SaveItem(listId, typeof(T).Name, newFileNumber, item);
        }

        public void SaveItems<T>(string listId, IList<T> items) where T : MobileEntity
        {
            foreach (T item in items)
            {
                SaveItem(listId, item);
            }
        }

        public void RefreshItem<T>(string listId, T item) where T : MobileEntity
        {
            // Deleting first means SaveItem finds no file, so no overwrite notification is
            // broadcast for a refresh.
            DeleteItem(listId, item);
            SaveItem(listId, item);
        }

        public void RefreshList(string listId, string fileTypeName, System.Collections.IEnumerable newItems)
        {
            int nonMobileEntityId = -1;
            // Every stored file of this type in the list is removed before writing, so items
            // absent from newItems do not survive.
            DeleteList(listId, fileTypeName);
            foreach (object item in newItems)
            {
                int newFileNumber = 0;
                if (item is MobileEntity)
                {
                    newFileNumber = ((MobileEntity)item).GetId();
                    if (newFileNumber == 0) 
                    { 
                        newFileNumber = GetNextFileNumber(listId, fileTypeName);
                        ((MobileEntity)item).SetId(newFileNumber);
                    }
                }
                else
                {
                    // Objects that are not MobileEntity are numbered 0, 1, 2 in enumeration order,
                    // so GetList returns them in reverse order.
                    newFileNumber = ++nonMobileEntityId;
                }
                SaveItem(listId, fileTypeName, newFileNumber, item);
            }
        }

        public void RefreshList<T>(string listId, IList<T> newItems)
        {
            RefreshList(listId, typeof(T).Name, newItems);
        }

        public IList<T> GetList<T>(string listId, Type filenameType)
        {
            IList<T> list = new List<T>();
            foreach (string filename in GetFilenamesInList(listId, filenameType.Name))
            {
                // A zero-length file is deleted with a notification and skipped, so the returned
                // list can be shorter than the file count.
                if (new FileInfo(filename).Length == 0)
                {
                    Broadcast(new NotificationMessage(string.Format(Resources.strings.EmptyFileWillBeDeleted, filename), true));
                    File.Delete(filename);
                }
                else
                {
                    list.Add(LoadItem<T>(filename));
                }
            }
            return list;
        }

        public IList<T> GetList<T>(string listId)
        {
            return GetList<T>(listId, typeof(T));
        }

        /// <summary>
        /// Returns the largest file number, taken without its sign, plus one: files 1 and 3 give 4,
        /// files -2 and -3 give 4. Neither the id nor its negation matches a file still stored.
        /// </summary>
        public int GetNextId<T>(string listId) where T : MobileEntity
        {
            // With no files, DefaultIfEmpty supplies 0, so the first id is 1.
            return (GetFilenamesInList(listId, typeof(T).Name)).Select(f => Math.Abs(Convert.ToInt32(Path.GetFileName(f).Split('_')[0]))).DefaultIfEmpty().Max() + 1;
        }
        
    }
}
