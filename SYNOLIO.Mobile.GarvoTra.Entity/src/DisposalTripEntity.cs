/*
 * Records one disposal trip: supplier site, material, weights and volume with their units, ticket
 * and linked-item references, and ownership. It also holds the captured signature, signature name,
 * no-signature reason and photo. Gross, tare and net weight live in backing fields whose setters
 * keep net equal to gross minus tare. The four Captured properties turn the raw capture fields
 * into yes/no checks. As a MobileEntity it is keyed by DisposalTripId, reported as Deliverable,
 * persisted and not notified on arrival. Its description combines owner, vehicle, site and net
 * weight with the base description.
 */
using SYNOLIO.Mobile.Entity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    [Serializable]
    public class DisposalTripEntity : TimeRangeMobileEntity
    {
        /// <summary>
        /// Backing fields for the weight trio; the setters below keep NetWeight equal to
        /// GrossWeight minus TareWeight.
        /// </summary>
        private decimal grossWeight = 0m;
        private decimal tareWeight = 0m;
        private decimal netWeight = 0m;

        public int DisposalTripId { get; set; }
        public int SysUserId { get; set; }
        public int SupplierSiteId { get; set; }

        public decimal GrossWeight 
        { 
            get { return grossWeight; }
            set
            {
                // Setting gross or tare recomputes net: Tare 2 followed by Gross 10 gives Net 8.
                grossWeight = value;
                netWeight = grossWeight - tareWeight;
            }
        }
        public decimal TareWeight 
        { 
            get { return tareWeight; }
            set
            {
                tareWeight = value;
                netWeight = grossWeight - tareWeight;
            }
        }
        public decimal NetWeight 
        {
            get { return netWeight; }
            set
            {
                // Setting net recomputes gross and never tare: with Tare 2, Net 5 gives Gross 7.
                // With inconsistent inputs, the last of the three to be set wins.
                netWeight = value;
                grossWeight = netWeight + tareWeight;
            }
        }

        public UnitOfMeasurement WeightUnitOfMeasure { get; set; }
        /// <summary>
        /// Gives None when no unit object is attached; the volume type below works the same way.
        /// </summary>
        public UnitOfMeasureType WeightUnitOfMeasureType => this.WeightUnitOfMeasure?.UnitOfMeasure ?? UnitOfMeasureType.None;

        public double Quantity { get; set; }
        
        public double Volume { get; set; }
        public UnitOfMeasurement VolumeUnitOfMeasure { get; set; }
        public UnitOfMeasureType VolumeUnitOfMeasureType => this.VolumeUnitOfMeasure?.UnitOfMeasure ?? UnitOfMeasureType.None;

        public string LinkedTicketNumber { get; set; }
        public LinkedItemType LinkedItemType { get; set; }
        public int? LinkedItemId { get; set; }
        public string TicketNumber { get; set; }
        public string ExternalReferenceNumber { get; set; }
        public int OwnerType { get; set; }
        public int OwnerId { get; set; }
        public int RouteCompanyOutletId { get; set; }
        
        public int MaterialId { get; set; }
        
        public bool AllowZeroWeightsOnMobile { get; set; }

        public bool IsWeightTicketNumberMandatory { get; set; }

        public string WasteFlowNumber { get; set; }

        public int? UnitOfMeasurementId { get; set; }

        public int? VolumeUnitOfMeasurementId { get; set; }

        public override int GetId()
        {
            return this.DisposalTripId;
        }

        public override void SetId(int id)
        {
            this.DisposalTripId = id;
        }

        public override SyncTypeEnum GetSyncType()
        {
            return SyncTypeEnum.Deliverable;
        }

        public override bool NotifyOnArrival()
        {
            return false;
        }

        public override bool Persist()
        {
            return true;
        }

        [JsonIgnore]
        public List<MaterialEntity> MaterialsAvailable = new List<MaterialEntity>(); //List needed for disposals as not directly table linked to collections/deliveries

        public override string GetDescription()
        {
            // OwnerType is cast to EntityOwnerType for display, and an int with no matching member
            // prints as the number. VehicleId and the trailing text come from
            // TimeRangeMobileEntity.
            return "OwnerType=" + ((EntityOwnerType)this.OwnerType).ToString() + 
                ", OwnerId=" + this.OwnerId.ToString() + 
                ", VehicleId=" + this.VehicleId.ToString() + 
                ", SupplierSiteId=" + this.SupplierSiteId.ToString() + 
                ", NetWeight=" + this.NetWeight.ToString() + 
                ", " + base.GetDescription();
        }

        public string SignatureName { get; set; }

        public bool IsSignatureNameCaptured => !string.IsNullOrWhiteSpace(this.SignatureName);

        public byte[] Signature { get; set; }

        /// <summary>
        /// Null and empty arrays both count as not captured; IsPhotoCaptured applies the same rule.
        /// </summary>
        public bool IsSignatureCaptured => !(Signature is null || Signature.Length == 0);

        public int? NoSignatureReasonId { get; set; }

        /// <summary>
        /// Only a positive reason id counts; null, 0 or a negative id give false.
        /// </summary>
        public bool IsNoSignatureReasonCaptured => this.NoSignatureReasonId.HasValue? this.NoSignatureReasonId.Value > 0 : false;

        public byte[] PhotoBytes { get; set; }

        public bool IsPhotoCaptured => !(PhotoBytes is null || PhotoBytes.Length == 0);
    }
}
