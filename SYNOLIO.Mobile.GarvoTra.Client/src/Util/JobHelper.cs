/*
 * Fills a job's display descriptions for its action, container type and material from their ids,
 * using the lookup helpers and the given broadcaster.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Util
{
    public static class JobHelper
    {
        /// <summary>
        /// Overwrites the three description fields in place on the passed job.
        /// </summary>
        public static void RefreshJobDetails(IBroadcaster broadcaster, JobEntity job)
        {
            job.ActionDescription = EntityListHelper.GetListableEntityDescription<ActionEntity>(broadcaster, job.ActionId);
            job.ContainerTypeDescription = EntityListHelper.GetListableEntityDescription<ContainerTypeEntity>(broadcaster, job.ContainerTypeId);
            job.MaterialDescription = MaterialHelper.GetMaterialDescription(broadcaster, job.MaterialId);
        }
    }
}
