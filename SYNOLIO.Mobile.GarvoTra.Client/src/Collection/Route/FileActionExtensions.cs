/*
 * Adds one action entity per file to the given collection. Each description is the action type's
 * name, a space, then the file's file system name.
 */
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.GarvoTra.Entity;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.GarvoTra.Client.Collection.Route
{
    public static class FileActionExtensions
    {
        public static void CreateActions<T>(this IEnumerable<T> files, ICollection<ActionEntity> actions, ActionType actionType) where T : File
        {
            foreach (var file in files)
            {
                actions.Add(new ActionEntity
                {
                    Description = $"{actionType} {FileManager.GetFileSystemName(file)}"
                });
            }
        }
    }
}
