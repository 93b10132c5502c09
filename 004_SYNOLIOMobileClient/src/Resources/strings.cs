#pragma warning disable CS8981
namespace SYNOLIO.Mobile.Client.Resources
{
    public class strings
    {
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("SYNOLIO.Mobile.Client.Resources.strings", typeof(strings).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        public static string BeingRegisteredWith => ResourceManager.GetString("BeingRegisteredWith", Culture);

        public static string BeingUnregisteredWith => ResourceManager.GetString("BeingUnregisteredWith", Culture);

        public static string CantConnect => ResourceManager.GetString("CantConnect", Culture);

        public static string CompletingItemOfTypeWithId => ResourceManager.GetString("CompletingItemOfTypeWithId", Culture);

        public static string ConfirmingCancelForItemWithIt => ResourceManager.GetString("ConfirmingCancelForItemWithIt", Culture);

        public static string CouldNotDownloadFromServerBecauseWorkingOffline => ResourceManager.GetString("CouldNotDownloadFromServerBecauseWorkingOffline", Culture);

        public static string CouldNotNotifyServerAboutReceiptBecauseWorkingOffline => ResourceManager.GetString("CouldNotNotifyServerAboutReceiptBecauseWorkingOffline", Culture);

        public static string DeletingFile => ResourceManager.GetString("DeletingFile", Culture);

        public static string DownloadingFromServer => ResourceManager.GetString("DownloadingFromServer", Culture);

        public static string EmptyEntityWillBeDeletedAndDownloadedAgain => ResourceManager.GetString("EmptyEntityWillBeDeletedAndDownloadedAgain", Culture);

        public static string EmptyFileWillBeDeleted => ResourceManager.GetString("EmptyFileWillBeDeleted", Culture);

        public static string EntryAlreadyExistedInPathWillBeOverwritten => ResourceManager.GetString("EntryAlreadyExistedInPathWillBeOverwritten", Culture);

        public static string EntryAlreadyExistedWasOverwritten => ResourceManager.GetString("EntryAlreadyExistedWasOverwritten", Culture);

        public static string ErrorOccurredTryingToNotifyServerOfItemsReceived => ResourceManager.GetString("ErrorOccurredTryingToNotifyServerOfItemsReceived", Culture);

        public static string ErrorOccurredTryingToPersistInboundEntities => ResourceManager.GetString("ErrorOccurredTryingToPersistInboundEntities", Culture);

        public static string ErrorOccurredTryingToPullItemsToInboundQueue => ResourceManager.GetString("ErrorOccurredTryingToPullItemsToInboundQueue", Culture);

        public static string ExceptionDuringPoll => ResourceManager.GetString("ExceptionDuringPoll", Culture);

        public static string FailedToExecuteTakePhoto => ResourceManager.GetString("FailedToExecuteTakePhoto", Culture);

        public static string FileAlreadyExistedWasOverwritten => ResourceManager.GetString("FileAlreadyExistedWasOverwritten", Culture);

        public static string GetAbsolutePathReturnedEmpty => ResourceManager.GetString("GetAbsolutePathReturnedEmpty", Culture);

        public static string Idle => ResourceManager.GetString("Idle", Culture);

        public static string InvalidDevicePin => ResourceManager.GetString("InvalidDevicePin", Culture);

        public static string LoadFileFailed => ResourceManager.GetString("LoadFileFailed", Culture);

        public static string LoadingInboundData => ResourceManager.GetString("LoadingInboundData", Culture);

        public static string LoadingOutboundData => ResourceManager.GetString("LoadingOutboundData", Culture);

        public static string LoginFailed => ResourceManager.GetString("LoginFailed", Culture);

        public static string NoFolderFoundNoPicturesTransferred => ResourceManager.GetString("NoFolderFoundNoPicturesTransferred", Culture);

        public static string NotifiedServerClearingQueue => ResourceManager.GetString("NotifiedServerClearingQueue", Culture);

        public static string NotifyingServerAboutReceiptOfCountItems => ResourceManager.GetString("NotifyingServerAboutReceiptOfCountItems", Culture);

        public static string NotifyingServerOfReceivedItems => ResourceManager.GetString("NotifyingServerOfReceivedItems", Culture);

        public static string ProblemSendingItemOfTypeToServer => ResourceManager.GetString("ProblemSendingItemOfTypeToServer", Culture);

        public static string ReceivedCountItemsFromServer => ResourceManager.GetString("ReceivedCountItemsFromServer", Culture);

        public static string RejectingItemOfTypeWithId => ResourceManager.GetString("RejectingItemOfTypeWithId", Culture);

        public static string RequestingInboundItems => ResourceManager.GetString("RequestingInboundItems", Culture);

        public static string SendingOutboundItems => ResourceManager.GetString("SendingOutboundItems", Culture);

        public static string SentItemsToServer => ResourceManager.GetString("SentItemsToServer", Culture);

        public static string ServerHasNoNewItems => ResourceManager.GetString("ServerHasNoNewItems", Culture);
    }
}
