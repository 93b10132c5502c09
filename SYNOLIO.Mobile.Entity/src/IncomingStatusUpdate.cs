using System.Reflection;
using SYNOLIO.Mobile.Hardware.Services.Interface;

namespace SYNOLIO.Mobile.Entity
{
    /// <summary>
    /// Incoming Hardware Status Update.
    /// </summary>
    public class IncomingStatusUpdate : SYNOLIO.Mobile.Hardware.Services.Interface.IStatus
    {
        /// <summary>
        /// Copies the declared IStatus properties by reflection. HardwareStatus is copied by
        /// reference rather than cloned.
        /// </summary>
        public IncomingStatusUpdate(IStatus initialiseWith)
        {
            // Get all properties and their values from the record
            var props = typeof(IStatus).GetTypeInfo().DeclaredProperties;
            foreach (var p in props)
            {
                p.SetValue(this, p.GetValue(initialiseWith));
            }
        }

        /// <summary>
        /// Default constructor - required for serialisation.
        /// </summary>
        public IncomingStatusUpdate()
        {
        }


        /// <summary>
        /// Gets or sets Timestamp.
        /// </summary>
        public DateTime Timestamp { get; set; }
        
        /// <summary>
        /// Gets or sets InstallationGuid.
        /// </summary>
        public Guid InstallationGuid { get; set; }

        /// <summary>
        /// Gets or sets HardwareStatus.
        /// </summary>
        public IHardwareStatus HardwareStatus { get; set; }

        /// <summary>
        /// Gets or sets ExportReference.
        /// </summary>
        public string ExportReference { get; set; }

        /// <summary>
        /// IType
        /// </summary>
        public string IType { get; set; }
    }
}
