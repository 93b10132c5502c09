/*
 * File-backed local data: adds a typed list refresh, listing of file names and lookup of the next
 * file number, each available by generic type or by a type-name string.
 */
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Sync.Offline
{
    public interface IFileLocalDataManager : ILocalDataManager
    {
        void RefreshList<T>(string listId, IList<T> newItems);
        IList<string> GetFilenamesInList(string listId, string filenameType);
        IList<string> GetFilenamesInList<T>(string listId);
        int GetNextFileNumber<T>(string listId);
        int GetNextFileNumber(string listId, string fileTypeName);
    }
}
