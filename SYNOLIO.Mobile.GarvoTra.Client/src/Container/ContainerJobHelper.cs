using System.Collections.Generic;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.Container.Charges;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Container
{
    public static class ContainerJobHelper
    {
        /// <summary>
        /// Totals the container job's charges with the calculator of the configured ERP, from the
        /// job and its detail lines. The result is only filled if the callbacks run before
        /// Broadcast returns.
        /// </summary>
        public static decimal CalculateTotalCharge(SYNOLIO.Broadcast.IBroadcaster broadcaster, ContainerJobEntity containerJob)
        {
            decimal totalCharge = decimal.Zero;

            broadcaster.Broadcast(new GetAllEntitiesMessage<SystemConfigurationEntity>(true, (sysconfigs) =>
            {
                string systemconfigValue = "Default";
                foreach (SystemConfigurationEntity sysconfig in sysconfigs)
                {
                    if (sysconfig.Name == SystemConfigurationEntity.Key_ErpIdentifier && !string.IsNullOrEmpty(sysconfig.Value))
                    {
                        systemconfigValue = sysconfig.Value;
                        break;
                    }
                }

                ICalculateJobChargesTotal calculator = systemconfigValue == "Tower" ? new CalculateChargesTower() : new CalculateChargesDefault();

                broadcaster.Broadcast(new GetEntitiesByParentTemplateMessage<ContainerJobDetailEntity>(containerJob, (jobDetails) =>
                {
                    totalCharge = calculator.CalculateTotalCharge(containerJob, jobDetails);
                }));
            }));

            return totalCharge;
        }
    }
}
