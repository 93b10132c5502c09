/*
 * Holds lift-event counters, the last incoming lift event, a concurrent unmatched count and a
 * wake-up flag as plain settable properties with no logic.
 */
namespace SYNOLIO.Mobile.GarvoTra.Entity.LocalPersistence
{
    public class HardwareLiftEventStatisticSummary
    {
        public int SentLiftEvents { get; set; }
        public int MatchedLiftEvents { get; set; }
        public int UnMatchedLiftEvents { get; set; }
        public int TotalLiftEvents { get; set; }

        public LiftEventEntity LastIncomingLiftEvent { get; set; }

        public int ConcurrentUnmatchedLiftCount { get; set; }

        public bool WakeUpCalvariaEnabled { get; set; }
    }
}
