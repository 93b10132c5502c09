using System.Threading.Tasks;

namespace SYNOLIO.Mobile.GarvoTra.Client.Services
{
    /// <summary>
    /// Controls the DVR camera feed.
    /// </summary>
    public interface IDvrService
    {
        /// <summary>
        /// Compare with FrontCameraId or BackCameraId to find which camera is showing.
        /// </summary>
        int CurrentCamera { get; }

        int FrontCameraId { get; }
        int BackCameraId { get; }

        /// <summary>
        /// Call before SwitchCamera.
        /// </summary>
        Task Login();

        /// <summary>
        /// Changes the camera currently being displayed on the DVR.
        /// </summary>
        /// <param name="cameraId"></param>
        /// <returns></returns>
        Task SwitchCamera(int cameraId);
    }
}
