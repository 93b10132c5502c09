/*
 * Contract for a stress-test screen; each result is a bool paired with a string.
 */
using SYNOLIO.Mobile.Client.View;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IStressTestView : IView
    {
        Action RunStressTest { get; set; }
        List<Tuple<bool, string>> GetResults();
        void Finished();
        void PublishResult(Tuple<bool, string> result);
    }
}
