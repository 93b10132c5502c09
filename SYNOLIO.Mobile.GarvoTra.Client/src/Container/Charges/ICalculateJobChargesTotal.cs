/*
 * Internal contract that totals a container job's charge from the job and its detail lines, as a
 * decimal.
 */
using FluentValidation.Validators;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Container.Charges
{
    internal interface ICalculateJobChargesTotal
    {
        decimal CalculateTotalCharge(ContainerJobEntity job, IList<ContainerJobDetailEntity> jobDetails);
    }
}
