namespace SYNOLIO.Mobile.GarvoTra.Client.HardwareSettings
{
    public class OnDeviceCameraSettings
    {
        /// <summary>
        /// These are consts, so their values are compiled into every referencing assembly. Changing
        /// them requires rebuilding the consumers.
        /// </summary>
        public const double DefaultCameraSwitchSpeed = 2.25;
        public const double GForceCaptureThreshold = 3.5;
        // e.g. GCapture -> Gx with G < threshold -> GCapture means we ignore it
        public const int MinTimeSinceLastGForceCapture = 5;

        // e.g. on GCapture -> go above min g threshold -> then wait for specified timeout -> reset the G capture flag to be false
        public const int ResetMaxGTimeout = 5;

    }
}
