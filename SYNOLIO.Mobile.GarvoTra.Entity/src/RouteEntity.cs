/*
 * Models a route as the device works it. It holds the plan (times, counts, defaults), progress
 * (start and end times, mileage, completion), a large set of per-route behaviour flags, child
 * lists of groups, history and completed items, and two embedded route visits. Encrypt and Decrypt
 * cover the guided navigation password and, through the visits' own methods, whichever visits are
 * present. The overrides give RouteId as the id, the VehicleParent sync type, and true for arrival
 * notification and persistence.
 */
using Newtonsoft.Json;
using SYNOLIO.Mobile.Client.Persistance.Encryption;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Mapping;
using SYNOLIO.Mobile.Entity.Util;
using System;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    using SYNOLIO.GPSMatching;

    /// <summary>
    /// Vehicle-scoped route. The route's own fields other than the guided navigation password are
    /// stored unencrypted. Encryption applies to that password and to the two embedded visits.
    /// </summary>
    [Serializable]
    public class RouteEntity : StatusAwareMobileEntity, IGPSMatchableParent, IEncryptable
    {
        /// <summary>
        /// This is the id behind GetId and SetId.
        /// </summary>
        public int RouteId { get; set; }
        public int VehicleId { get; set; }
        public int RouteTransmissionLogId { get; set; }
        public int? RouteNo { get; set; }
        public string Description { get; set; }
        public string Notes { get; set; }
        public int CompanyOutletId { get; set; }
        public DateTime PlannedStartTime { get; set; }
        public DateTime PlannedEndTime { get; set; }
        public DateTime RouteDate { get; set; }
        public bool IsCollectionRoute { get; set; }
        public bool IsContainerBased { get; set; }
        public int? TotalItemCount { get; set; }
        public int? PendingItemsCount { get; set; }
        public int? DefaultMaterialId { get; set; }
        public int EstimatedRouteVisitCount { get; set; }
        public int? StopListPollingPeriod { get; set; }
        public int? CrewNumber { get; set; }
        public bool SafetyCheck { get; set; }
        public DateTime? StartRouteTime { get; set; }
        public DateTime? EndRouteTime { get; set; }
        public DateTime? ExplicitStartRouteTime { get; set; }
        public DateTime? ExplicitEndRouteTime { get; set; }
        public int? DefectsCheckBySysUserId { get; set; }
        public double? StartMileage { get; set; }
        public double? EndMileage { get; set; }
        public bool IsGeofenceEnabled { get; set; }
        public double? DistanceTravelled { get; set; }
        public int? DefaultTipMaterialId { get; set; }
        public bool IsProximityOrderedVisits { get; set; }
        public bool AutoCompleteVisits { get; set; }
        public bool HideTipLocationMapMarkers { get; set; }
        public bool MobileForceManualLiftMatching { get; set; }
        public bool GPSMatchingEnabled { get; set; }
        public double? GPSMatchingMaximumRange { get; set; }
        public double? GPSMatchingMinimumProximity { get; set; }
        public bool GPSRecalculateRanges { get; set; }
        public bool? HardwareNoTagStopEnabled { get; set; }
        public bool? HardwareStoplistEnabled { get; set; }

        //Used to get a list of all work item statuses, not to update them
        public List<RouteGroupEntity> RouteGroups { get; set; }

        /// <summary>
        /// None of the list properties is initialised in this type, so each is null until it is
        /// assigned.
        /// </summary>
        public List<WorkItemHistoryRecordEntity> HistoricalVisitRecords { get; set; }
        public List<CompletedRouteItem> CompletedRouteItems { get; set; }

        public bool PromptForLiftsOnVisitCompletion { get; set; }

        public bool AllowRouteVisitCompletionWithNoLifts { get; set; }

        public int DoubleDumpTimeInSeconds { get; set; }

        public bool ShowRouteVisitContainerDetails { get; set; }
        public bool ResetWeightAfterRouteCompletion { get; set; }

        public bool LiftsMatchingConfirmation { get; set; }

        public bool LiftDistributionEnabled { get; set; }

        public bool IsCompleted { get; set; }
        public List<int> AllowedRejectReasons { get; set; }
        public int? RejectedReasonId { get; set; }
        public string GuidedNavigationPortalAddress { get; set; }
        public string GuidedNavigationUsername { get; set; }
        /// <summary>
        /// Plain text is never stored; only GuidedNavigationPasswordEncrypted is, so Encrypt must
        /// run before saving.
        /// </summary>
        [JsonIgnore]
        public string GuidedNavigationPassword { get; set; }
        /// <summary>
        /// This is the only form of the password that reaches JSON, because the plain property is
        /// marked JsonIgnore. On a freshly deserialized route the plain password is null until
        /// Decrypt runs.
        /// </summary>
        public string GuidedNavigationPasswordEncrypted { get; set; }
        public bool HasNewWorkItems { get; set; }
        public bool IsFirstSyncInProgress { get; set; }
        public bool IsFirstSyncComplete { get; set; }
        public int? ZeroWeightAlertLimit { get; set; }
        public int? NoRFIDAlertLimit { get; set; }
        public int? NoMatchedLiftAlertLimit { get; set; }
        public bool ShowTopWorkItemOnly { get; set; }
        public int? DefaultDisposalSiteId { get; set; }

        //Only populated using RouteService.GetRouteByIdIncludingProperties
        public List<UnitOfMeasurement> DisposalUOMs { get; set; }
        public bool IsRouteRejectDisabled { get; set; }
        public bool IsInventoryValidationEnabled { get; set; }
        public int? DaysBeforeExpiry { get; set; }
        public bool? IsDisposalSiteLocked { get; set; }
        public bool? IsDisposalMaterialLocked { get; set; }
        public bool? IsExternalReferenceNumberEnable { get; set; }
        public RequirementLevelEnum DisposalRequirementLevel { get; set; }
        public int NumberOfDisposals { get; set; }
        public RequirementLevelEnum OdometerCaptureRequirementLevel { get; set; }
        public TimeTrackingLevel TimeTracking { get; set; }
        public bool IsShiftCaptureEnabled { get; set; }
        public bool RouteStartDialogEnabled { get; set; }
        public bool IsWasteTransferEnabled { get; set; }
        public DocumentProcessorEntity WasteTransferNote { get; set; }
        public bool IsRouteDisposalDisabled { get; set; }
        public bool IsVolumeDisposal { get; set; }
        public bool IsWasteTransferEventTriggered { get; set; }
        public bool FirstValidItemSelected { get; set; }
        public int? SubContractorId { get; set; }
        public List<RouteWasteFlowInfoEntity> RouteWasteFlowInformations { get; set; }
        public Guid GUID { get; set; }
        public RouteSpecification RouteSpecification { get; set; }
        public bool ForceQuantityConfirmation { get; set; }
        /// <summary>
        /// These two visits are the only nested objects that Encrypt and Decrypt recurse into.
        /// Either one may be null, in which case it is skipped.
        /// </summary>
        public RouteVisitEntity LastCompletedRouteVisit { get; set; }
        public RouteVisitEntity LastMatchedRouteVisit { get; set; }
        public bool ForceWeightsOnRouteCompletion { get; set; }
        public TrackingMode TrackingMode { get; set; }

        public override int GetId()
        {
            return RouteId;
        }

        public override void SetId(int id)
        {
            RouteId = id;
        }

        /// <summary>
        /// A route number is used as a prefix when present. For example, RouteNo 12 and Description
        /// "North" give "12 - North", and a null RouteNo gives just "North".
        /// </summary>
        public override string GetDescription()
        {
            if (RouteNo.HasValue)
            {
                return string.Format("{0} - {1}", RouteNo, Description);
            }
            else
            {
                return Description;
            }
        }

        /// <summary>
        /// This is the same sync type that ManifestLabelEntity reports.
        /// </summary>
        public override SyncTypeEnum GetSyncType()
        {
            return SyncTypeEnum.VehicleParent;
        }

        public override bool NotifyOnArrival()
        {
            return true;
        }

        public override bool Persist()
        {
            return true;
        }

        /// <summary>
        /// The ciphertext is replaced on every call from the current plain password. On a route
        /// loaded from JSON that plain value is null until Decrypt runs, so calling Encrypt first
        /// would overwrite the stored ciphertext with whatever the encryptor returns for null. Each
        /// visit then encrypts its own fields.
        /// </summary>
        public void Encrypt(ISensitiveDataStringEncryptor encryptor)
        {
            GuidedNavigationPasswordEncrypted = encryptor.Encrypt(GuidedNavigationPassword);

            LastCompletedRouteVisit?.Encrypt(encryptor);
            LastMatchedRouteVisit?.Encrypt(encryptor);
        }

        /// <summary>
        /// Only the password and the present visits change here. All other route fields are plain
        /// already and are left alone.
        /// </summary>
        public void Decrypt(ISensitiveDataStringEncryptor encryptor)
        {
            GuidedNavigationPassword = encryptor.Decrypt(GuidedNavigationPasswordEncrypted);

            LastCompletedRouteVisit?.Decrypt(encryptor);
            LastMatchedRouteVisit?.Decrypt(encryptor);
        }
    }
}
