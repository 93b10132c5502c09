using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob.Util
{
    public static class CostsHelper
    {
        /// <summary>
        /// Calculates the cost for the given route job, charges and consumables
        /// </summary>
        /// <param name="broadcaster">Broadcaster used to read the configuration and notify the result</param>
        /// <param name="routeJob">Route job</param>
        /// <param name="charges">Charges for the given route job</param>
        /// <param name="consumables">Consumables for the given route job</param>
        public static List<ChargeBreakdownEntity> CalculateCosts(SYNOLIO.Broadcast.IBroadcaster broadcaster, RouteJobEntity routeJob, List<RouteJobCharge> charges, List<RouteJobConsumable> consumables)
        {
            // Stays null when the ERP value matches no case below or when the selected helper
            // returns null; callers must handle a null result.
            List<ChargeBreakdownEntity> chargeBreakdowns = null;

            // The result is read after Broadcast returns, so it is only filled if the callback
            // runs before Broadcast returns.
            broadcaster.Broadcast(new GetAllEntitiesMessage<SystemConfigurationEntity>(true, (sysconfigs) =>
            {
                //Identify the ERP the costs are calculated for
                
                string systemconfigValue = "Default";
                // The first configuration entry named as the ERP identifier with a non-empty value
                // wins; otherwise "Default" is used.
                foreach (SystemConfigurationEntity sysconfig in sysconfigs)
                {
                    if (sysconfig.Name == SystemConfigurationEntity.Key_ErpIdentifier && !string.IsNullOrEmpty(sysconfig.Value))
                    {
                        systemconfigValue = sysconfig.Value;
                        break;
                    }
                }

                // The match is case-sensitive; any other value leaves the breakdown null and the
                // announced total is 0.
                switch (systemconfigValue)
                {
                    case "Tower":
                        TowerCostsHelper towerCostHelper = new TowerCostsHelper();
                        chargeBreakdowns = towerCostHelper.CalculateCosts(routeJob, charges, consumables);
                        break;
                    case "ELEMOS":
                    case "Default":
                        DefaultCostsHelper defaultCostHelper = new DefaultCostsHelper();
                        chargeBreakdowns = defaultCostHelper.CalculateCosts(routeJob, charges, consumables);
                        break;
                }

                // A null or empty breakdown announces 0 rather than throwing from Sum.
                var totalCostAmount = (chargeBreakdowns == null || chargeBreakdowns.Count == 0) ? 0 : chargeBreakdowns.Sum(x => x.TotalAmount);

                broadcaster.Broadcast(new NotificationMessage($"Calculated charges amount is: {totalCostAmount}"));

            }));

            return chargeBreakdowns;
        }
    }
}
