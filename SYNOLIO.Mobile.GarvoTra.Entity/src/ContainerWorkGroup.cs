using System.Collections.Generic;
using System.Xml.Serialization;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// A named group of container work items.
    /// </summary>
    [System.Serializable]
    public class ContainerWorkGroup
    {
        /// <summary>
        /// Name of this group
        /// </summary>
        public string Name { get; set; }
        
        /// <summary>
        /// UI local field for storing expanded or collapsed
        /// </summary>
        public bool IsExpanded { get; set; }
        
        /// <summary>
        /// All ContainerWork items within this group.
        /// </summary>
        [XmlIgnore]
        public List<ContainerWorkEntity> Items { get; set; }
    }
}
