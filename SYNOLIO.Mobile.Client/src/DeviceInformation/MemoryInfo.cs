/*
 * Settable memory figures. TotalMemory is worked out on each read as ManagedMemory plus
 * UnmanagedMemory, while DalvikMemory, NativePss and OtherPss are left out of that sum.
 */
namespace SYNOLIO.Mobile.Client.DeviceInformation
{
    public class MemoryInfo
    {
        public long ManagedMemory { get; set; }

        public long UnmanagedMemory { get; set; }

        public long TotalMemory
        {
            get
            {
                return this.ManagedMemory + this.UnmanagedMemory;
            }
        }

        public long DalvikMemory { get; set; }

        public long NativePss { get; set; }

        public long OtherPss { get; set; }
    }
}
