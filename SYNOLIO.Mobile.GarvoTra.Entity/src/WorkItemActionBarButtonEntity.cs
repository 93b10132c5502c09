/*
 * Defines one action bar button for work items: its action, priority, icon, whether it asks for a
 * photo, an optional reject reason and a default note. It is deletable and syncs as ContainerData
 * with arrival notification and persistence on.
 */
using System;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Defines what is on a Work Item action bar button
    /// </summary>
    [Serializable]
    public class WorkItemActionBarButtonEntity : MobileEntity, IDeletableEntity
    {
        public int WorkItemActionBarButtonId { get; set; }

        public ActionType ButtonActionType { get; set; }

        public int Priority { get; set; }

        public IconName ButtonIconName { get; set; }

        public bool TakePhoto { get; set; }

        /// <summary>
        /// Nullable, so a button can carry no reject reason.
        /// </summary>
        public int? RejectReasonId { get; set; }

        public string DefaultNote { get; set; }

        public bool IsDeleted { get; set; }

        /// <summary>
        /// ActiveRejectReason equals Reject (2) and CompletedSuccessfully equals Complete (4).
        /// Aliases compare equal, cannot be separate switch cases, and ToString on such a value may
        /// return either name.
        /// </summary>
        public enum ActionType
        {
            Unspecified = 0,
            Accept = 1,
            Reject = 2,
            Open = 3,
            Complete = 4,
            Success = 5,
            Warning = 6,
            OldItems = 7,
            ActiveRejectReason = Reject,
            CompletedSuccessfully = Complete
        }

        /// <summary>
        /// None, Complete, Cancel and Open reuse 0, 1, 2 and 12, so each compares equal to the
        /// member it aliases; for example Cancel == RejectDefault.
        /// </summary>
        public enum IconName
        {
            Unspecified = 0,
            AcceptDefault = 1,
            RejectDefault = 2,
            RejectContainerNotPresented = 3,
            RejectNoAccess = 4,
            RejectContaminated = 5,
            RejectHazardousMaterials = 6,
            RejectContainerDamaged = 7,
            RejectContainerBroken = 8,            RejectContainerOverfilled = 9,
            RejectBadPresentation = 10,
            RejectMultiBin = 11,
            OpenRouteJob =12,
            arrow_back = 13,
            done_all = 14,
            assignment = 15,
            assignment_ind = 16,
            assignment_late = 17,
            assignment_return = 18,
            assignment_returned = 19,
            assignment_turned_in = 20,
            all_inbox = 21,
            arrow_advance = 22,
            person_add_white = 23,
            None = Unspecified,
            Complete = AcceptDefault,
            Cancel = RejectDefault,
            Open = OpenRouteJob
        }

        public override int GetId()
        {
            return WorkItemActionBarButtonId;
        }

        public override void SetId(int id)
        {
            this.WorkItemActionBarButtonId = id;
        }

        public override SyncTypeEnum GetSyncType()
        {
            return SyncTypeEnum.ContainerData;
        }
        public override bool NotifyOnArrival()
        {
            return true;
        }
        public override bool Persist()
        {
            return true;
        }
    }
}
