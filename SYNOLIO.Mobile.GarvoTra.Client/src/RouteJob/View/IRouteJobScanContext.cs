using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View
{
    /// <summary>
    /// Scan job screen; items are identified by Guid.
    /// </summary>
    public interface IRouteJobScanContext : IRouteJobContext
    {
        #region Actions

        /// <summary>
        /// Called when the add item button is clicked
        /// </summary>
        Action AddExpectedItem { get; set; }

        /// <summary>
        /// Receives the Guid of the item whose scanned entries should be shown.
        /// </summary>
        Action<Guid> ShowScannedItems { get; set; }

        /// <summary>
        /// Receives the Guid of the collected item to remove.
        /// </summary>
        Action<Guid> RemoveCollectedItem { get; set; }
        #endregion
    }
}
