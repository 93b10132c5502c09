/*
 * Loads material entities by broadcasting a get-all message. The message handler drops id-0
 * entries, sorts the rest by description and may prepend a placeholder or a no-materials entry.
 * The resulting list is then handed to the caller's callback. GetMaterialDescription calls
 * GetMaterials with no extra entries and reads the description from the list it receives.
 */
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Broadcast.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Util
{
    public static class MaterialHelper
    {
        public static void GetMaterials(IBroadcaster broadcaster, bool insertPlaceholder, bool insertNoMaterialsEntry, System.Action<IList<MaterialEntity>> callback)
        {
            List<MaterialEntity> materialsToReturn = new List<MaterialEntity>();

            broadcaster.Broadcast(new GetAllEntitiesMessage<MaterialEntity>(materials => {
                if (materials != null && materials.Count > 0) {
                    // Entries with MaterialId 0 are removed, so the only id-0 entries left in the
                    // result are the placeholders added below.
                    materialsToReturn = materials.Where(x => x.MaterialId != 0).ToList();

                    // materials.Count is already above zero here, so the list is always sorted,
                    // and with insertPlaceholder the placeholder is added even when every entry
                    // had id 0.
                    if (materials.Count > 0) {
                        materialsToReturn = materialsToReturn.OrderBy(m => m.Description).ToList();

                        if (insertPlaceholder) {
                            MaterialEntity materialPlaceholderEntity = new MaterialEntity();
                            materialPlaceholderEntity.MaterialId = 0;
                            materialPlaceholderEntity.Description = "Please select a material";

                            materialsToReturn.Insert(0, materialPlaceholderEntity);
                        }
                    }
                } else if (insertNoMaterialsEntry) {
                    MaterialEntity materialPlaceholderEntity = new MaterialEntity();
                    materialPlaceholderEntity.MaterialId = 0;
                    materialPlaceholderEntity.Description = "No materials found";

                    materialsToReturn.Insert(0, materialPlaceholderEntity);
                }
            }));
            // Runs after Broadcast returns and passes whatever materialsToReturn holds then, so it
            // reflects the handler above only if that handler ran before Broadcast returned.
            callback.Invoke(materialsToReturn);
        }

        public static string GetMaterialDescription(IBroadcaster broadcaster, int? materialId)
        {
            string materialDescription = string.Empty;
            if (materialId.HasValue) {
                // No placeholder entries are requested and id-0 entries are filtered out, so a
                // materialId of 0 or an unknown id returns an empty string.
                GetMaterials(broadcaster, false, false, materials => {
                    if (materials != null && materials.Count > 0) {
                        var material = materials.FirstOrDefault(m => m.MaterialId == materialId);

                        if (material != null) {
                            materialDescription = material.Description;
                        }
                    }
                });
            }

            return materialDescription;
        }
    }
}
