/*
 * Extends the job editor view contract for street jobs. The controller supplies materials,
 * no-weight reasons, payment types and service agreement prices, sets the chosen material, reason
 * and disposal site, reads back the selected prices, and sets whether job submission is available.
 */
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Street.View
{
    public interface IStreetJobEditorView : IJobEditorView
    {
        Action SubmitJobs { get; set; }
        void SetSelectedMaterial(MaterialEntity material);
        void SetSelectedNoWeightReason(ReasonEntity reason);
        void SetDisposalSite(DisposalSupplierSiteEntity disposalSite);
        IList<ServiceAgreementPriceEntity> GetSelectedOrderServiceAgreementPrices();
        void SetOrderServiceAgreementPrices(IList<ServiceAgreementPriceEntity> serviceAgreementPrices);
        void SetSubmitJobsVisibility(bool submitJobsEnabled);
        void SetMaterials(IList<MaterialEntity> materials);
        void SetNoWeightReasons(IList<ReasonEntity> reasons);
        void SetPaymentTypes(IList<PaymentTypeEntity> paymentTypes);
    }
}
