/*
 * FluentValidation rules for the weights on a disposal trip. Gross, tare and net weights raise
 * errors when they are non-positive or inconsistent. When the trip allows zero weights on mobile,
 * every one of these error checks is lifted except the rule that tare is not negative. Two
 * warning-level rules compare the net weight with an optional expected maximum and the gross
 * weight with the logged-in vehicle's maximum. Both convert the entered value to the default
 * weighing unit first.
 */
#region Imports
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.UnitOfMeasure;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using FluentValidation;
using System.Collections.Generic;
using System.Linq;
#endregion

namespace SYNOLIO.Mobile.GarvoTra.Client.Validators
{
    public class WeightValidator : AbstractValidator<DisposalTripEntity>
    {
        public WeightValidator(IApplicationManager applicationManager, ISettingsService settingsService, List<UnitOfMeasurement> uoms, decimal? maxExpectedNetWeight)
        {
            RuleFor(x => x.GrossWeight)
                .GreaterThan(0m).When(x => !x.AllowZeroWeightsOnMobile).WithMessage(strings.Error_GrossWeightMustBePositiveValue);

            RuleFor(x => x.TareWeight)
                .GreaterThanOrEqualTo(0m).WithMessage(strings.Error_TareWeightMustBePositiveValue);

            // Tare must be strictly below gross, so equal values fail, for example gross 12 and
            // tare 12.
            RuleFor(x => x.TareWeight)
                .LessThan(x => x.GrossWeight).When(x => !x.AllowZeroWeightsOnMobile).WithMessage(strings.Error_TareWeightIsLesser);

            RuleFor(x => x.NetWeight)
                .GreaterThan(0m).When(x => !x.AllowZeroWeightsOnMobile).WithMessage(strings.Error_NetWeightMustBePositiveValue);

            // The maximums are held in the default weighing unit, so the entered weights are
            // converted to it before the comparison. Exceeding one only warns.
            RuleFor(x => x.NetWeight)
                .Must((trip, netWeight) => ToDefaultUnit(applicationManager, uoms, trip, netWeight) <= maxExpectedNetWeight.Value)
                .When(x => maxExpectedNetWeight.HasValue)
                .WithSeverity(Severity.Warning)
                .WithMessage(strings.Error_NetWeightExceedsMaxAlowed);

            RuleFor(x => x.GrossWeight)
                .Must((trip, grossWeight) => ToDefaultUnit(applicationManager, uoms, trip, grossWeight) <= (decimal)applicationManager.LoggedInVehicle.MaximumGrossWeight.Value)
                .When(x => applicationManager.LoggedInVehicle?.MaximumGrossWeight > 0)
                .WithSeverity(Severity.Warning)
                .WithMessage(strings.Error_GrossWeightExceedsMaxAlowed);
        }

        private static decimal ToDefaultUnit(IApplicationManager applicationManager, List<UnitOfMeasurement> uoms, DisposalTripEntity trip, decimal weight)
        {
            // The unit is looked up in the supplied list by the trip's unit type, and the trip's
            // own unit object is used when no entry matches.
            var tripUom = uoms.FirstOrDefault(u => u.UnitOfMeasure == trip.WeightUnitOfMeasureType) ?? trip.WeightUnitOfMeasure;
            return UOMHelper.Convert(weight, tripUom, applicationManager.GetDefaultWeighingUnitOfMeasurement());
        }
    }
}
