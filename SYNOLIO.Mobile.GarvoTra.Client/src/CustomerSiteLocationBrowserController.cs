/*
 * Lets the user find a customer site by text and by distance from the vehicle, shows the results
 * both as a list and on a map, and lets the user pick one. While the screen is active, the vehicle
 * location is tracked through LocationManager, and a known location turns searches into a radius
 * search sorted by distance. Every search broadcasts a request for all customer sites, then
 * filters and scores them in the callback. OnDeactivated copies the view's criteria, radius,
 * selection and units flag into private properties, and OnActivated writes them back. When
 * IsStartNewOrder is set, submitting opens OrderController with the chosen site.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Broadcast;
using SYNOLIO.Location.Geography;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Location;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request.Location;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public class CustomerSiteLocationBrowserController
        : GarvoTraBaseController<ICustomerSiteLocationBrowserView>
    {
        /// <summary>
        /// The latest fix from LocationManager, or null. OnSearch uses it to choose between a
        /// text-only search and a radius search.
        /// </summary>
        private SYNOLIO.Mobile.Client.Request.Location.Location vehicleLocation;

        public bool IsStartNewOrder { get; set; }

        private bool _IsUnitsDisplayedInImperial { get; set; }
        private string _SearchCriteria { get; set; }
        private double _SearchProximity { get; set; }
        private CustomerSiteLocationEntity _SelectedSite { get; set; }
        /// <summary>
        /// The last results from a search callback. They are never read back from the view, only
        /// pushed to it again on activation.
        /// </summary>
        private IList<CustomerSiteLocationEntity> _ListSearchResults { get; set; }

        public CustomerSiteLocationBrowserController(IBroadcastController broadcastController, IToaster toaster)
            : base(broadcastController, toaster)
        {
            // Radius and units start from configuration. Each deactivation replaces them with the
            // view's current values.
            _SearchProximity = GarvoTraConfigurationCollection.Instance.DefaultAddressBookSearchProximityRadius;
            _IsUnitsDisplayedInImperial = GarvoTraConfigurationCollection.Instance.IsUnitsDisplayedAsImperial;
        }

        protected override void OnInitialised(object sender, EventArgs e)
        {
            base.OnInitialised(sender, e);
            if (IsStartNewOrder)
            {
                View.SetSubmitLabel(strings.CreateOrder_Label);
            }
            View.InitialiseMap(GarvoTraConfigurationCollection.Instance.MapHostUrl, GarvoTraConfigurationCollection.Instance.InitialZoom, GarvoTraConfigurationCollection.Instance.DefaultCentre, GarvoTraConfigurationCollection.Instance.MapDebuggingPort);
        }

        /// <summary>
        /// A null location removes the vehicle from the map and makes the next search text-only.
        /// </summary>
        private void LocationUpdated(SYNOLIO.Mobile.Client.Request.Location.Location location)
        {
            vehicleLocation = location;
            if (vehicleLocation is null)
            {
                View.SetMapVehicleLocation(null);
            }
            else
            {
                View.SetMapVehicleLocation(new Position(vehicleLocation.Latitude, vehicleLocation.Longitude));
            }
        }

        public override void AttachView(ICustomerSiteLocationBrowserView viewType)
        {
            viewType.Search += OnSearch;
            viewType.SubmitSelection += OnSubmitSelection;
            viewType.Cancel += OnCancel;
            viewType.ToggleUnitsInImperial += OnToggleUnitsInImperial;
        }

        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);

            LocationManager.LocationUpdated += LocationUpdated;

            View.SetDisplayUnitsInImperial(_IsUnitsDisplayedInImperial);
            View.SetSearchCriteria(_SearchCriteria);
            View.SetSearchProximity(_SearchProximity);
            View.SetListSearchResults(_ListSearchResults);
            View.SetMapSearchResults(_ListSearchResults);
            View.SetSelectedCustomerSite(_SelectedSite);
            // The label is set both at initialisation and on every activation.
            if (IsStartNewOrder)
            {
                View.SetSubmitLabel(strings.CreateOrder_Label);
            }
        }

        protected override void OnDeactivated(object sender, EventArgs e)
        {
            base.OnDeactivated(sender, e);

            LocationManager.LocationUpdated -= LocationUpdated;

            // The view state is read back here so that OnActivated can restore it.
            _SearchCriteria = View.GetSearchCriteria();
            _SearchProximity = View.GetSearchProximity();
            _SelectedSite = View.GetSelectedCustomerSite();
            _IsUnitsDisplayedInImperial = View.GetDisplayUnitsInImperial();
        }

        private void OnSearch()
        {
            Action<IList<CustomerSiteLocationEntity>> callback = listResults =>
            {
                _ListSearchResults = listResults;
                View.SetListSearchResults(listResults);
                View.SetMapSearchResults(listResults);
            };

            string searchCriteria = View.GetSearchCriteria();

            // Without a vehicle location no radius is applied, and search text becomes mandatory.
            if (vehicleLocation is null)
            {
                doSearchWithoutLocation(searchCriteria, callback);
            }
            else
            {
                double searchProximityRadiusMetres = View.GetSearchProximity();

                getSearchResultsWithinArea(searchCriteria, vehicleLocation, searchProximityRadiusMetres, callback);
            }
        }

        private void OnSubmitSelection()
        {
            CustomerSiteLocationEntity selectedCustomerSite = View.GetSelectedCustomerSite();
            if (selectedCustomerSite is null)
            {
                // When nothing is selected, a dialog is shown and no navigation happens.
                Broadcast(new ShowMessageDialogMessage(this, strings.Invalid, strings.PleaseSelectCustomerSite));
                return;
            }

            // Only a start-new-order session navigates; otherwise a valid selection does nothing
            // here. The site is passed under the key "CustomerSite".
            if (IsStartNewOrder)
            {
                Dictionary<string, object> customerSiteParameter = new Dictionary<string, object> { { "CustomerSite", selectedCustomerSite } };
                Broadcast(new ShowControllerMessage(this, typeof(OrderController), customerSiteParameter, true));
            }
        }

        private void OnCancel()
        {
            Close();
        }

        private void OnToggleUnitsInImperial()
        {
            bool _IsDisplayingUnitsAsImperial = View.GetDisplayUnitsInImperial();
            _IsUnitsDisplayedInImperial = _IsDisplayingUnitsAsImperial;
            // Distances are computed with the units flag, so the search is rerun to recalculate
            // them in the new units.
            OnSearch();
        }

        private void doSearchWithoutLocation(string criteria,
            Action<IList<CustomerSiteLocationEntity>> callback)
        {
            // With no location, blank text would return every site, so the user is asked for
            // search terms instead.
            if (string.IsNullOrWhiteSpace(criteria))
            {
                Broadcast(new ShowMessageDialogMessage(this,
                    strings.InsufficientInformation,
                    strings.GPSLocationUnavailableSearchTermsRequired));
                return;
            }

            getSearchResults(criteria, callback);
        }

        private void getSearchResultsWithinArea(string criteria, SYNOLIO.Mobile.Client.Request.Location.Location location, double proximity,
            Action<IList<CustomerSiteLocationEntity>> callback)
        {
            getSearchResults(criteria, relevantSites =>
                {
                    List<CustomerSiteLocationEntity> searchResults = new List<CustomerSiteLocationEntity>();
                    foreach (CustomerSiteLocationEntity customerSite in relevantSites)
                    {
                        // The distance is stored on the entity and compared with proximity as is.
                        // The radius from the view must therefore be in the same units that
                        // GetDistance returns for the given imperial flag.
                        customerSite.DistanceFromSource = LocationHelper.GetDistance(location.Latitude, location.Longitude,
                            customerSite.Latitude, customerSite.Longitude, View.GetDisplayUnitsInImperial());
                        if (customerSite.DistanceFromSource <= proximity)
                        {
                            searchResults.Add(customerSite);
                        }
                    }

                    // OrderBy is stable, so sites at equal distance keep their relevance order.
                    // With blank criteria, this yields every site with valid coordinates inside
                    // the radius, nearest first.
                    callback(searchResults.OrderBy(s => s.DistanceFromSource).ToList());
                }
            );
        }

        private void getSearchResults(string criteria, Action<IList<CustomerSiteLocationEntity>> callback)
        {
            // A null callback is rejected with an ArgumentException before any broadcast is sent.
            if (callback is null)
            {
                throw new ArgumentException("callback cannot be null for correct operation", "callback");
            }

            Broadcast(new GetAllEntitiesMessage<CustomerSiteLocationEntity>(true, allSites =>
                {
                    // Sites without valid coordinates are dropped from every search, with or
                    // without text.
                    allSites = allSites
                        .Where(s => s.HasValidCoordinates)
                        .ToList();

                    // Blank criteria skip scoring and return all remaining sites unsorted, with
                    // RelevancyScore left unchanged.
                    if (string.IsNullOrWhiteSpace(criteria))
                    {
                        callback(allSites);
                        return;
                    }

                    criteria = criteria.ToLower();
                    List<CustomerSiteLocationEntity> relevantSites = new List<CustomerSiteLocationEntity>();
                    foreach (CustomerSiteLocationEntity customerSite in allSites)
                    {
                        // The score is stored on the entity, so it is reset before each site is
                        // scored.
                        customerSite.RelevancyScore = 0;

                        // Each space-separated term adds one point for every field that contains
                        // it, ignoring case. For criteria "high st", a site whose address contains
                        // both terms and whose site name contains "high" scores 3: two for the
                        // address and one for the site name.
                        foreach (string criterion in criteria.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            if (customerSite.AddressAsOneLine.ToLower().Contains(criterion))
                            {
                                customerSite.RelevancyScore += 1;
                            }

                            if (customerSite.CustomerName.ToLower().Contains(criterion))
                            {
                                customerSite.RelevancyScore += 1;
                            }

                            if (customerSite.SiteName.ToLower().Contains(criterion))
                            {
                                customerSite.RelevancyScore += 1;
                            }
                        }

                        // Sites that match no term at all are left out.
                        if (customerSite.RelevancyScore > 0)
                        {
                            relevantSites.Add(customerSite);
                        }
                    }

                    // Sites are ordered highest score first. OrderByDescending is stable, so ties
                    // keep the order in which the sites arrived.
                    callback(relevantSites.OrderByDescending(r => r.RelevancyScore).ToList());
                }, null
            ));
        }
    }
}
