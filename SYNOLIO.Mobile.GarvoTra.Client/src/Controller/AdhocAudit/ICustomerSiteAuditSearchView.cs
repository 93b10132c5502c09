/*
 * Search screen of an ad hoc audit with switchable layouts, toggled by a hook and set through
 * SetLayout. The caller pushes search criteria, cached searches, streets, results, the selected
 * site and search type, and the vehicle position on the map. It reads the criteria and the
 * selected site back. The view raises hooks for searching, opening a result, choosing a street,
 * changing search type, clearing local audit data and cancelling. InitialiseMap takes a host URL,
 * an initial zoom, a default centre and a debugging port.
 */
using SYNOLIO.Location.Geography;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Client.AdhocSearch;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity.Adhoc;

namespace SYNOLIO.Mobile.GarvoTra.Client.Controller.AdhocAudit
{
    public interface ICustomerSiteAuditSearchView : IView
    {
        Action<bool> Search { get; set; }
        Action<CustomerSiteAuditEntity> OpenSiteFromSearchResult { get; set; }
        Action Cancel { get; set; }
        Action<string> SelectStreet { get; set; }
        Action ClearLocalAuditData { get; set; }
        Action ToggleLayout { get; set; }
        Action<CustomerSiteAuditSearchTypeEnum> OnSelectedSearchTypeChanged { get; set; }
        void InitialiseMap(string hostUrl, int initialZoom, string defaultCentre, int debuggingPort);
        void SetCachedSearches(List<CachedSearch> cachedSearches);
        void SetSearchCriteria(CustomerSiteAuditSearchCriteria searchCriteria);
        void SetListSearchResults(IList<CustomerSiteAuditEntity> listSearchResults);
        void SetSelectedCustomerSite(CustomerSiteAuditEntity selectedSite);
        void SetSelectedStreet(string street);
        void SetStreets(List<string> streets);
        void SetLayout(CustomerSiteAuditSearchViewLayoutGroupEnum customerSiteAuditSearchViewLayoutGroupEnum);
        void SetSelectedSearchType(CustomerSiteAuditSearchTypeEnum searchType);
        CustomerSiteAuditSearchCriteria GetSearchCriteria();
        CustomerSiteAuditEntity GetSelectedCustomerSite();
        void SetMapVehicleLocation(Position vehicleLocation);
        void InitiateSearchingUI();
        void CompleteSearchingUI();
    }
}
