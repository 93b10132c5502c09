/*
 * Sync direction that IMobileEntity.GetSyncType returns for an entity; LogEntity, for example,
 * returns Out. Only five distinct values exist, InOneTime through INSERT, and every later name
 * reuses one of them.
 */
namespace SYNOLIO.Mobile.Entity
{
    /// <summary>
    /// The sync type enum.
    /// </summary>
    public enum SyncTypeEnum
    {
        /// <summary>
        /// The in one time.
        /// </summary>
        InOneTime,

        /// <summary>
        /// The in.
        /// </summary>
        In,

        /// <summary>
        /// The out.
        /// </summary>
        Out,

        InOut,

        INSERT,

        /// <summary>
        /// From here on each member repeats an earlier value, so None and All equal In and are not
        /// separate states; Enum.ToString may print any name that shares a value, and INSERT has no
        /// alias.
        /// </summary>
        Inbound = In,
        Outbound = Out,
        TwoWay = InOut,
        Full = InOneTime,
        Cancel = InOneTime,

        Once = InOneTime,
        ContainerData = In,
        DriverSync = In,
        Global = In,
        Receivable = In,
        WorkItemManager = In,
        None = In,
        All = In,
        Download = In,
        Equal = In,
        TablePriority = In,
        NonContainerData = Out,
        SystemParent = Out,
        Deliverable = Out,
        DriverSend = Out,
        GreaterOrEqualTo = Out,
        DownloadOnly = Out,
        UploadAndDownload = Out,
        UploadData = Out,
        UploadOnly = Out,
        VehicleParent = InOut,
        DriverReceive = InOut,
        EqualOrGreaterOrEqualTo = InOut,
        Fixed = InOut,
        Job = InOut,
        Router = InOut
    }
}
