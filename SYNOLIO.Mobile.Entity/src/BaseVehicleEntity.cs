namespace SYNOLIO.Mobile.Entity
{
    /// <summary>
    /// Object that represents a base vehicle.
    /// </summary>
    [Serializable]
	public class BaseVehicleEntity : MobileEntity, IDeletableEntity
    {
		/// <summary>
		/// Gets or sets VehicleId.
		/// </summary>
		public int VehicleId { get; set;}

		/// <summary>
		/// Gets or sets RegistrationNo.
		/// </summary>
		public string RegistrationNo { get; set;}

		/// <summary>
		/// Gets or sets VehicleTypeId.
		/// </summary>
		public int VehicleTypeId { get; set;}

		/// <summary>
		/// Gets or sets VehicleCode.
		/// </summary>
		public string VehicleCode { get; set; }

		/// <summary>
		/// Gets or sets IdleTime in seconds.
		/// </summary>
		public int? IdleTime { get; set;}

		/// <summary>
		/// Returns VehicleId as the identity used by the MobileEntity base, so SetId and GetId must
		/// stay on the same property.
		/// </summary>
		public override int GetId()
		{
			return this.VehicleId;
		}

        public override void SetId(int id)
        {
            this.VehicleId = id;
        }

        public override string GetDescription()
		{
			return this.RegistrationNo;
		}

		/// <summary>
		/// Vehicles only flow inward to the device; the app never sends them back out.
		/// </summary>
		public override SyncTypeEnum GetSyncType()
		{
			return SyncTypeEnum.In;
		}

		/// <summary>
		/// Arrival of a vehicle record is reported to listeners, unlike the outbound hardware
		/// events which return false.
		/// </summary>
		public override bool NotifyOnArrival()
		{
			return true; 
		}

		public override bool Persist()
		{
			return true;
		}

		/// <summary>
		/// Part of IDeletableEntity, letting a sync mark the vehicle as removed instead of dropping
		/// the row.
		/// </summary>
		public bool IsDeleted { get; set; }

		public string StatePermitId { get; set; }

		public double? MinimumTareWeight { get; set; }

		public double? MaximumGrossWeight { get; set; }

		/// <summary>
		/// Null when the vehicle has no routing profile.
		/// </summary>
		public VehicleRoutingProfileEntity VehicleRoutingProfile { get; set; }
    }
}
