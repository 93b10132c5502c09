/*
 * Defines an outbound stoplist update with file data, a list GUID, status text and a date.
 */
using System;

namespace SYNOLIO.Mobile.Hardware.Services.Interface
{
    public interface IStoplistUpdate : IOutboundRecord, IRecord
    {
        string FileData { get; set; }
        Guid ListId { get; set; }
        string Status { get; set; }
        DateTime Date { get; set; }
    }
}
