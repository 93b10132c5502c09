/*
 * Builds the aggregated list of containers to load from route jobs. Outbound jobs that are neither
 * queued by the driver nor rejected are expanded into (container type, material, quantity)
 * entries, which are grouped by container type and material and summed. Each group's material is
 * looked up first among materials carried by the jobs, then in the optional material list, and its
 * container type description in the optional type list. Failed lookups give empty text, and the
 * result is sorted by container type text, then waste type.
 */
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;

namespace SYNOLIO.Mobile.GarvoTra.Client.ContainerPickList
{
    public static class ContainerPickListHelper
    {
        /// <summary>
        /// Distinct materials carried by the jobs, keeping the first occurrence of each MaterialId;
        /// null jobs, lists and entries are skipped, and the query runs again each time it is
        /// enumerated.
        /// </summary>
        public static IEnumerable<MaterialEntity> GetMaterials(IEnumerable<RouteJobEntity> jobs)
        {
            if (jobs == null)
            {
                return Enumerable.Empty<MaterialEntity>();
            }

            return jobs
                .Where(j => j != null && j.Materials != null)
                .SelectMany(j => j.Materials)
                .Where(m => m != null)
                .GroupBy(m => m.MaterialId)
                .Select(g => g.First());
        }

        // Returns aggregated list used by the page to display containers to load per container type and material
        public static IList<ContainerPickListItem> CreateContainerPickList(IEnumerable<RouteJobEntity> jobs, IEnumerable<MaterialEntity> materials = null, IEnumerable<ContainerTypeEntity> containerTypes = null)
        {
            if (jobs == null)
            {
                return new List<ContainerPickListItem>();
            }

            // Materialized once because it is enumerated twice, for the material index and for the
            // container entries.
            var relevantJobs = jobs.Where(CanBeIncludedInContainerPickList).ToList();

            // Build fast lookups
            var localMaterials = CreateMaterialIndex(materials);
            var newMaterials = CreateNewMaterialIndex(relevantJobs);

            // Duplicate ids keep the first entry; with no container types passed, every
            // ContainerType text is empty.
            var containerTypesById = containerTypes != null
                ? containerTypes.Where(ct => ct != null).GroupBy(ct => ct.ContainerTypeId).ToDictionary(g => g.Key, g => g.First())
                : null;

            // Flatten container-work / container-type entries per job and aggregate by (ContainerTypeId, MaterialId)
            var flattened = relevantJobs
                .SelectMany(job => GetContainersToLoad(job))
                .GroupBy(c => new { c.ContainerTypeId, c.MaterialId })
                .Select(g =>
                {
                    // A null MaterialId gives no material, so WasteType is empty and the color is
                    // normalized from null.
                    var material = ResolveMaterial(newMaterials, localMaterials, g.Key.MaterialId);
                    // Example: a job planned for 2 with two inbound work items of type 5 and
                    // material 3, plus a job planned for 0 whose first container type is 5 and
                    // material is 3, sum to 2+2+1 = 5.
                    return new ContainerPickListItem
                    {
                        ContainerType = LookupContainerTypeDescription(containerTypesById, g.Key.ContainerTypeId),
                        WasteType = material?.Description ?? string.Empty,
                        MaterialId = g.Key.MaterialId,
                        Color = ColorHelper.NormalizeColor(material?.Color),
                        Quantity = g.Sum(x => x.Quantity.GetValueOrDefault(1))
                    };
                })
                .OrderBy(r => r.ContainerType)
                .ThenBy(r => r.WasteType)
                .ToList();

            return flattened;
        }

        /// <summary>
        /// Null input yields an empty index; duplicate ids keep the first material.
        /// </summary>
        private static Dictionary<int, MaterialEntity> CreateMaterialIndex(IEnumerable<MaterialEntity> materials)
        {
            return (materials ?? Enumerable.Empty<MaterialEntity>())
                .Where(m => m != null)
                .GroupBy(m => m.MaterialId)
                .ToDictionary(g => g.Key, g => g.First());
        }

        /// <summary>
        /// Same indexing as CreateMaterialIndex but over materials attached to the filtered jobs,
        /// which ResolveMaterial checks first.
        /// </summary>
        private static Dictionary<int, MaterialEntity> CreateNewMaterialIndex(IEnumerable<RouteJobEntity> jobs)
        {
            return jobs
                .Where(j => j != null && j.Materials != null)
                .SelectMany(j => j.Materials)
                .Where(m => m != null)
                .GroupBy(m => m.MaterialId)
                .ToDictionary(g => g.Key, g => g.First());
        }

        // Prefer new-format materials first, then fall back to all local materials.
        private static MaterialEntity ResolveMaterial(Dictionary<int, MaterialEntity> newMaterials, Dictionary<int, MaterialEntity> localMaterials, int? materialId)
        {
            if (!materialId.HasValue)
            {
                return null;
            }

            if (newMaterials != null && newMaterials.TryGetValue(materialId.Value, out var material))
            {
                return material;
            }

            if (localMaterials != null && localMaterials.TryGetValue(materialId.Value, out var localMaterial))
            {
                return localMaterial;
            }

            return null;
        }

        // For a given job produce one or more (ContainerTypeId, MaterialId, quantity) tuples.
        private static List<(int? ContainerTypeId, int? MaterialId, int? Quantity)> GetContainersToLoad(RouteJobEntity job)
        {
            var list = new List<(int? ContainerTypeId, int? MaterialId, int? Quantity)>();

            // A non-positive planned quantity counts as one container; every entry from this job
            // gets the same quantity.
            int? defaultQty = job.PlannedQuantity > 0 ? (int)job.PlannedQuantity : 1;

            // Only inbound container work counts; each such item adds its own entry, falling back
            // to the job's material when the item has none.
            var inboundContainerWork = job.ContainerWorkItems?.Where(cwi => cwi != null && cwi.WorkType == ContainerWorkEntity.ContainerWorkType.Inbound).ToList();
            if (inboundContainerWork != null && inboundContainerWork.Count > 0)
            {
                foreach (var cwi in inboundContainerWork)
                {
                    list.Add((cwi.ContainerTypeId, cwi.MaterialId ?? job.MaterialId, defaultQty));
                }
            }
            else
            {
                // Without inbound work, one entry uses the job's first container type, or null if
                // it lists none.
                list.Add((job.ContainerTypes?.FirstOrDefault()?.ContainerTypeId, job.MaterialId, defaultQty));
            }

            return list;
        }

        private static string LookupContainerTypeDescription(Dictionary<int, ContainerTypeEntity> containerTypesById, int? containerTypeId)
        {
            if (containerTypesById == null || !containerTypeId.HasValue)
            {
                return string.Empty;
            }

            if (!containerTypesById.TryGetValue(containerTypeId.Value, out var ct))
            {
                return string.Empty;
            }

            return ct.Description ?? string.Empty;
        }

        /// <summary>
        /// Keeps Out and ConOut jobs with no driver queue timestamp and no reject reason; it reads
        /// the job directly, so the sequence is expected to hold no null jobs.
        /// </summary>
        private static bool CanBeIncludedInContainerPickList(RouteJobEntity job)
        {
            return (job.JobType == JobType.Out || job.JobType == JobType.ConOut) 
                && job.QueuedByDriverTimestamp == null 
                && job.RejectReasonId == null;
        }
    }

    // DTO used by the list to display aggregated information
    public class ContainerPickListItem
    {
        public string ContainerType { get; set; }
        public string WasteType { get; set; }
        public int? MaterialId { get; set; }
        public string Color { get; set; }
        public int Quantity { get; set; }
    }
}
