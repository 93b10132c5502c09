namespace SYNOLIO.Mobile.Hardware.Services.Interface
{
    using System;

    /// <summary>
    /// Full lift record exported for each bin lift, combining weight, position, tag and vehicle.
    /// </summary>
    public interface ILiftRecord : IOutboundRecord, IRecord, IWeighing, IGpsLocation, IRFID, IVehicleRecord
    {
        /// <summary>
        /// The timestamp representing the time the battery service <b>imported</b> the Lift Record 
        /// from the weighing equipment, relative to the universal battery services clock time. 
        /// This needs to be a DateTime value compliant with 
        /// yyyy-MM-ddTHH:mm:ss.fffZ format. All times are <i>always</i> stored in UTC and back.
        /// </summary>
        DateTime HardwareServicesImportTimestamp { get; set; }

        /// <summary>
        /// The version of the Lift Service that created the naif lift record.
        /// This property is read-only
        /// </summary>
        string Version { get; set; }

        /// <summary>
        /// Indictor for if the lift record has been collected or stored successfully
        /// </summary>
        bool IsCollected { get; set; }

        /// <summary>
        /// Dification that the native lift record was imported without any errors
        /// Any error should be available off the lift record header.
        /// </summary>
        int ErrorCode { get; set; }

        /// <summary>
        /// Error Message of ErrorCode
        /// </summary>
        string LiftStatusText { get; set; }

        /// <summary>
        /// Dificator of any error when the tag value has been read
        /// </summary>
        short TagErrorCode { get; set; }

        /// <summary>
        /// Dificator of any error while the weighing equipment procesed the weight
        /// </summary>
        short WeighingErrorCode { get; set; }

        /// <summary>
        /// Indicator that the lift record produced with a dumped only trigger
        /// </summary>
        bool IsDumped { get; set; }

        /// <summary>
        /// Indicator that at least one product in the lift record has been marked as contaminated
        /// </summary>
        bool IsContaminated { get; set; }

        /// <summary>
        /// Indicator the the Lift Record has been 'normalized'
        /// </summary>
        bool IsOveridden { get; set; }

        /// <summary>
        /// Currently  there can only be 1 lifter. In future versions 
        /// this will be 1 .. n lifters. This is a read-only property.
        /// </summary>
        short LifterNumber { get; set; }

        /// <summary>
        /// Indicator if the lift record was a result of a combined lift. 
        /// Readonly property. Currently not being used.
        /// </summary>
        bool IsCombinedLiftResult { get; set; }

        /// <summary>
        /// Identifies if the lift record has been matched as being a tag that is on
        /// a stop list. Readonly property.
        /// </summary>
        bool IsStoplisted { get; set; }

        /// <summary>
        /// Readonly property to identify the serial number of the binding weighing board.
        /// </summary>
        string WeighingBoardSerialNumber { get; set; }

        /// <summary>
        /// Readonly property to identify the serial number of the binding master board.
        /// </summary>
        string MasterBoardSerialNumber { get; set; }

        /// <summary>
        /// Readonly property to identify since there can be more than one lift records result in a lift. 
        /// Currently not being used.
        /// </summary>
        int CollectionOrder { get; set; }

        /// <summary>
        /// Raw Xml contracted LifRecord data, to be used when duplicate records reported for the same lift.
        /// </summary>
        string LiftDataXml { get; set; }

        /// <summary>
        /// Determines if photo is required for this lift record due to a lift error
        /// </summary>
        bool? IsPhotoRequired { get; set; }
    }
}
