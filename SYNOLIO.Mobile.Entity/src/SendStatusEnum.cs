namespace SYNOLIO.Mobile.Entity
{
    /// <summary>
    /// Stores enum values matching the server code and buisness documentation.
    /// 
    /// Statuses START HERE
    /// 
    /// 0. Unspecified
    /// 1. Pending
    /// 2. Sent
    /// 3. Received
    /// 4. Job Complete
    /// 
    /// Statuses have multiple branches at Received
    /// Branch 1.
    /// 5. Job Rejected
    /// 6. Cancelled first time
    /// 
    /// Branch 2.
    /// 7. Cancellation Confirmed
    /// 8. Forced Resent
    /// 
    /// Branch 3.
    /// 12. Cancel Deleted Request
    /// 
    ///  the branches will then merge back into the process chain at 3 Received
    /// </summary>
    public enum SendStatusEnum
    {
        /// <summary>
        /// The numbers are exchanged with the server, so values must not be renumbered. Values 9 to
        /// 11 are unused.
        /// </summary>
        Unspecified = 0,
        Pending = 1,
        Sent = 2,
        Received = 3,
        Complete = 4,
        Rejected = 5,
        CancelRequestOffice = 6,
        CancelConfirmed = 7,
        ForcedResend = 8,
        /// <summary>
        /// This value is 12 rather than 9 because the numbers match the server codes.
        /// </summary>
        CancelDeletedRequestOffice = 12,
        Unknown = Unspecified,
        Downloaded = Pending,
        Completed = Complete,
        DownloadedDeletedRecord = CancelRequestOffice,
        Cancelled = CancelConfirmed,
        DownloadedUpdatedRecord = ForcedResend,
        Delete = CancelDeletedRequestOffice
    }
}
