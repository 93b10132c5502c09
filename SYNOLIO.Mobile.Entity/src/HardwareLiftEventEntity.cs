/*
 * An outbound lift-event record stored on the device: one container lift with its weights, tag,
 * position, timestamps, match state and problem or error details. The overrides make it an entity
 * keyed by LiftEventId, persisted, synced in the Out direction and not raised as an arrival
 * notification. This is unlike the vehicle entity, which is inbound and notifies.
 */
namespace SYNOLIO.Mobile.Entity
{
    public class HardwareLiftEventEntity : MobileEntity
    {

        /// <summary>
        /// Chaining to the base constructor is what gives each new lift event a fresh Metadata
        /// object for send tracking.
        /// </summary>
        public HardwareLiftEventEntity()
            : base()
        {
        }

        public int LiftEventId { get; set; }

        public string ExportReference { get; set; }

        public int? RouteId { get; set; }

        public int? RouteVisitId { get; set; }

        public int? ContainerId { get; set; }

        public int? ContainerTypeId { get; set; }

        public bool IsMatched { get; set; }

        /// <summary>
        /// MatchType is set alongside IsMatched and HasMatchBeenAttempted, so a lift can be
        /// attempted but unmatched, and these three need to be kept consistent by whoever updates
        /// them.
        /// </summary>
        public MatchTypeEnum MatchType { get; set; }

        public bool HasMatchBeenAttempted { get; set; }

        public bool IsAccepted { get; set; }

        public int? ActiveForSeconds { get; set; }

        public string VehicleCode { get; set; }

        public DateTime? ImportTimeStamp { get; set; }

        public DateTime? CollectionTimeStamp { get; set; }

        public int? QuantityCollected { get; set; }

        public int? RecordedBySysUserId { get; set; }

        public string RecordedBySysUserName { get; set; }

        public int? VehicleId { get; set; }

        public int? SiteOrderItemId { get; set; }

        public bool IsManual { get; set; }

        public bool IsCollected { get; set; }

        public string Tag { get; set; }

        /// <summary>
        /// The four weights are decimal, whereas the incoming lift record carries double weights,
        /// so filling this entity from that record needs an explicit cast for each value.
        /// </summary>
        public decimal NetWeight { get; set; }

        public decimal GrossWeight { get; set; }

        public decimal TareWeight { get; set; }

        public decimal BaseWeight { get; set; }

        /// <summary>
        /// Lat and Long are also decimal, while the incoming records use double latitude and
        /// longitude.
        /// </summary>
        public decimal Lat { get; set; }

        public decimal Long { get; set; }

        public DateTime? CollectionDate { get; set; }

        public DateTime? InstrumentTimeStamp { get; set; }

        public int? LiftProblemId { get; set; }

        public string ProblemText { get; set; }

        public string LiftText { get; set; }

        public string TagErrorCodeId { get; set; }

        public string WeightErrorCodeId { get; set; }

        public bool IsAdHoc { get; set; }

        public bool IsDumped { get; set; }

        public bool IsContaminated { get; set; }

        public bool IsOverridden { get; set; }

        public bool IsStopListed { get; set; }

        public bool IsAccumulated { get; set; }

        public string LiftDataXml { get; set; }

        public int DoubleDumps { get; set; }

        public short LifterNumber { get; set; }

        /// <summary>
        /// The raw picture bytes may be left null when no image is attached.
        /// </summary>
        public byte[] Image { get; set; }

        public int SequenceNumber { get; set; }

		public bool IsCombinedLiftResult { get; set; }

		/// <summary>
		/// WeighingBoardSerialNumber  
		/// </summary>
		public string WeighingBoardSerialNumber { get; set; }

        public bool IsManuallyliftedBeforeConfirmation { get; set; }

        public bool IsLiftForCompletedVisit { get; set; }

		public override bool NotifyOnArrival()
		{
			return false;
		}

		public override bool Persist()
		{
			return true;
		}

		/// <summary>
		/// GetId and SetId both use LiftEventId, so an ID assigned through SetId is exactly what
		/// GetId later returns.
		/// </summary>
		public override int GetId()
		{
			return this.LiftEventId;
		}

		public override void SetId(int id)
		{
			this.LiftEventId = id;
		}

        /// <summary>
        /// Out marks this entity as produced on the device and sent onwards.
        /// </summary>
        public override SyncTypeEnum GetSyncType()
        {
            return SyncTypeEnum.Out;
        }
    }
}
