/*
 * Contract for loading and saving the lift event statistic summary as a single object.
 */
using SYNOLIO.Mobile.GarvoTra.Entity.LocalPersistence;

namespace SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration
{
    public interface IHardwareStatisticPersister
    {
        HardwareLiftEventStatisticSummary LoadStatistics();
        void SaveStatistics(HardwareLiftEventStatisticSummary hardwareStatistic);
    }
}
