/*
 * Charge calculator that ignores the job and its details and always reports a total charge of
 * zero.
 */
using System.Collections.Generic;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Container.Charges
{
    public class CalculateChargesDefault : ICalculateJobChargesTotal
    {
        public decimal CalculateTotalCharge(ContainerJobEntity job, IList<ContainerJobDetailEntity> jobDetails)
        {
            return decimal.Zero;
        }
    }
}
