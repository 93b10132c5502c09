/*
 * Models a material that can be listed and deleted. SearchText joins its description and waste
 * flow number for searching, and the overrides give MaterialId as the id, the Global sync type,
 * true for arrival notification and persistence, and Description as the description.
 */
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    using Newtonsoft.Json;

    public class MaterialEntity : MobileEntity, IDeletableEntity, IListableEntity
    {
        public int MaterialId { get; set; }
        public string Description { get; set; }

        public bool IsDeleted { get; set; }
        public string WasteFlowNumber { get; set; }
        public bool IsConfidential { get; set; }
        public string Color { get; set; }


        /// <summary>
        /// The two parts are joined with no separator, and a null part adds nothing. For example,
        /// "Glass" and "W1" give "GlassW1". JsonIgnore keeps this computed text out of the JSON.
        /// </summary>
        [JsonIgnore]
        public string SearchText
        {
            get
            {
                return Description + WasteFlowNumber;
            }
        }

        public override int GetId()
        {
            return MaterialId;
        }

        public override SyncTypeEnum GetSyncType()
        {
            return SyncTypeEnum.Global;
        }

        public override bool NotifyOnArrival()
        {
            return true;
        }

        public override bool Persist()
        {
            return true;
        }
        public override void SetId(int id)
        {
            MaterialId = id;
        }

        public override string GetDescription()
        {
            return Description;
        }
    }
}
