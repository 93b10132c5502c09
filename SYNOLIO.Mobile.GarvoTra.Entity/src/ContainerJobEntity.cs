using System;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Container job with delivery, removal and repair details plus payment capture.
    /// </summary>
    public class ContainerJobEntity : JobEntity
    {
        /// <summary>
        /// The serial number of the delivered container
        /// </summary>
        public string DeliveredSerialNo { get; set; }

        /// <summary>
        /// Container notes
        /// </summary>
        public string DeliveredContainerNotes { get; set; }

        /// <summary>
        /// All crew members who have worked on this route visit
        /// </summary>
        public string CrewMembers { get; set; }

        /// <summary>
        /// The serial number of the removed container
        /// </summary>
        public string RemovedSerialNo { get; set; }

        /// <summary>
        /// Removed container notes
        /// </summary>
        public string RemovedContainerNotes { get; set; }

        /// <summary>
        /// Tip location id of the removed container
        /// </summary>
        public int? RemovedTipLocationId { get; set; }

        /// <summary>
        /// Delivery date of the container
        /// </summary>
        public DateTime? DeliveryDate { get; set; }

        /// <summary>
        /// The id of the site container associated with the job
        /// </summary>
        public int? ContainerId { get; set; }

        /// <summary>
        /// The serial number of the site container associated with the job
        /// </summary>
        public string ContainerSerialNo { get; set; }

        /// <summary>
        /// The tag of the site container asscociated with the job
        /// </summary>
        public string ContainerTag { get; set; }

        /// <summary>
        /// The container type of the container which has been removed
        /// </summary>
        public int? RemovedContainerTypeId { get; set; }

        /// <summary>
        /// The container type of the container which has been delivered
        /// </summary>
        public int? DeliveredContainerTypeId { get; set; }

        /// <summary>
        /// The id of the RepairReason
        /// </summary>
        public int? RepairReasonId { get; set; }

        /// <summary>
        /// If the route visit has a repair reason then the reason should be recorded here
        /// </summary>
        public string RepairReason { get; set; }

        /// <summary>
        /// The site order item id if the route visit is of type scheduled otherwise step  linked to a site order item or work order 
        /// </summary>
        public int? SiteOrderItemId { get; set; }

        /// <summary>
        /// True for jobs not created from a schedule.
        /// </summary>
        public bool IsAdhoc { get; set; }

        /// <summary>
        /// List of Job Charges
        /// </summary>
        public List<JobChargeEntity> JobCharges { get; set; }

        /// <summary>
        /// If true the user will be prompted to enter receipt information
        /// </summary>
        public bool AllowPaymentInput { get; set; }

        /// <summary>
        /// Container-related, pre-generated document information that can be accessed in Job Steps
        /// The Backoffice ROW is meant for driver-relevant, non-backoffice fields only.
        /// All backoffice Z-fields that the driver could need should be parsed into here.
        /// All backoffice E-fields and all questions should go to the row column, as these can get too numerous for this.
        /// E.g. Backoffice Questions got into this field: <question 1>\r\n<question 2>\r\n ... <question n>
        /// </summary>
        public string AdditionalInfo { get; set; }

        /// <summary>
        /// The sum of cost of all Job Charges
        /// </summary>
        public decimal TotalChargeAmount { get; set; }

        /// <summary>
        /// Total amount received via cash and cheque
        /// </summary>
        public decimal TotalReceivedAmount { get; set; }

        /// <summary>
        /// The amount received via cheque
        /// </summary>
        public decimal ChequeOneAmount { get; set; }

        /// <summary>
        /// The additional cheque number of receipt if the saved value is not empty it will replace the existing value
        /// </summary>
        public string ChequeOneNumber { get; set; }

        /// <summary>
        /// The amount received via cheque
        /// </summary>
        public decimal ChequeTwoAmount { get; set; }

        /// <summary>
        /// The additional cheque number of receipt if the saved value is not empty it will replace the existing value
        /// </summary>
        public string ChequeTwoNumber { get; set; }

        /// <summary>
        /// The amount received via cash
        /// </summary>
        public decimal CashAmount { get; set; }

        /// <summary>
        /// Enables inventory checks for this job.
        /// </summary>
        public bool IsInventoryValidationEnabled { get; set; }

        // Work Order numbers
        public string WorkPONumber { get; set; }
        /// <summary>
        /// Permit references recorded for the work order.
        /// </summary>
        public string OperatorPermitNumber { get; set; }
        public string GeneratorPermitNumber { get; set; }
    }
}
