using System.Reflection;
using SYNOLIO.Mobile.Hardware.Services.Interface;

namespace SYNOLIO.Mobile.Entity
{
    /// <summary>
    /// Hardware Status.
    /// </summary>
    public class HardwareStatus : IHardwareStatus
    {
        /// <summary>
        /// Copies the declared IHardwareStatus properties; Solutions keeps the same array instance
        /// as the source.
        /// </summary>
        public HardwareStatus(IHardwareStatus initialiseWith)
        {
            // Get all properties and their values from the record
            var props = typeof(IHardwareStatus).GetTypeInfo().DeclaredProperties;
            foreach (var p in props)
            {
                p.SetValue(this, p.GetValue(initialiseWith));
            }
        }

        /// <summary>
        /// Default constructor - required for serialisation.
        /// </summary>
        public HardwareStatus()
        {
        }


        /// <summary>
        /// Gets or sets a value indicating whether RunningOk.
        /// </summary>
        public bool RunningOk { get; set; }

        /// <summary>
        /// Gets or sets Text .
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Gets or sets Solutions.
        /// </summary>
        public ISolutionStatus[] Solutions { get; set; }

        /// <summary>
        /// Gets or sets StoplistVersion.
        /// </summary>
        public string StoplistVersion { get; set; }

        /// <summary>
        /// Gets or sets IType.
        /// </summary>
        public string IType { get; set; }
    }
}
