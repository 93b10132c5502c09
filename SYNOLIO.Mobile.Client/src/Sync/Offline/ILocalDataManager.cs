/*
 * Local storage keyed by list id: read lists, allocate ids, and save, delete and refresh items or
 * whole lists. Most operations come in a generic form and in a form that takes a Type or a
 * type-name string.
 */
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Sync.Offline
{
    public interface ILocalDataManager
    {
        IList<T> GetList<T>(string listId, Type filenameType);

        IList<T> GetList<T>(string listId);

        /// <summary>
        /// If listId is omitted, null is passed.
        /// </summary>
        int GetNextId<T>(string listId = null) where T : MobileEntity;

        void SaveItem<T>(string listId, T item) where T : MobileEntity;

        /// <summary>
        /// Untyped save that takes an explicit type name and file number instead of requiring a
        /// MobileEntity.
        /// </summary>
        void SaveItem(string listId, string fileTypeName, int fileNumber, object item);

        void SaveItems<T>(string listId, IList<T> items) where T : MobileEntity;

        void DeleteItem<T>(string listId, T item) where T : MobileEntity;

        void DeleteItems<T>(string listId, IList<T> item) where T : MobileEntity;

        void DeleteList<T>(string listId);

        void DeleteList(string listId, string filenameType);

        /// <summary>
        /// Takes a non-generic IEnumerable, so items of any type can be passed.
        /// </summary>
        void RefreshList(string listId, string fileTypeName, System.Collections.IEnumerable newItems);

        void RefreshItem<T>(string listId, T item) where T : MobileEntity;
    }
}
