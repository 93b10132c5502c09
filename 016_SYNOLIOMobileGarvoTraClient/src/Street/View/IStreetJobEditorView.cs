using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Persistance;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Mapping;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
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
