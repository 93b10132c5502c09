/*
 * Keeps entities in one in-memory XML document, nested as root, then a list element named by
 * listId, then a type element named by the type name, then an "ID_n" element wrapping one
 * XML-serialized object. Mutators change the document under a static lock and set a dirty flag. A
 * background thread checks that flag every second and writes the whole document to disk, keeping
 * the previous file as ".bak" and putting it back when the new file cannot be reloaded. Reads come
 * from the in-memory document. Entities saved with id 0 are given negative numbers below the
 * smallest existing one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Resources;

using SYNOLIO.Mobile.Entity;
using Autofac;

namespace SYNOLIO.Mobile.Client.Sync.Offline
{
    public class SingleFileLocalDataManager : Broadcaster, IFileLocalDataManager
    {
        /// <summary>
        /// Uses the default file name "entities.xml" in the given directory.
        /// </summary>
        public SingleFileLocalDataManager(IBroadcastController broadcastController, string persistPath) : this(broadcastController, persistPath, "entities.xml")
        {
            
        }

        /// <summary>
        /// Milliseconds the persist thread sleeps between checks of the dirty flag. Several changes
        /// within one interval give a single write.
        /// </summary>
        public const int DataChangedCheckInterval = 1000;
        private readonly string persistPath;

        private readonly string persistFilePath;
        /// <summary>
        /// The only copy that reads and writes use; the disk file is refreshed from it by the
        /// persist thread.
        /// </summary>
        private readonly XDocument persistDocument;
        /// <summary>
        /// Dirty flag. Mutators set it and the persist thread clears it before each save and sets
        /// it again when the save does not reload. Volatile so the thread sees writes from other threads.
        /// </summary>
        private volatile bool isDocumentPersistRequired;
        private readonly Thread persistThread;
        /// <summary>
        /// Static, so it is shared by every instance: two managers also wait on each other.
        /// </summary>
        private static object persistDocumentLock = new object();

        /// <summary>
        /// The initializer is always overwritten by the constructor below.
        /// </summary>
        private readonly string persistFileName = "entities.xml";
        public SingleFileLocalDataManager(IBroadcastController broadcastController, string persistPath, string persistFileName) : base(broadcastController)
        {
            // A null or empty path stops construction before any file work is done.
            if (string.IsNullOrEmpty(persistPath))
            {
                throw new InitialisationException("SingleFileLocalDataManager Persist storage path has not been defined.");
            }

            this.persistPath = persistPath;
            if (!Directory.Exists(this.persistPath))
            {
                Directory.CreateDirectory(this.persistPath);
            }

            this.persistFileName = persistFileName;
            persistFilePath = Path.Combine(this.persistPath, this.persistFileName);

            // Startup recovery: a missing main file is replaced by the ".bak" if one exists.
            // Otherwise a new document with root "PersistDocument" is written, so the Load below
            // has a file to read.
            if (!File.Exists(persistFilePath))
            {
                if (File.Exists(persistFilePath + ".bak"))
                {
                    File.Move(persistFilePath + ".bak", persistFilePath);
                    File.Delete(persistFilePath + ".bak");
                }
                else
                {
                    persistDocument = new XDocument(new XElement("PersistDocument"));
                    persistDocument.Save(persistFilePath);
                }
            }

            // If the main file does not parse, the ".bak" is loaded instead. If that also fails,
            // the exception leaves the constructor.
            try
            {
                persistDocument = XDocument.Load(persistFilePath);
            }
            catch
            {
                persistDocument = XDocument.Load(persistFilePath + ".bak");
            }

            persistThread = new Thread(() =>
            {
                // Counts consecutive failed verifications; a successful reload resets it to 0.
                int failedSaveCount = 0;
                while (true)
                {
                    Thread.Sleep(DataChangedCheckInterval);
                    if (isDocumentPersistRequired)
                    {
                        lock (persistDocumentLock)
                        {
                            // Cleared inside the lock before saving. Mutations wait on the lock,
                            // so a change made during the save sets the flag again and causes
                            // another pass.
                            isDocumentPersistRequired = false;
                            // Rotation: the current file becomes ".bak" and replaces any older
                            // backup. This leaves the last written version available if the save
                            // below goes wrong.
                            if (File.Exists(persistFilePath))
                            {
                                if (File.Exists(persistFilePath + ".bak"))
                                {
                                    File.Delete(persistFilePath + ".bak");
                                }

                                File.Move(persistFilePath, persistFilePath + ".bak");
                            }

                            persistDocument.Save(persistFilePath);
                            try
                            {
                                // Reloads the file just written only to check that it parses; the
                                // result is discarded.
                                XDocument.Load(persistFilePath);
                                failedSaveCount = 0;
                            }
                            catch (Exception e)
                            {
                                // On a failed check, the new file is dropped and the backup
                                // becomes the main file again.
                                if (File.Exists(persistFilePath + ".bak"))
                                {
                                    File.Delete(persistFilePath);
                                    File.Move(persistFilePath + ".bak", persistFilePath);
                                }

                                // Failures 1 to 3 set the flag for another try a second later. The
                                // fourth consecutive failure throws, which ends the persist loop.
                                if (++failedSaveCount > 3)
                                {
                                    throw new InvalidDataException("Failed to persist XML data to " + persistFilePath, e);
                                }

                                // Sets the dirty flag again so the next pass tries again.
                                isDocumentPersistRequired = true;
                                continue;
                            }
                        }
                    }
                }
            });

            // A background thread, so it does not keep the process alive on exit.
            persistThread.IsBackground = true;
            persistThread.Start();
        }

        ~SingleFileLocalDataManager()
        {
            persistThread.Abort();
        }

        /// <summary>
        /// Returns an empty list when either the list or the type element is missing, and creates
        /// nothing. Reads are done without the lock.
        /// </summary>
        private IList<XElement> GetList(string listId, string filenameType)
        {
            var listDoc = persistDocument.Root.Element(listId);
            if (listDoc == null)
            {
                return new List<XElement>();
            }

            var fileTypeElement = listDoc.Element(filenameType);
            if (fileTypeElement == null)
            {
                return new List<XElement>();
            }

            return fileTypeElement.Elements().ToList();
        }

        /// <summary>
        /// Gives the entry element names, for example "ID_-1" or "ID_7".
        /// </summary>
        public IList<string> GetFilenamesInList(string listId, string filenameType)
        {
            return GetList(listId, filenameType).Select(e => e.Name.LocalName).ToList();
        }

        public IList<string> GetFilenamesInList<T>(string listId)
        {
            return GetFilenamesInList(listId, typeof(T).Name);
        }

        /// <summary>
        /// New numbers go downward: one below the smallest existing "ID_n", starting from 0.
        /// Existing ID_5 and ID_-2 give -3. An empty list gives -1, and ID_3 alone also gives -1. Any
        /// name other than "ID_" plus an integer makes Convert.ToInt32 throw.
        /// </summary>
        public int GetNextFileNumber(string listId, string fileTypeName)
        {
            // Starts at 0, so positive ids never lower it.
            var maxId = 0;
            var fileList = GetFilenamesInList(listId, fileTypeName);
            foreach (var fileName in fileList)
            {
                int id = Convert.ToInt32(fileName.Replace("ID_", string.Empty));
                if (id < maxId)
                {
                    maxId = id;
                }
            }

            return maxId - 1;
        }

        public int GetNextFileNumber<T>(string listId)
        {
            return GetNextFileNumber(listId, typeof(T).Name);
        }

        /// <summary>
        /// Deserializes the first child of an "ID_n" element as T. A null element gives default(T).
        /// The element must have a child; GetList&lt;T&gt; checks this with HasElements before
        /// calling.
        /// </summary>
        private T LoadItem<T>(XElement element)
        {
            if (element == null)
            {
                return default(T);
            }

            using (var xmlStream = new StringReader(element.FirstNode.ToString()))
            {
                using (XmlReader xmlReader = XmlReader.Create(xmlStream))
                {
                    return (T) XmlSerializers.Get(typeof(T)).Deserialize(xmlReader);
                }
            }
        }

        /// <summary>
        /// Removes the whole type element under the list, and leaves the list element in place even
        /// if it is now empty. If either element is missing, nothing changes and the flag stays as
        /// it was.
        /// </summary>
        public void DeleteList(string listId, string filenameType)
        {
            var listDoc = persistDocument.Root.Element(listId);
            if (listDoc != null)
            {
                var fileTypeElement = listDoc.Element(filenameType);
                if (fileTypeElement != null)
                {
                    lock (persistDocumentLock)
                    {
                        fileTypeElement.Remove();
                    }
                    isDocumentPersistRequired = true;
                }
            }
        }

        public void DeleteList<T>(string listId)
        {
            DeleteList(listId, typeof(T).Name);
        }

        /// <summary>
        /// Deletes one at a time; each lookup is by the item's id and its static type T.
        /// </summary>
        public void DeleteItems<T>(string listId, IList<T> items) where T : MobileEntity
        {
            foreach (var item in items)
            {
                DeleteItem(listId, item);
            }
        }

        /// <summary>
        /// No-op when no entry has the item's id. If several entries share the name, only the last
        /// one is removed, because GetEntityElement returns the last.
        /// </summary>
        public void DeleteItem<T>(string listId, T item) where T : MobileEntity
        {
            var entityElement = GetEntityElement(listId, typeof(T).Name, item.GetId(), false);
            if (entityElement != null)
            {
                lock (persistDocumentLock)
                {
                    entityElement.Remove();
                }
                isDocumentPersistRequired = true;
            }
        }

        /// <summary>
        /// Gets or creates the "ID_n" element. If it already has content, that content is cleared
        /// and an overwrite notice is broadcast before the new content is added.
        /// </summary>
        public void SaveItem(string listId, string fileTypeName, int fileNumber, object item)
        {
            var entityElement = GetEntityElement(listId, fileTypeName, fileNumber, true);
            if (!entityElement.IsEmpty)
            {
                lock (persistDocumentLock)
                {
                    entityElement.RemoveAll();
                }
                Broadcast(new NotificationMessage(string.Format(SYNOLIO.Mobile.Client.Resources.strings.EntryAlreadyExistedWasOverwritten,
                                                            listId,
                                                            fileTypeName,
                                                            fileNumber),
                                                            true));
            }

            // Chooses the serializer by the object's runtime type, while the type element name
            // comes from fileTypeName.
            var serializer = XmlSerializers.Get(item.GetType());
            using (var stringWriter = new StringWriter())
            {
                using (var xmlWriter = XmlWriter.Create(stringWriter))
                {
                    serializer.Serialize(xmlWriter, item);
                }

                var itemElem = XElement.Parse(stringWriter.ToString());
                lock (persistDocumentLock)
                {
                    entityElement.Add(itemElem);
                }
            }

            isDocumentPersistRequired = true;
        }

        /// <summary>
        /// Id 0 means unassigned. The next negative number is written back into the item, so the
        /// caller's object carries it. With ID_-1 and ID_-2 present, the item gets -3.
        /// </summary>
        public void SaveItem<T>(string listId, T item) where T : MobileEntity
        {
            var fileNumber = item.GetId();
            if (fileNumber == 0)
            {
                fileNumber = GetNextFileNumber<T>(listId);
                item.SetId(fileNumber);
            }

            SaveItem(listId, typeof(T).Name, fileNumber, item);
        }

        public void SaveItems<T>(string listId, IList<T> items) where T : MobileEntity
        {
            foreach (var item in items)
            {
                SaveItem(listId, item);
            }
        }

        /// <summary>
        /// Serializes all entries into one "Collection" fragment, each wrapped in "ID_key", and
        /// inserts them in a single step. Every value uses the serializer for the first value's
        /// runtime type.
        /// </summary>
        public void SaveItemCollection(string listId, string fileTypeName, Dictionary<int, object> items)
        {
            if (items.Count > 0)
            {
                var itemSerializer = XmlSerializers.Get(items.First().Value.GetType());
                using (var stringWriter = new StringWriter())
                {
                    var sb = stringWriter.GetStringBuilder();
                    using (var xmlWriter = XmlWriter.Create(stringWriter, new XmlWriterSettings() { ConformanceLevel = ConformanceLevel.Fragment, OmitXmlDeclaration = true}))
                    {
                        xmlWriter.WriteComment(string.Empty);
                        sb.Remove(0, sb.Length);
                        xmlWriter.WriteStartElement("Collection");

                        foreach (var item in items)
                        {
                            // Passing false only skips creating the "ID_n" element; missing list
                            // and type elements are still created.
                            var entityElement = GetEntityElement(listId, fileTypeName, item.Key, false);
                            if (entityElement != null)
                            {
                                lock (persistDocumentLock)
                                {
                                    entityElement.Remove();
                                }
                                // An existing entry with the same key is removed first, so the
                                // insert below does not leave two elements with one name.
                                Broadcast(new NotificationMessage(
                                    string.Format(SYNOLIO.Mobile.Client.Resources.strings.EntryAlreadyExistedInPathWillBeOverwritten,
                                                  listId,
                                                  fileTypeName,
                                                  item.Key,
                                                  this.persistFilePath),
                                    true));

                            }

                            xmlWriter.WriteStartElement("ID_" + item.Key.ToString());
                            itemSerializer.Serialize(xmlWriter, item.Value);
                            xmlWriter.WriteEndElement();
                        }

                        xmlWriter.WriteEndElement();
                        xmlWriter.Flush();

                        var fullElem = XElement.Parse(stringWriter.ToString());
                        lock (persistDocumentLock)
                        {
                            // Gets or creates an anchor element named "ID_" plus int.MinValue. The
                            // new entries go right after it and the anchor is then removed, so
                            // they end up inside the type element.
                            var insertElem = GetEntityElement(listId, fileTypeName, int.MinValue, true);
                            insertElem.AddAfterSelf(fullElem.Elements());
                            insertElem.Remove();
                        }
                    }
                }
            }

            // Set even when the dictionary is empty, which leads to a save with no content change.
            isDocumentPersistRequired = true;
        }

        /// <summary>
        /// Numbers the items with id 0 and writes the ids back before saving. The document is
        /// unchanged until the end, so GetNextFileNumber keeps returning the same value and the
        /// smallest key collected so far moves the numbering on. With ID_-2 stored, two new items
        /// get -3 and then -4. Two items with the same nonzero id make Dictionary.Add throw before
        /// anything is saved.
        /// </summary>
        public void SaveItemCollection<T>(string listId, IList<T> items) where T : MobileEntity
        {
            var itemDictionary = new Dictionary<int, object>();
            foreach (var item in items)
            {
                var fileNumber = item.GetId();
                if (fileNumber == 0)
                {
                    fileNumber = Math.Min(GetNextFileNumber<T>(listId), itemDictionary.Keys.Concat(new[] { 0 }).Min() - 1);
                    item.SetId(fileNumber);
                }

                itemDictionary.Add(fileNumber, item);
            }

            SaveItemCollection(listId, typeof(T).Name, itemDictionary);
        }

        /// <summary>
        /// Delete then save. The entry keeps its id and moves to the end of its type element.
        /// </summary>
        public void RefreshItem<T>(string listId, T item) where T : MobileEntity
        {
            DeleteItem<T>(listId, item);
            SaveItem<T>(listId, item);
        }

        /// <summary>
        /// Replaces a type element's whole contents. MobileEntity items keep their id or get a new
        /// negative one, and other objects are numbered 0, 1, 2 in order. An empty sequence leaves
        /// the type element deleted.
        /// </summary>
        public void RefreshList(string listId, string fileTypeName, System.Collections.IEnumerable newItems)
        {
            var itemDictionary = new Dictionary<int, object>();
            var i = -1;
            DeleteList(listId, fileTypeName);
            foreach (var item in newItems)
            {
                var fileNumber = 0;
                if (item is MobileEntity)
                {
                    fileNumber = ((MobileEntity)item).GetId();
                    if (fileNumber == 0)
                    {
                        // The list was just deleted, so numbers already collected in this loop are
                        // taken into account as well as what is in the document.
                        fileNumber = Math.Min(GetNextFileNumber(listId, fileTypeName), itemDictionary.Keys.Concat(new[] { 0 }).Min() - 1);
                        ((MobileEntity)item).SetId(fileNumber);
                    }
                }
                else
                {
                    // i starts at -1, so the first non-entity item gets 0.
                    fileNumber = ++i;
                }

                itemDictionary.Add(fileNumber, item);
            }

            SaveItemCollection(listId, fileTypeName, itemDictionary);
        }

        public void RefreshList<T>(string listId, IList<T> newItems)
        {
            RefreshList(listId, typeof(T).Name, newItems);
        }

        /// <summary>
        /// Loads every entry under the type element named by filenameType.Name, deserializing each
        /// as T. Entries with no child element are removed from the document, left out of the
        /// result and reported in a notice.
        /// </summary>
        public IList<T> GetList<T>(string listId, Type filenameType)
        {
            var result = new List<T>();
            foreach (var item in GetList(listId, filenameType.Name))
            {
                if (item != null)
                {
                    if (item.HasElements)
                    {
                        result.Add(LoadItem<T>(item));
                    }
                    else
                    {
                        Broadcast(
                            new NotificationMessage(
                                string.Format(SYNOLIO.Mobile.Client.Resources.strings.EmptyEntityWillBeDeletedAndDownloadedAgain,
                                              item.Name.LocalName),
                                true));

                        lock (persistDocumentLock)
                        {
                            item.Remove();
                        }
                        isDocumentPersistRequired = true;
                    }
                }
             }

            return result;
        }

        public IList<T> GetList<T>(string listId)
        {
            return GetList<T>(listId, typeof(T));
        }

        /// <summary>
        /// Under the lock, creates the list and type elements when they are missing, whatever
        /// createIfNotExists says. It returns the last "ID_n" element with that name, a new one
        /// only when createIfNotExists is true, and otherwise null. It does not set the dirty flag;
        /// callers do.
        /// </summary>
        private XElement GetEntityElement(string listId, string fileTypeName, int fileNumber, bool createIfNotExists)
        {
            lock (persistDocumentLock)
            {
                var listDoc = persistDocument.Root.Element(listId);
                if (listDoc == null)
                {
                    listDoc = new XElement(listId);
                    persistDocument.Root.Add(listDoc);
                }

                var fileTypeElement = listDoc.Element(fileTypeName);
                if (fileTypeElement == null)
                {
                    fileTypeElement = new XElement(fileTypeName);
                    listDoc.Add(fileTypeElement);
                }

                var idName = "ID_" + fileNumber.ToString();

                var fileElements = fileTypeElement.Elements(idName);
                XElement fileElement = null;
                if (fileElements.Count() > 0)
                {
                    fileElement = fileElements.Last();
                }
                else if (createIfNotExists)
                {
                    fileElement = new XElement(idName);
                    fileTypeElement.Add(fileElement);
                }

                return fileElement;
            }
        }

        /// <summary>
        /// Count of entries plus one, separate from the negative numbering. Three stored entries
        /// give 4.
        /// </summary>
        public int GetNextId<T>(string listId) where T: MobileEntity
        {
            return GetList(listId, typeof(T).Name).Count + 1;
        }
    }
}
