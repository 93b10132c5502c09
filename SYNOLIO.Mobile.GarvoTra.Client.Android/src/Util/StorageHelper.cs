/*
 * Copies the SYNOLIO.db file from the app's internal files directory into a mobile/Backup folder
 * under the app's external files directory. Each copy is named with a UTC timestamp to the second.
 */
using System.Text;
using Java.IO;
using Java.Nio.FileNio;
using File = Java.IO.File;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Util;

public class StorageHelper
{
    private const string BackupIndicator = "_backup_";
    private const string BackupFolderPath = "Backup";
    private const string TimestampFormat = "yyyyMMddHHmmss";
    private const string SourceFileAccessPath = "SYNOLIO.db";

    public static void BackupDatabase()
    {

        var destinationFolder = global::Android.App.Application.Context.GetExternalFilesDir(
            "mobile/" + BackupFolderPath);

        var localFilesPath = global::Android.App.Application.Context.FilesDir;

        File destinationFile = new File(destinationFolder, GenerateFileName());
        File sourceFile = new File(localFilesPath, SourceFileAccessPath);

        // Files.Copy is called without options, so it throws if a file of the same name exists, as
        // when two backups run within the same second.
        var cp = Files.Copy(sourceFile.ToPath(), destinationFile.ToPath());

        // Writes the path returned by Files.Copy, which is the destination, to the console.
        System.Console.WriteLine(cp);
    }
    
    /// <summary>
    /// Builds a file name such as 20240131093005_backup_SYNOLIO.db from the UTC time.
    /// </summary>
    private static string GenerateFileName()
    {
        StringBuilder fileName = new();

        string timeStamp = GetTimestampFromDateTime(DateTime.UtcNow);

        fileName.Append(timeStamp);
        
        fileName.Append(BackupIndicator);

        fileName.Append(SourceFileAccessPath);

        return fileName.ToString();
    }

    private static string GetTimestampFromDateTime(DateTime value)
    {
        return value.ToString(TimestampFormat);
    }
}
