using System.Reflection;
using SYNOLIO.Mobile.Hardware.Services.Interface;

namespace SYNOLIO.Mobile.Entity
{
    /// <summary>
    /// Incoming Triggered Event - used for XML mapping.
    /// </summary>
    public class IncomingTriggeredEvent : SYNOLIO.Mobile.Hardware.Services.Interface.IHardwareTriggeredEvent
    {
        /// <summary>
        /// Copies only the properties declared on IHardwareTriggeredEvent; VehicleId is set only if
        /// that interface declares it.
        /// </summary>
        public IncomingTriggeredEvent(IHardwareTriggeredEvent initialiseWith)
        {
            // Get all properties and their values from the record
            var props = typeof(IHardwareTriggeredEvent).GetTypeInfo().DeclaredProperties;
            foreach (var p in props)
            {
                p.SetValue(this, p.GetValue(initialiseWith));
            }
        }

        public IncomingTriggeredEvent()
        {
        }

        /// <summary>
        /// Gets or sets HardwareTriggeredEventTimestamp.
        /// </summary>
        public DateTime HardwareTriggeredEventTimestamp { get; set; }

        /// <summary>
        /// Gets or sets AdditionalInfo.
        /// </summary>
        public string AdditionalInfo { get; set; }

        /// <summary>
        /// Gets or sets EventType.
        /// </summary>
        public HardwareTriggeredEventType EventType { get; set; }

		public string ExportReference { get; set; }

		public string IType { get; set; }

		public double Latitude { get; set; }
		
		public double Longitude { get; set; }
		
		public DateTime GpsTimestamp { get; set; }

		/// <summary>
		/// Gets or sets VehicleId.
		/// </summary>
		public string VehicleId { get; set; }
    }
}
