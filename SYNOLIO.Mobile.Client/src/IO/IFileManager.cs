/*
 * Loads, saves and deletes File objects matched by a template, either synchronously or
 * asynchronously. It also resolves a file's absolute path and name and exposes the LocalData
 * store.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SYNOLIO.Mobile.Client.IO
{
    public interface IFileManager
    {
        FileManager.LocalDataStore LocalData { get; }

        IList<File> Load(File template);
        /// <summary>
        /// logErrorIfNoDirectoryFound defaults to true, so callers expecting a missing directory
        /// can pass false.
        /// </summary>
        IList<T> Load<T>(T template, bool logErrorIfNoDirectoryFound = true) where T : File, new();
        Task<IList<T>> LoadAsync<T>(T template, bool logErrorIfNoDirectoryFound = true) where T : File, new();
        File Save(File template);
        T Save<T>(T template) where T : File, new();
        void Delete(File template);
        Task DeleteAsync(File template);
        void Delete<T>(T template) where T : File, new();
        string GetAbsolutePath(IFile f);
        string GetFileName(IFile f);
    }
}
