/*
 * Order entry form for a customer site. Changing the service agreement or the service fires a
 * callback with no argument, so handlers read the selection back through the getters. The setters
 * for agreements, services and job prices let those lists be refilled. Save reads the process-from
 * date, notes, agreement, service and selected job prices the same way.
 */
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IOrderView : IView
    {
        Action ServiceAgreementChanged { get; set; }
        Action ServiceChanged { get; set; }
        Action Save { get; set; }
        Action Cancel { get; set; }
        void SetCustomerSite(CustomerSiteLocationEntity customerSite);
        void SetProcessFrom(DateTime? processFrom);
        void SetSelectedServiceAgreement(ServiceAgreementEntity selectedServiceAgreement);
        void SetSelectedService(ServiceEntity selectedService);
        void SetSelectedJobPrices(IList<ServiceAgreementPriceEntity> selectedJobPrices);
        void SetNotes(string notes);
        DateTime? GetProcessFrom();
        string GetNotes();
        ServiceAgreementEntity GetSelectedServiceAgreement();
        ServiceEntity GetSelectedService();
        IList<ServiceAgreementPriceEntity> GetSelectedJobPrices();
        void SetServiceAgreements(IList<ServiceAgreementEntity> serviceAgreements);
        void SetServices(IList<ServiceEntity> services);
        void SetJobPrices(IList<ServiceAgreementPriceEntity> jobPrices);
    }
}
