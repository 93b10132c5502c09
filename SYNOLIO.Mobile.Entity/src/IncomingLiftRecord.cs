using System.Reflection;
using SYNOLIO.Mobile.Hardware.Services.Interface;

namespace SYNOLIO.Mobile.Entity
{
    /// <summary>
    /// This class is used to map the incoming data from XML.
    /// </summary>
    public class IncomingLiftRecord : SYNOLIO.Mobile.Hardware.Services.Interface.ILiftRecord
    {
        /// <summary>
        /// Instantiate this recrod with an exisiting record that contains information
        /// that you wish to copy across. This was put in for situations
        /// which resulted in a faulty container reads (tags)
        /// being incorrectly pushed into a manual confirm state - and even in the
        /// confirmation process the already filled info would be swapped for a 
        /// faulty tag.
        /// </summary>
        /// <param name="initialiseWith">Record to explicitly initalise with (copy property values from).</param>
        public IncomingLiftRecord(SYNOLIO.Mobile.Hardware.Services.Interface.ILiftRecord initialiseWith)
        {
            // Get all properties and their values from the record
            var props = typeof(SYNOLIO.Mobile.Hardware.Services.Interface.ILiftRecord).GetTypeInfo().DeclaredProperties;
            // Only properties declared directly on ILiftRecord are copied, not those inherited
            // from a base interface. A null initialiseWith throws during the first GetValue call.
            foreach (var p in props)
            {
                // The copy is shallow, so reference-type values end up shared between the two
                // records.
                p.SetValue(this, p.GetValue(initialiseWith));
            }
        }

        /// <summary>
        /// Parameterless constructor kept so the XML mapping can create the record.
        /// </summary>
        public IncomingLiftRecord()
        {
        }

		public string IType { get; set; }

		public string ExportReference { get; set; }

		public double GrossWeight { get; set; }

		public double NetWeight { get; set; }

		public double TareWeight { get; set; }

		public DateTime InstrumentTimeStamp { get; set; }

		public DateTime GpsTimestamp { get; set; }

		public double Latitude { get; set; }

		public double Longitude { get; set; }

		public string Tag { get; set; }

		/// <summary>
		/// VehicleId arrives as a string here, unlike the int VehicleId on HardwareLiftEventEntity.
		/// </summary>
		public string VehicleId { get; set; }

        public int CollectionOrder { get; set; }

        public  DateTime HardwareServicesImportTimestamp { get; set; }

        public int ErrorCode { get; set; }

        public bool IsCollected { get; set; }

		public bool IsCombinedLiftResult { get; set; }

        public bool IsContaminated { get; set;}

        public bool IsDumped { get; set;}

        /// <summary>
        /// These spellings differ from IsOverridden and IsStopListed on HardwareLiftEventEntity, so
        /// copying by property name does not link them.
        /// </summary>
        public bool IsOveridden { get; set;}

        public bool IsStoplisted { get; set;}

        public string LiftDataXml { get; set;}

        public short LifterNumber { get; set; }

        public string LiftStatusText { get; set;}

        public string MasterBoardSerialNumber { get; set;}

        public short TagErrorCode { get; set; }

        public string Version { get; set; }

        public string WeighingBoardSerialNumber { get; set;}

        public short WeighingErrorCode { get; set; }

        /// <summary>
        /// Indicates whether this lift should have a picture
        /// added going out (take a new picture / match existing).
        /// </summary>
        public bool? IsPhotoRequired { get; set; }
    }
}
