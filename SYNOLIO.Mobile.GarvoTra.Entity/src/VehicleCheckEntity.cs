/*
 * Captures one vehicle check: the vehicle and driver, mileage, crew, shift times, signature,
 * pictures and per-item safety check results, plus check type and owner enums with alias names. A
 * new instance gets a fresh GUID, and the entity syncs as NonContainerData, persists, and does not
 * notify on arrival.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    [Serializable]
    public class VehicleCheckEntity : MobileEntity
    {
        /// <summary>
        /// Starts as an empty list, while Checks, Crew and ExpectedCrewMemberIds stay null until
        /// assigned.
        /// </summary>
        public List<PictureEntity> Pictures { get; set; } = new List<PictureEntity>();

        public VehicleCheckEntity()
        {
            // Each new instance gets its own GUID, and any later assignment to GUID replaces it.
            GUID = Guid.NewGuid();
        }

        public int VehicleCheckId { get; set; }

        public VehicleCheckType CheckType { get; set; }

        public VehicleCheckOwner CheckOwner { get; set; }

        public int Mileage { get; set; }

        public int OriginalMilage { get; set; }

        public int AdditionalCrew { get; set; }

        public int NumberOfCrew { get; set; }

        public string TicketNumber { get; set; }

        public int DriverSysUserId { get; set; }

        public DateTime Timestamp { get; set; }

        public DateTime? StartShiftTime { get; set; }

        public DateTime? EndShiftTime { get; set; }

        public int VehicleId { get; set; }

        public string Notes { get; set; }

        public byte[] Signature { get; set; }

        public bool SafetyCheck { get; set; }

        public List<VehicleCheckVehicleSafetyCheckEntity> Checks { get; set; }

        public List<VehicleCheckCrewMemberEntity> Crew { get; set; }

        public List<int> ExpectedCrewMemberIds { get; set; }

        public int? OwnerId { get; set; }

        public string DriverName { get; set; }

        public string VehicleCode { get; set; }

        public Guid? GUID { get; set; }

        public bool Signed()
        {
            // A null signature and a zero-length signature both count as unsigned.
            if (Signature != null && Signature.Length != 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Run and ROUTE equal Route (1), and SiteInspection equals Schedule (2). Aliases compare
        /// equal, cannot be separate switch cases, and ToString on such a value may print any of
        /// their names.
        /// </summary>
        public enum VehicleCheckOwner
        {
            Unknown = 0,
            Route = 1,
            Schedule = 2,
            Run = Route,
            SiteInspection = Schedule,
            ROUTE = Route,
            Crew = 5,
            Thirdparty = 6,
            Self = 7,
            InstantChange = 8,
            Haulier = 9
        }

        /// <summary>
        /// The aliases all share the three values Start (1), End (2) and Operational (3): for
        /// example PreTrip == Start and PostCheck == End.
        /// </summary>
        public enum VehicleCheckType
        {
            UNKNOWN = 0,
            Start = 1,
            End = 2,
            Operational = 3,
            Unknown = UNKNOWN,
            StartOfShift = Start,
            EndOfShift = End,
            PreStart = Start,
            Pre = Start,
            PRE_DEPARTURE = Start,
            PostFinish = End,
            Post = End,
            PreTrip = Start,
            Routine = Operational,
            PreCheck = Start,
            MidCheck = Operational,
            PostCheck = End
        }

        public override int GetId()
        {
            return VehicleCheckId;
        }

        public override void SetId(int id)
        {
            this.VehicleCheckId = id;
        }

        public override SyncTypeEnum GetSyncType()
        {
            return SyncTypeEnum.NonContainerData;
        }
        public override bool NotifyOnArrival()
        {
            return false;
        }
        public override bool Persist()
        {
            return true;
        }

        public override string GetDescription()
        {
            // Joins the non-empty parts of DriverName and VehicleCode with " - ". With no driver
            // name it returns only the vehicle code, and with neither it returns an empty string.
            return string.Join(" - ", new string[]
            {
                DriverName, VehicleCode
            }.Where(s => !string.IsNullOrEmpty(s)));
        }
    }
}
