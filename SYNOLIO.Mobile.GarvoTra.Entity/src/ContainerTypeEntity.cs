using System.Collections.Generic;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Container type definition. The ServiceIs* flags decide which service types may use it.
    /// </summary>
    public class ContainerTypeEntity : MobileEntity, IListableEntity
    {
        public int ContainerTypeId { get; set; }

        ///<summary>
        /// Unique description of the entity.
        ///</summary>
        public string Description { get; set; }

        /// <summary>
        /// Shorter display name for this container type
        /// </summary>
        public string ShortName { get; set; }

        /// <summary>
        /// True if this container should not appear as a top level associated container type in the container type association table
        /// </summary>
        public bool HideFromTopLevel { get; set; }

        ///<summary>
        /// Equivalent size of 1 of this container in m3 (cubic meter) 
        ///</summary>
        public double Size { get; set; }

        /// <summary>
        /// If true enables the Unscheduled Material Service type.
        /// </summary>
        public bool ServiceIsUnScheduledMaterial { get; set; }

        /// <summary>
        /// If enabled, enables the Material Out service type.
        /// </summary>
        public bool ServiceIsMaterialOut { get; set; }

        /// <summary>
        /// If true enables the Collection Service type.
        /// </summary>
        public bool ServiceIsCollection { get; set; }

        /// <summary>
        /// If true enables the Scheduled Collection Service type.
        /// </summary>
        public bool ServiceIsScheduled { get; set; }

        /// <summary>
        /// If enabled, enables the Work Order service type.
        /// </summary>
        public bool ServiceIsWorkOrder { get; set; }

        /// <summary>
        /// If enabled, enables the Route Weighing service type.
        /// </summary>
        public bool ServiceIsRouteWeighing { get; set; }

        /// <summary>
        /// If enabled, enables the Transfer Out service type.
        /// </summary>
        public bool ServiceIsTransferOut { get; set; }

        /// <summary>
        /// If enabled, enables the Brokerage Only service type.
        /// </summary>
        public bool ServiceIsBrokerageOnly { get; set; }

        /// <summary>
        /// If true enables the Management service type.
        /// </summary>
        public bool ServiceIsManagement { get; set; }

        /// <summary>
        /// List of Actions this container is permissible for
        /// </summary>
        public List<ActionEntity> Actions { get; set; }

        /// <summary>
        /// If true, signifies that filling in the serial number should be mandatory
        /// </summary>
        public bool? IsSerialNumberMandatory { get; set; }

        /// <summary>
        /// If true, signifies that filling in the container tag number should be mandatory
        /// </summary>
        public bool? IsTagNumberMandatory { get; set; }

        /// <summary>
        /// Show the Serial Number field.
        /// </summary>
        public bool? IsSerialNumberVisible { get; set; }

        /// <summary>
        /// Show the Tag Number field.
        /// </summary>
        public bool? IsTagNumberVisible { get; set; }

        /// <summary>
        /// Indicates the identification method used for containers that utilize this container type.
        /// </summary>
        public ContainerTypeIdentificationType IdentificationType { get; set; }

        public override void SetId(int id)
        {
            ContainerTypeId = id;
        }

        public override int GetId()
        {
            return ContainerTypeId;
        }

        /// <summary>
        /// Not synced on its own. Arrives with other data.
        /// </summary>
        public override SyncTypeEnum GetSyncType()
        {
            return SyncTypeEnum.None;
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
            return Description;
        }
    }
}
