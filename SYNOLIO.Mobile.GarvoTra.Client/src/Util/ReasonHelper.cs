/*
 * Returns reason entities that match a reason category, are not deleted and, when outletId is
 * above zero, are linked to that outlet. Results are ordered by Priority, then Description. The
 * same filter comes in three forms: a static callback form over a broadcaster, a static task that
 * reads the entity manager on the thread pool, and an instance method over an async broadcaster
 * used through IReasonsProvider. The static forms treat ReasonCategoryEnum.None as no filter at
 * all, while the instance method matches None like any other category.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Util
{
    public class ReasonHelper(IAsyncBroadcaster broadcaster) : IReasonsProvider
    {
        private readonly IAsyncBroadcaster broadcaster = broadcaster;

        [Obsolete($"Use of the static method is discouraged. Move on to {nameof(GetReasonsAsync)} instead.")]
        public static void GetReasons(IBroadcaster broadcaster, ReasonCategoryEnum reasonCategory, int outletId, System.Action<IList<ReasonEntity>> callback)
        {
            var reasonsToReturn = new List<ReasonEntity>();

            broadcaster.Broadcast(new GetAllEntitiesMessage<ReasonEntity>(reasons =>
            {
                if (reasons != null && reasons.Count > 0)
                {
                    // With None, no category, deleted-flag or outlet filter applies, and every
                    // reason is returned, sorted.
                    if (reasonCategory != ReasonCategoryEnum.None)
                    {
                        // An outletId of zero or less skips the outlet filter.
                        if (outletId > 0)
                        {
                            reasonsToReturn = reasons.Where(x => x.ReasonCategories.Contains(reasonCategory) && !x.IsDeleted && x.LinkedCompanyOutletIds.Contains(outletId)).ToList();
                        }
                        else
                        {
                            reasonsToReturn = reasons.Where(x => x.ReasonCategories.Contains(reasonCategory) && !x.IsDeleted).ToList();
                        }

                        if (reasonsToReturn != null && reasonsToReturn.Count > 0)
                        {
                            reasonsToReturn = reasonsToReturn.OrderBy(r => r.Priority).ThenBy(r => r.Description).ToList();
                        }
                    }
                    else
                    {
                        reasonsToReturn = reasons.OrderBy(r => r.Priority).ThenBy(r => r.Description).ToList();
                    }
                }
            }));

            // Called after Broadcast returns with whatever reasonsToReturn holds then; a null or
            // empty result yields an empty list.
            callback.Invoke(reasonsToReturn);
        }

        /// <summary>
        /// Passes outletId 0, so no outlet filter is applied.
        /// </summary>
        public static void GetReasons(IBroadcaster broadcaster, ReasonCategoryEnum reasonCategory, System.Action<IList<ReasonEntity>> setMiscTimeSinkReasons) => GetReasons(broadcaster, reasonCategory, 0, setMiscTimeSinkReasons);

        public static Task<List<ReasonEntity>> GetReasonsAsync(IMobileEntityManager entityManager, ReasonCategoryEnum reasonCategory, int outletId)
        {
            // GetAll and the filtering run inside Task.Run, off the caller's thread.
            return Task.Run(() => {
                var reasonsList = new List<ReasonEntity>();
                IList<ReasonEntity> reasons = entityManager.GetAll<ReasonEntity>();
                if (reasons != null && reasons.Count > 0) {
                    if (reasonCategory != ReasonCategoryEnum.None) {
                        if (outletId > 0) {
                            reasonsList = reasons.Where(x => x.ReasonCategories.Contains(reasonCategory) && !x.IsDeleted && x.LinkedCompanyOutletIds.Contains(outletId)).ToList();
                        } else {
                            reasonsList = reasons.Where(x => x.ReasonCategories.Contains(reasonCategory) && !x.IsDeleted).ToList();
                        }

                        if (reasonsList.Count > 0) {
                            reasonsList = reasonsList.OrderBy(r => r.Priority).ThenBy(r => r.Description).ToList();
                        }
                    } else {
                        reasonsList = reasons.OrderBy(r => r.Priority).ThenBy(r => r.Description).ToList();
                    }
                }

                return reasonsList;
            });
        }

        public async Task<IReadOnlyCollection<ReasonEntity>> GetReasonsAsync(ReasonCategoryEnum reasonCategory, int outletId = 0)
        {
            // A null broadcast result becomes an empty list, so the method returns an empty array
            // instead of failing.
            IList<ReasonEntity> reasons = await this.broadcaster.BroadcastAsync(new GetAllEntitiesMessage<ReasonEntity>()) ?? [];
            // There is no None branch here: None is matched against each reason's categories like
            // any other value.
            return
                outletId > 0
                    ? reasons
                        .Where(x => x.ReasonCategories.Contains(reasonCategory) && !x.IsDeleted && x.LinkedCompanyOutletIds.Contains(outletId))
                        .OrderBy(x => x.Priority)
                        .ThenBy(x => x.Description)
                        .ToArray()
                    : reasons
                        .Where(x => x.ReasonCategories.Contains(reasonCategory) && !x.IsDeleted)
                        .OrderBy(x => x.Priority)
                        .ThenBy(x => x.Description)
                        .ToArray();
        }
    }
}
