/*
 * Keeps a stop flag for a proximity worker and the times of its last route, small and big
 * proximity calculations.
 */
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.Settings
{
    public class ProximitySettings
    {
        /// <summary>
        /// DateTime.MinValue marks each calculation as not yet run.
        /// </summary>
        public ProximitySettings()
        {
            LastRouteCalculation = DateTime.MinValue;
            LastSmallProximityCalculation = DateTime.MinValue;
            LastBigProximityCalculation = DateTime.MinValue;
        }
        public bool KillProximityThread { get; set; }
        public DateTime LastRouteCalculation { get; set; }
        public DateTime LastSmallProximityCalculation { get; set; }
        public DateTime LastBigProximityCalculation { get; set; }
    }
}
