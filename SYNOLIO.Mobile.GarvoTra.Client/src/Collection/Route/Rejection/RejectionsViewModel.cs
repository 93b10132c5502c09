/*
 * Holds the reject reasons offered for one reason category and resolves a reason id to an entity.
 * Call SetAllowedRejectReasons before RefreshRejectReasonsAsync, because the allowed ids are
 * applied while reasons are fetched; after a refresh, lookups read RejectionReasons and
 * DefaultRejectReason.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity;
using GalaSoft.MvvmLight;
namespace SYNOLIO.Mobile.GarvoTra.Client.Collection.Route.Rejection;

public class RejectionsViewModel : ViewModelBase
{
	private readonly ReasonCategoryEnum reasonCategory;
	private readonly IReasonsProvider reasonsProvider;

	/// <summary>
	/// An empty set means no filtering, so every reason from the provider is kept.
	/// </summary>
	private ICollection<int> allowedRejectReasons = new int[] { };

	public RejectionsViewModel(IReasonsProvider reasonsProvider, ReasonCategoryEnum reasonCategory)
	{
		this.reasonCategory = reasonCategory;
		this.reasonsProvider = reasonsProvider;
	}

	public SmartCollection<ReasonEntity> RejectionReasons { get; } = new();
	public ReasonEntity DefaultRejectReason { get; private set; }

	public RejectionsViewModel SetAllowedRejectReasons(ICollection<int> allowedRejectReasons)
	{
		this.allowedRejectReasons = allowedRejectReasons ?? new int[] { };
		return this;
	}

	public async Task RefreshRejectReasonsAsync(int companyOutletId = 0)
	{
		var rejectionReasons = await RetrieveReasonsAsync(companyOutletId);
		RejectionReasons.Reset(rejectionReasons);

		// The first reason marked as default wins; if none is, the default is null and lookups use
		// the fallback.
		DefaultRejectReason = rejectionReasons.FirstOrDefault(r => r.IsDefault);
	}

	public bool HasRejectReasonOfId(int? rejectReasonId)
	{
		if (!rejectReasonId.HasValue)
		{
			return false;
		}

		return RejectionReasons.Any(r => r.ReasonId == rejectReasonId);
	}

	public ReasonEntity GetByIdOrDefault(int? reasonId)
	{
		if (!reasonId.HasValue)
		{
			return GetDefaultOrFallback();
		}

		var requestedReason = RejectionReasons.FirstOrDefault(r => r.ReasonId == reasonId);

		// An id that is not in the list gives the blank fallback, not the default reason; only a
		// null id goes to the default. For example, a missing id 7 returns a new empty
		// ReasonEntity even when a default exists.
		return requestedReason ?? GetFallback();
	}

	public ReasonEntity GetDefaultOrFallback()
	{
		return DefaultRejectReason ?? GetFallback();
	}

	private async Task<IReadOnlyCollection<ReasonEntity>> RetrieveReasonsAsync(int companyOutletId = 0)
	{
		var allReasons = await reasonsProvider.GetReasonsAsync(reasonCategory, companyOutletId);

		if (allowedRejectReasons.Any())
		{
			return allReasons
				.Where(x => allowedRejectReasons.Contains(x.ReasonId))
				.ToArray();
		}

		return allReasons;
	}

	private ReasonEntity GetFallback()
	{
		// A new empty entity on each call, so callers never receive null.
		return new ReasonEntity();
	}
}
