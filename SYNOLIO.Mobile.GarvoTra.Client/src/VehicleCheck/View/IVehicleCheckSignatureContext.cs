using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.VehicleCheck.View
{
    /// <summary>
    /// Signature part of the vehicle check.
    /// </summary>
    public interface IVehicleCheckSignatureContext
    {
        /// <summary>
        /// Called when the view would like to capture the user's signature
        /// </summary>
        Action CaptureSignature { get; set; }

        /// <summary>
        /// Refreshes the view's signature
        /// </summary>
        void RefreshSignature();
    }
}
