/*
 * Validates a disposal trip entity: fixed checks on times, site and material, plus quantity,
 * ticket-number and photo checks that depend on constructor inputs and the application
 * configuration. Unit-of-measure checks go, at validation time, to a volume or weight
 * sub-validator picked by the selected tab, and signature checks to SignatureValidator; each gets
 * the parent's validation context. A last custom rule sets two public flags as a side effect, so
 * callers should read them only after a validation run.
 */
#region Imports
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using FluentValidation;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
#endregion

namespace SYNOLIO.Mobile.GarvoTra.Client.Validators
{
    public class DisposalTripValidator : AbstractValidator<DisposalTripEntity>
    {
        /// <summary>
        /// Both flags stay false until validation runs, and every run overwrites them.
        /// </summary>
        public bool ClearWeightUnitOfMeasure { get; private set; } = false;
        public bool ClearVolumeUnitOfMeasure { get; private set; } = false;

        public DisposalTripValidator(
            IApplicationManager applicationManager,
            ISettingsService settingsService,
            List<UnitOfMeasurement> uoms,
            DisposalTab selectedTab,
            DisposalSupplierSiteEntity selectedSite,
            decimal? maxExpectedNetWeight,
            bool showQuantity)
        {
            RuleFor(x => x.EndTimestamp).GreaterThan(x => x.StartTimestamp).WithMessage(strings.Error_EndTimeMustBeAfterStartTime);

            RuleFor(x => x.SupplierSiteId).GreaterThan(0).WithMessage(strings.Error_DisposalSiteMustBeSelected);

            RuleFor(x => x.MaterialId).GreaterThan(0).WithMessage(strings.Error_MaterialMustBeSelected);

            if (showQuantity)
            {
                RuleFor(x => x.Quantity).GreaterThan(0d).WithMessage(strings.Error_QuantityWeightMustBePositiveValue);
            }

            // The configuration is read inside the condition, so it is checked on every validation
            // run rather than once when the validator is built.
            RuleFor(x => x.TicketNumber)
                .NotEmpty()
                .When(x => x.IsWeightTicketNumberMandatory || applicationManager.GetConfiguration().IsMobileDisposalTicketNumberMandatory)
                .WithMessage(strings.Error_DisposalTicketNumberIsMandatory);

            // A photo is required only for an external site whose photo requirement is Mandatory;
            // a null site skips the rule.
            RuleFor(x => x.IsPhotoCaptured)
                .Equal(true)
                .When(x => selectedSite != null && selectedSite.IsExternal && selectedSite.SitePhotoRequirement == SYNOLIO.Mobile.Entity.RequirementLevelEnum.Mandatory)
                .WithMessage(strings.Error_DisposalTicketPhotoIsMandatory);

            DefineUnitOfMeasureValidators(applicationManager, settingsService, uoms, selectedTab, maxExpectedNetWeight);
            DefineSignatureValidator(selectedSite);
            ClearUnitOfMeasureFieldsValidator(selectedTab);
        }

        private void DefineUnitOfMeasureValidators(IApplicationManager applicationManager, ISettingsService settingsService, List<UnitOfMeasurement> uoms, DisposalTab selectedTab, decimal? maxExpectedNetWeight)
        {
            RuleFor(x => x).Custom((trip, context) =>
            {
                // Any tab other than Weight, not just Volume, gets the volume checks, and a new
                // sub-validator is built on each validation run.
                AbstractValidator<DisposalTripEntity> validator = selectedTab != DisposalTab.Weight
                              ? new VolumeValidator()
                              : new WeightValidator(applicationManager, settingsService, uoms, maxExpectedNetWeight);

                validator.ValidateContext(trip, context);
            });
        }

        private void ClearUnitOfMeasureFieldsValidator(DisposalTab selectedTab)
        {
            // For example, on the Volume tab with gross and tare weights both 0,
            // ClearWeightUnitOfMeasure becomes true and ClearVolumeUnitOfMeasure false. On a tab
            // that is neither Weight nor Volume, both flags become false.
            RuleFor(x => x).Custom((trip, context) =>
            {
                // Any positive gross or tare weight counts as weight data, so the weight unit is
                // kept.
                var hasWeights = trip.GrossWeight > 0 || trip.TareWeight > 0;
                var hasVolume = trip.Volume > 0;

                ClearWeightUnitOfMeasure = selectedTab == DisposalTab.Volume && !hasWeights;
                ClearVolumeUnitOfMeasure = selectedTab == DisposalTab.Weight && !hasVolume;
            });
        }

        private void DefineSignatureValidator(DisposalSupplierSiteEntity selectedSite)
        {
            RuleFor(x => x).Custom((trip, context) =>
            {
                new SignatureValidator(selectedSite).ValidateContext(trip, context);
            });
        }
    }

    public class SignatureValidator : AbstractValidator<DisposalTripEntity>
    {
        private readonly bool isSignatureMandatory;
        public SignatureValidator(DisposalSupplierSiteEntity site)
        {
            // The requirement is fixed when the validator is built: a null site or a non-external
            // site makes both signature rules inactive.
            isSignatureMandatory = site != null && site.IsExternal && site.SiteSignatureRequirement == SYNOLIO.Mobile.Entity.RequirementLevelEnum.Mandatory;

            RuleFor(x => x.IsSignatureCaptured)
                .Equal(true)
                .When(x => isSignatureMandatory)
                .WithMessage(strings.Error_DisposalTicketSignatureIsMandatory);

            // The printed name is required under the same condition as the signature itself.
            RuleFor(x => x.IsSignatureNameCaptured)
                .Equal(true)
                .When(x => isSignatureMandatory)
                .WithMessage(strings.PrintedNameRequired);
        }
    }

    public class VolumeValidator : AbstractValidator<DisposalTripEntity>
    {
        public VolumeValidator()
        {
            RuleFor(x => x.Volume)
                .GreaterThan(0d).When(x => !x.AllowZeroWeightsOnMobile).WithMessage(strings.Error_VolumeMustBePositiveValue);
        }
    }
}
