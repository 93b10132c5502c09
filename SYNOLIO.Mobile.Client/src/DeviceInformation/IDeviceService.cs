/*
 * Reports device facts as read-only strings, such as id, name, architecture, OS and SDK versions,
 * memory, screen DPI and connection type, plus app memory info. DeviceId has no setter, so
 * SetDeviceId is the way to change it through this contract.
 */
using System.Threading.Tasks;

namespace SYNOLIO.Mobile.Client.DeviceInformation
{
    public interface IDeviceService
    {
        public string DeviceId { get; }

        public string DeviceName { get; }

        public string DeviceArchitecture { get; }

        public string Manufacturer { get; }

        public string AndroidVersion { get; }

        public string SDKVersion { get; }

        /// <summary>
        /// Memory figures are strings, so callers must parse them before doing any arithmetic.
        /// </summary>
        public string DeviceTotalMemory { get; }

        public string DeviceAvailableMemory { get; }

        public string DeviceResolutionDpi { get; }

        public string InternetConnectionType { get; }

        public string TotalRamMemory { get; }

        public string FreeRamMemory { get; }
        public MemoryInfo AppMemoryInfo { get; }

        Task CreateDeviceInfoFile();

        void SetDeviceId(string deviceId);
    }
}
