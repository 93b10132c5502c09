/*
 * Fetches remote commands for the logged-in user and the device, executes them one by one, and
 * records the last executed command of each kind on disk so its Id goes with the next fetch.
 * Process drives the flow. GetRemoteCommands builds a marker from the stored user and device
 * command Ids, the factory builds each returned command, and after the command runs,
 * SaveLastExecutedCommand writes it to a per-user file or a shared device JSON file. Fields cache
 * the Ids this instance has written, and until one is written, every fetch rereads the file.
 * Errors at each stage are broadcast as notifications instead of being thrown.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Sync.Handler.Wcf;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Security;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Util;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Client.Sync.RemoteCommands;
using System.IO;
using System;
using System.Collections.Generic;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.GarvoTra.Client;
using SYNOLIO.Mobile.Client.Persistance;
using SYNOLIO.Mobile.Client;

namespace SYNOLIO.Mobile.GarvoTra.Client.Sync
{
    public class RemoteCommandProcessor : IRemoteCommandProcessor
    {
        private readonly IRemoteCommandFactory commandFactory;
        private readonly IAppStorageAccess internalAppStorage;
        private readonly IUserService userService;
        private const string LastExecutedUserCommandFileName = "LastExecutedCommand_{0}.json";
        private const string LastExecutedDeviceCommandFileName = "LastExecutedDeviceCommand.json";

        /// <summary>
        /// Caches for the last saved Ids. Empty means this instance has saved nothing yet, so the
        /// Id is read from file.
        /// </summary>
        private string lastExecutedUserCommandId = string.Empty;
        /// <summary>
        /// Path of the user file the cached user Id belongs to. A different logged-in user gives a
        /// different path and bypasses the cache.
        /// </summary>
        private string lastExecutedUserCommandFilePath = string.Empty;
        private string lastExecutedDeviceCommandId = string.Empty;

        public RemoteCommandProcessor(IRemoteCommandFactory commandFactory, IAppStorageAccess internalAppStorage, IUserService userService)
        {
            this.commandFactory = commandFactory;
            this.internalAppStorage = internalAppStorage;
            this.userService = userService;
        }

        public void Process()
        {
            try
            {
                if (userService.LoggedInUser == null)
                    return;

                var remoteCommands = GetRemoteCommands();
                foreach (var command in remoteCommands)
                {
                    var activity = commandFactory.CreateCommand(command);
                    try
                    {
                        // A command the factory cannot build is reported through the catch below,
                        // the same way as a failed execution.
                        if (activity == null)
                            throw new InvalidOperationException("The command with Id " + command.Id + " can not be created");
                        ApplicationManager.Instance.Broadcast(new NotificationMessage("Start executing command", new Dictionary<string, string>() { { "RemoteCommand", activity.ToJsonString() } }));
                        activity.Execute(null);
                        ApplicationManager.Instance.Broadcast(new NotificationMessage("Command executing completed"));
                    }
                    catch (Exception ex)
                    {
                        ApplicationManager.Instance.Broadcast(new NotificationMessage("Remote command excetion failed", ex, new Dictionary<string, string>() { { "RemoteCommand", activity == null ? null : activity.ToJsonString() } }));
                    }

                    // Runs after success and failure alike, so a failed or unbuildable command is
                    // still recorded as the last executed one.
                    SaveLastExecutedCommand(command);
                }
            }
            catch (Exception ex)
            {
                ApplicationManager.Instance.Broadcast(new NotificationMessage(ex, nameof(Process)));
            }
        }

        private List<RemoteCommand> GetRemoteCommands()
        {
            try
            {
                using var mobileEntityService = new MobileEntityService(ApplicationManager.Instance.GetConfiguration().ServerAddress);
                // For example, a stored user command Id of 42 and no device file give
                // "user:42;device:0".
                var lastExecutedCommands = "user:" + GetLastExecutedUserCommandId() + ";device:" + GetLastExecutedDeviceCommandId();
                return mobileEntityService.GetCommands(userService.AuthenticationToken, ApplicationManager.Instance.DeviceName, lastExecutedCommands);
            }
            catch (System.ServiceModel.ActionNotSupportedException)//Do nothing -Ignore this exception
            {

            }
            catch (Exception ex)
            {
                ApplicationManager.Instance.Broadcast(new NotificationMessage(ex, nameof(GetRemoteCommands)));
            }

            return new List<RemoteCommand>();
        }

        private string GetLastExecutedUserCommandId()
        {
            var userCommandFilePath = GetLastExecutedUserCommandFilePath();
            // The cache is used only when it belongs to the current user's file path, so after a
            // user switch the file is read again.
            if (!string.IsNullOrEmpty(lastExecutedUserCommandId) && userCommandFilePath == lastExecutedUserCommandFilePath)
                return lastExecutedUserCommandId;

            return GetLastExecutedCommandId(userCommandFilePath);
        }

        private string GetLastExecutedDeviceCommandId()
        {
            if (!string.IsNullOrEmpty(lastExecutedDeviceCommandId))
                return lastExecutedDeviceCommandId;

            return GetLastExecutedCommandId(GetLastExecutedDeviceCommandFilePath());
        }

        private static string GetLastExecutedCommandId(string lastExecutedCommandPath)
        {
            try
            {
                // A missing file, empty content, or any read or parse error all give "0".
                if (File.Exists(lastExecutedCommandPath))
                {
                    var commandContent = File.ReadAllText(lastExecutedCommandPath);
                    if (string.IsNullOrEmpty(commandContent))
                        return "0";

                    var command = commandContent.FromJson<RemoteCommand>();
                    return command.Id;
                }
            }
            catch (Exception ex)
            {
                ApplicationManager.Instance.Broadcast(new NotificationMessage(ex, nameof(GetLastExecutedCommandId)));
            }

            return "0";
        }

        private void SaveLastExecutedCommand(RemoteCommand command)
        {
            try
            {
                // The whole command is stored as JSON: device commands in the shared device file,
                // and user commands in the logged-in user's file. Only its Id is read back later.
                File.WriteAllText(command.IsDeviceCommand ?
                    GetLastExecutedDeviceCommandFilePath() :
                    GetLastExecutedUserCommandFilePath(),
                    command.ToJsonString());

                // The caches change only after the write succeeds, so a failed write leaves the
                // old cached Id in place.
                if (command.IsDeviceCommand)
                    lastExecutedDeviceCommandId = command.Id;
                else
                {
                    lastExecutedUserCommandId = command.Id;
                    lastExecutedUserCommandFilePath = GetLastExecutedUserCommandFilePath();
                }
            }
            catch (Exception ex)
            {
                ApplicationManager.Instance.Broadcast(new NotificationMessage(ex, nameof(SaveLastExecutedCommand)));
            }
        }

        private string GetLastExecutedUserCommandFilePath()
        {
            // The file name embeds LoggedInUser through string formatting, which gives each user a
            // separate last-command file.
            var fileName = string.Format(LastExecutedUserCommandFileName, userService.LoggedInUser);
            return Path.Combine(internalAppStorage.PersistentStoragePath, fileName);
        }

        private string GetLastExecutedDeviceCommandFilePath()
        {
            return Path.Combine(internalAppStorage.PersistentStoragePath, LastExecutedDeviceCommandFileName);
        }
    }
}
