using SYNOLIO.Mobile.GarvoTra.Entity;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SYNOLIO.Mobile.GarvoTra.Client.Util
{
    /// <summary>
    /// Supplies reason lists by category.
    /// </summary>
    public interface IReasonsProvider
    {
        /// <summary>
        /// Provides a read only collection of reasons for the given category
        /// </summary>
        Task<IReadOnlyCollection<ReasonEntity>> GetReasonsAsync(ReasonCategoryEnum reasonCategory, int outletId =0);
    }
}
