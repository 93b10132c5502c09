/*
 * Holds a weighing as an instrument timestamp plus gross, tare and net weights, with net stored as
 * its own value and not derived.
 */
using System;

namespace SYNOLIO.Mobile.Hardware.Services.Interface
{
    public interface IWeighing
    {
        DateTime InstrumentTimeStamp { get; set; }
        double GrossWeight { get; set; }
        double TareWeight { get; set; }
        double NetWeight { get; set; }
    }
}
