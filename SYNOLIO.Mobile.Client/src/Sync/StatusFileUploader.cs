/*
 * Uploads the client log to the server's entity service as a status file, tagged with the device
 * name, application version and application name. The log is first copied to a temporary file in
 * the working directory, and the size check and the read both use that copy. The copy is then
 * deleted whether or not the upload succeeds. A missing log only shows a notice dialog, and every
 * later failure surfaces as a FileUploadException.
 */
using System;
using System.IO;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Configuration;
using SYNOLIO.Mobile.Client.Controller;

namespace SYNOLIO.Mobile.Client.Sync
{
    public class StatusFileUploader : IStatusFileUploader
    {
        public void UploadFile(IController context)
        {
            var configuration = ApplicationManager.Instance.GetConfiguration();

            // Path.Combine resolves a relative LogFilePath under the working directory, an
            // absolute one replaces it, and null falls back to clientlog.txt.
            var filePath = Path.Combine(ApplicationManager.Instance.GetWorkingDirectory(), configuration.LogFilePath ?? "clientlog.txt");

            if (!File.Exists(filePath))
            {
                context.Broadcast(
                    new ShowMessageDialogMessage(context, "Notice", "No log file available to upload at the moment."));
            }
            else
            {
                var fileInfo = new FileInfo(filePath);

                var tempfilePath = Path.Combine(ApplicationManager.Instance.GetWorkingDirectory(),
                    ApplicationManager.Instance.DeviceName + "_" + fileInfo.Name + ".client.log");

                try
                {
                    // File.Copy does not overwrite, so a temporary file left from an earlier run
                    // makes this throw; the finally block still deletes it.
                    File.Copy(filePath, tempfilePath);

                    var tempFileInfo = new FileInfo(tempfilePath);

                    // 5242880 bytes is 5 × 1024 × 1024, so a copy of 5 MiB or more is rejected.
                    if (tempFileInfo.Length < 5242880)
                    {
                        // open the file and upload it
                        using (var fs = new FileStream(tempfilePath, FileMode.Open, FileAccess.Read,
                            FileShare.ReadWrite))
                        {
                            using (var br = new BinaryReader(fs))
                            {
                                // The cast to int stays in range because the length has already
                                // been checked against the limit above.
                                var bytes = br.ReadBytes((int) tempFileInfo.Length);

                                // A timeout setting below 1 is sent as -1, and any other value is
                                // passed through unchanged.
                                var mobileEntityService = new MobileEntityService(configuration.ServerAddress,
                                    ApplicationManager.Instance.GetConfiguration().EntityUploadTimeout < 1
                                        ? -1
                                        : ApplicationManager.Instance.GetConfiguration().EntityUploadTimeout);

                                var response = mobileEntityService.SaveStatusFile(ApplicationManager.Instance.DeviceName,
                                    ApplicationManager.Instance.ApplicationVersion,
                                    ApplicationManager.Instance.ApplicationName,
                                    bytes);

                                // A non-null response is treated as the server's error text and
                                // becomes the exception message.
                                if (response != null)
                                {
                                    throw new FileUploadException(response);
                                }
                            }
                        }
                    }
                    else
                    {
                        throw new FileUploadException("File too big, open it and delete old contents");
                    }
                }
                catch (Exception ex)
                {
                    // Every exception, including the two FileUploadExceptions thrown above, is
                    // rewrapped, so callers get one FileUploadException whose message embeds the
                    // inner exception's full ToString.
                    throw new FileUploadException("Can't upload file at this time, " + ex.ToString());
                }
                finally
                {
                    // Runs on success and on failure alike, so no temporary copy is left behind.
                    if (File.Exists(tempfilePath))
                    {
                        File.Delete(tempfilePath);
                    }

                }
            }
        }
    }
}
