/*
 * Defines an outbound lift record that joins weighing and RFID tag members with error codes,
 * status flags and collection order. Its latitude and longitude are declared directly, so it has
 * none of IGpsLocation's timestamp.
 */
namespace SYNOLIO.Mobile.Hardware.Services.Interface
{
    using System;

    public interface IBasicLiftRecord : IOutboundRecord, IRecord, IWeighing, IRFID
    {
        DateTime HardwareServicesImportTimestamp { get; set; }
        short WeighingErrorCode { get; set; }
        bool IsDumped { get; set; }
        bool IsContaminated { get; set; }
        bool IsOveridden { get; set; }
        short LifterNumber { get; set; }
        bool IsStoplisted { get; set; }
        int CollectionOrder { get; set; }
        short TagErrorCode { get; set; }
        double Latitude { get; set; }
        double Longitude { get; set; }
    }
}
