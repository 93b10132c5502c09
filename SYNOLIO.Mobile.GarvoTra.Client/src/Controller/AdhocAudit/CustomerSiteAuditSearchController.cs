/*
 * Searches customer site audit records by customer text, tag, serial number, GPS radius or street,
 * optionally asking the server first and then filtering the locally stored entities. On activation
 * it subscribes to location updates, restores cached search terms and the last criteria, and, when
 * an ARM-type (SerialUpTo6000) or TSL Bluetooth reader is configured, rebuilds the reader and
 * starts a background thread that checks the connection every ten seconds and reconnects when it
 * is down. Tag reads from the reader callback or the tag read helper go through OnSetTagView into
 * the view's criteria, and reader reads also start a search. DoSearch runs on its own below-normal
 * thread, optionally sends the serialised criteria to the server, then LocalSearch filters,
 * updates streets, caches the term and refreshes the view. Deactivation stops the poll thread,
 * disconnects Bluetooth, saves the criteria and selected site so the next activation can restore
 * them, and unhooks the handlers.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.GPSMatching;
using SYNOLIO.Mobile;
using SYNOLIO.Mobile.GarvoTra.Client.AdhocSearch;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity.Adhoc;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Bluetooth;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.GPS;
using SYNOLIO.Mobile.Client.RFID;
using SYNOLIO.Mobile.Client.RFID.ArmReader;
using SYNOLIO.Mobile.Client.RFID.HIDReader;
using SYNOLIO.Mobile.Client.RFID.TSLReader;
using SYNOLIO.Mobile.Entity.Mapping;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace SYNOLIO.Mobile.GarvoTra.Client.Controller.AdhocAudit
{
    public class CustomerSiteAuditSearchController : GarvoTraBaseController<ICustomerSiteAuditSearchView>
    {
        /// <summary>
        /// Orders two sequences element by element with the default comparer, as in a dictionary
        /// sort. The first unequal pair decides the result, and when one sequence is a prefix of
        /// the other the shorter one sorts first. Street searches use it to give house numbers a
        /// natural order.
        /// </summary>
        private class EnumerableComparer<T> : IComparer<IEnumerable<T>>
        {
            private readonly IComparer<T> comp;

            public EnumerableComparer()
            {
                comp = Comparer<T>.Default;
            }

            /// <summary>
            /// Worked example with split house numbers: "9" gives ["",9,""] and "10" gives
            /// ["",10,""]. The first elements are equal, then 9 &lt; 10, so 9 sorts before 10 and
            /// not after it as plain text would. Likewise "12" gives ["",12,""] and "12A" gives
            /// ["",12,"A"]. The third elements compare "" &lt; "A", so 12 comes before 12A.
            /// </summary>
            public int Compare(IEnumerable<T> x, IEnumerable<T> y)
            {
                using (var a = x.GetEnumerator())
                {
                    using (var b = y.GetEnumerator())
                    {
                        while (true)
                        {
                            bool moveNextX = a.MoveNext();
                            bool moveNextY = b.MoveNext();
                            // Both sequences ran out together after equal elements, so they are
                            // equal. Sequences that are both empty also end here and return 0.
                            if (!(moveNextX || moveNextY))
                            {
                                return 0;
                            }

                            // x ended first, so x is a proper prefix of y and sorts before it.
                            if (!moveNextX)
                            {
                                return -1;
                            }

                            if (!moveNextY)
                            {
                                return 1;
                            }

                            int val = comp.Compare(a.Current, b.Current);
                            if (val != 0)
                            {
                                return val;
                            }
                        }
                    }
                }
            }
        }

        private readonly ITagReadHelper tagReadHelper;
        private readonly ISettingsService settingsService;
        private AdhocSearchHelper adhocSearchHelper;
        private SYNOLIO.Mobile.Client.Request.Location.Location vehicleLocation;

        private IRFIDReader _rfidReader;
        private HIDReader hidReader;
        /// <summary>
        /// Volatile because the polling thread reads it while the activation and deactivation code
        /// on other threads writes it.
        /// </summary>
        private volatile bool _killBluetoothConnectionThread;
        /// <summary>
        /// Holds the current polling thread. A loop whose own thread is no longer stored here
        /// exits, so an older loop stops after a restart even though its stop flag was reset.
        /// </summary>
        private volatile Thread _bluetoothConnectionThread;
        /// <summary>
        /// The time and value of the previous RFID read, used to detect a different tag scanned
        /// within 700 ms of the last one.
        /// </summary>
        private DateTime _lastTagDate = DateTime.MinValue;
        private string _lastTag;

        //Track whether error dialog due to multiple tags has been displayed
        private bool _multipleTagErrorDialogVisible;
        private string lastSelectedStreet;
        private CustomerSiteAuditSearchViewLayoutGroupEnum currentLayout;

        /// <summary>
        /// Turns one piece of a split house number into an int when it parses, otherwise keeps the
        /// original string. For example "12" becomes 12, while "B" and "" stay strings. Any parse
        /// exception falls back to the string.
        /// </summary>
        private readonly Func<string, object> convertToInt = delegate (string str)
        {
            try
            {
                return int.Parse(str);
            }
            catch
            {
                return str;
            }
        };

        /// <summary>
        /// Kept across deactivation so OnActivated can repeat the last search or restore the view.
        /// </summary>
        private CustomerSiteAuditSearchCriteria searchCriteria { get; set; }

        private List<CachedSearch> cachedSearches { get; set; }

        private double searchProximity { get; set; }

        private bool isUnitsDisplayedInImperial { get; set; }

        /// <summary>
        /// The search type last picked in the view. It may differ from the type stored in
        /// searchCriteria and is re-applied after a restore.
        /// </summary>
        private CustomerSiteAuditSearchTypeEnum? selectedSearchType { get; set; }

        private CustomerSiteAuditEntity selectedSite { get; set; }

        /// <summary>
        /// The last local search results. When no criteria exist, OnActivated redisplays them.
        /// </summary>
        private IList<CustomerSiteAuditEntity> listSearchResults { get; set; }

        /// <summary>
        /// Distinct street names gathered from every local search so far. Entries are added but
        /// never removed.
        /// </summary>
        private List<string> Streets { get; set; }

        public CustomerSiteAuditSearchController(IBroadcastController broadcastController, IToaster toaster, ITagReadHelper tagReadHelper, ISettingsService settingsService)
            : base(broadcastController, toaster)
        {
            
                // The proximity radius and the imperial-units setting are read once, when the
                // controller is constructed.
                searchProximity = GarvoTraConfigurationCollection.Instance.DefaultAddressBookSearchProximityRadius;
                isUnitsDisplayedInImperial = GarvoTraConfigurationCollection.Instance.IsUnitsDisplayedAsImperial;
                this.tagReadHelper = tagReadHelper;
                this.settingsService = settingsService;

        }

        /// <summary>
        /// Connects each view event to its handler. The Search event binds to the OnSearch overload
        /// that matches its delegate signature.
        /// </summary>
        public override void AttachView(ICustomerSiteAuditSearchView viewType)
        {
            viewType.Search += OnSearch;
            viewType.OpenSiteFromSearchResult += OnOpenSiteFromSearchResult;
            viewType.Cancel += OnCancel;
            viewType.SelectStreet += OnStreetSelected;
            viewType.ClearLocalAuditData += OnClearLocalAuditData;
            viewType.ToggleLayout += OnToggleLayout;
            viewType.OnSelectedSearchTypeChanged += OnSelectedSearchTypeChanged;
        }

        protected override void OnFirstActivated(object sender, EventArgs e)
        {
            base.OnFirstActivated(sender, e);
            // The reader is treated as in use only when a device name is configured and its type
            // is SerialUpTo6000 or TSL. HID and None are handled through the tag read helper
            // instead.
            bool isRfidReaderUsed = !string.IsNullOrEmpty(GarvoTraConfigurationCollection.Instance.BluetoothRFIDDevice) && (GarvoTraConfigurationCollection.Instance.BluetoothRFIDDeviceType == GarvoTraConfigurationCollection.BluetoothRFIDDeviceTypes.SerialUpTo6000 || GarvoTraConfigurationCollection.Instance.BluetoothRFIDDeviceType == GarvoTraConfigurationCollection.BluetoothRFIDDeviceTypes.TSL);
            if (isRfidReaderUsed)
            {
                // Requests Bluetooth to be enabled once, on first activation. The result is
                // ignored, and later activations rely on the connection poll to reconnect.
                Broadcast(new EnableBluetoothMessage(this, delegate (bool success)
                {
                }));
            }
        }

        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);
            // Matched by the unsubscribe in OnDeactivated, so repeated activations do not stack
            // handlers.
            LocationManager.LocationUpdated += LocationUpdated;
            this.View.InitialiseMap(GarvoTraConfigurationCollection.Instance.MapHostUrl, GarvoTraConfigurationCollection.Instance.InitialZoom, GarvoTraConfigurationCollection.Instance.DefaultCentre, GarvoTraConfigurationCollection.Instance.MapDebuggingPort);

            adhocSearchHelper = new AdhocSearchHelper(this, GarvoTraConfigurationCollection.Instance.AdhocSearchResultTimeoutHours);
            cachedSearches = adhocSearchHelper.LoadCachedSearchTerms();
            View.SetCachedSearches(cachedSearches);
            // Loads the last cached criteria only when at least one cached term exists. Otherwise
            // searchCriteria keeps whatever was saved at the last deactivation, which may be null.
            if (cachedSearches != null && cachedSearches.Count >= 1)
            {
                searchCriteria = adhocSearchHelper.LoadLastCachedSearchCriteria(cachedSearches);
            }

            View.SetSearchCriteria(searchCriteria);

            // If using ARM or TSL RFID reader
            bool isRfidReaderUsed = !string.IsNullOrEmpty(GarvoTraConfigurationCollection.Instance.BluetoothRFIDDevice) && (GarvoTraConfigurationCollection.Instance.BluetoothRFIDDeviceType == GarvoTraConfigurationCollection.BluetoothRFIDDeviceTypes.SerialUpTo6000 || GarvoTraConfigurationCollection.Instance.BluetoothRFIDDeviceType == GarvoTraConfigurationCollection.BluetoothRFIDDeviceTypes.TSL);
            if (isRfidReaderUsed)
            {
                // The old poll loop is stopped and the link dropped before the reader is rebuilt.
                // The 500 ms pause gives the disconnect time to be broadcast before the new reader
                // and poll thread start.
                KillBluetoothConnectionThread();
                KillBluetoothConnection();
                Thread.Sleep(500);
                InitRFIDReader();
                StartBluetoothConnectionThread();
            }

            // With restored criteria, the search is repeated locally (no server request), and the
            // user's chosen search type is re-applied once results arrive. Without criteria, the
            // previous results, site, street and street list are put back as they were.
            if (searchCriteria != null)
            {
                OnSearch(false, SetSelectedSearchType);
            }
            else
            {
                View.SetListSearchResults(listSearchResults);
                View.SetSelectedCustomerSite(selectedSite);
                View.SetSelectedStreet(lastSelectedStreet);
                View.SetStreets(Streets);

                SetSelectedSearchType();
            }

            // Without a Bluetooth reader, or with a HID reader, tags arrive through the tag read
            // helper. For HID, an HIDReader is also built so that tags can be reformatted with the
            // configured options.
            if (GarvoTraConfigurationCollection.Instance.BluetoothRFIDDeviceType == GarvoTraConfigurationCollection.BluetoothRFIDDeviceTypes.None)
            {
                tagReadHelper.TagRead += OnSetTagView;
            }
            else if (GarvoTraConfigurationCollection.Instance.BluetoothRFIDDeviceType == GarvoTraConfigurationCollection.BluetoothRFIDDeviceTypes.HID)
            {
                // The flag is false when settingsService is null or the feature is off.
                bool standardFormatFlag = settingsService?.IsFeatureEnabled("3") ?? false;
                hidReader = new HIDReader(standardFormatFlag, GarvoTraConfigurationCollection.Instance.ChangeFdxToBdeStandard, GarvoTraConfigurationCollection.Instance.StripLeading00, GarvoTraConfigurationCollection.Instance.ReverseNibbleOrder, GarvoTraConfigurationCollection.Instance.TruncateTagToLength, GarvoTraConfigurationCollection.Instance.ConvertTagToDecimal, GarvoTraConfigurationCollection.Instance.ChangeNibbleBitOrder);
                tagReadHelper.TagRead += OnSetTagView;
            }

            View.SetLayout(currentLayout);
        }

        /// <summary>
        /// Pushes the user's chosen search type into the view only when criteria exist, a choice
        /// was recorded, and it differs from the criteria's own type. In every other case it does
        /// nothing.
        /// </summary>
        private void SetSelectedSearchType()
        {
            if (searchCriteria != null && selectedSearchType.HasValue && searchCriteria.SearchType != selectedSearchType)
            {
                View.SetSelectedSearchType(selectedSearchType.Value);
            }
        }

        /// <summary>
        /// Copies a scanned tag into the view's criteria, but only while the Tag search type is
        /// selected; reads under any other type are ignored.
        /// </summary>
        private void OnSetTagView(object sender, string tag)
        {
            searchCriteria = View.GetSearchCriteria();
            if (searchCriteria.SearchType == CustomerSiteAuditSearchTypeEnum.Tag)
            {
                // On the HID path only Tag is set, reformatted for leading zeros, and SearchText
                // is left unchanged. Notifications show the tag before and after formatting.
                if (GarvoTraConfigurationCollection.Instance.BluetoothRFIDDeviceType == GarvoTraConfigurationCollection.BluetoothRFIDDeviceTypes.HID && hidReader != null)
                {
                    Broadcast(new NotificationMessage("Tag before format" + tag));
                    searchCriteria.Tag = hidReader.ReformatTagForLeadingZeros(tag);
                    Broadcast(new NotificationMessage("Tag after format" + searchCriteria.Tag));
                }
                else
                {
                    // Other paths use the raw tag for both the displayed text and the tag
                    // criterion.
                    searchCriteria.SearchText = tag;
                    searchCriteria.Tag = tag;
                }

                View.SetSearchCriteria(searchCriteria);
            }
        }

        protected override void OnDeactivated(object sender, EventArgs e)
        {
            // Only a stop flag is set here, so the poll loop may run until its current ten-second
            // sleep ends.
            KillBluetoothConnectionThread();
            KillBluetoothConnection();

            // The criteria and selected site are captured from the view so that the next
            // OnActivated can restore them.
            searchCriteria = View.GetSearchCriteria();
            selectedSite = View.GetSelectedCustomerSite();
            LocationManager.LocationUpdated -= LocationUpdated;
            tagReadHelper.TagRead -= OnSetTagView;

            base.OnDeactivated(sender, e);
        }

        /// <summary>
        /// Stores the latest fix for Location searches and moves the map marker. A null location
        /// clears the marker.
        /// </summary>
        private void LocationUpdated(SYNOLIO.Mobile.Client.Request.Location.Location location)
        {
            vehicleLocation = location;

            if (vehicleLocation == null)
            {
                View.SetMapVehicleLocation(null);
            }
            else
            {
                View.SetMapVehicleLocation(new SYNOLIO.Location.Geography.Position(vehicleLocation.Latitude, vehicleLocation.Longitude));
            }
        }

        /// <summary>
        /// Opens the detail controller and passes the chosen site under the key "CustomerSite".
        /// </summary>
        private void OnOpenSiteFromSearchResult(CustomerSiteAuditEntity customerSite)
        {
            IDictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary.Add("CustomerSite", customerSite);
            Broadcast(new ShowControllerMessage(this, typeof(CustomerSiteAuditDetailController), dictionary));
        }

        private void ClearResults()
        {
            View.SetListSearchResults(new List<CustomerSiteAuditEntity>());
        }

        /// <summary>
        /// Fills the type-specific fields of the criteria from SearchText and then starts DoSearch.
        /// Empty or null SearchText means no search at all. The optional action runs after the
        /// local results are shown.
        /// </summary>
        private void OnSearch(CustomerSiteAuditSearchCriteria searchCriteria, Action action = null)
        {
            if (!string.IsNullOrEmpty(searchCriteria.SearchText))
            {
                searchCriteria.AdhocSearchResultMaxResults = GarvoTraConfigurationCollection.Instance.AdhocSearchResultMaxResults;
                // A configured timeout of zero or less falls back to 30 seconds.
                searchCriteria.AdhocSearchResponseTimoutSeconds = ((GarvoTraConfigurationCollection.Instance.AdhocSearchResponseTimoutSeconds > 0) ? GarvoTraConfigurationCollection.Instance.AdhocSearchResponseTimoutSeconds : 30);
                switch (searchCriteria.SearchType)
                {
                    case CustomerSiteAuditSearchTypeEnum.Customer:
                        searchCriteria.CustomerDetails = searchCriteria.SearchText;
                        break;
                    case CustomerSiteAuditSearchTypeEnum.Tag:
                        // HID tags typed or scanned into the text box get the same leading-zero
                        // reformatting as HID reads in OnSetTagView.
                        if (GarvoTraConfigurationCollection.Instance.BluetoothRFIDDeviceType == GarvoTraConfigurationCollection.BluetoothRFIDDeviceTypes.HID && hidReader != null)
                        {
                            searchCriteria.Tag = hidReader.ReformatTagForLeadingZeros(searchCriteria.SearchText);
                        }
                        else
                        {
                            searchCriteria.Tag = searchCriteria.SearchText;
                        }

                        break;
                    case CustomerSiteAuditSearchTypeEnum.Serial:
                        searchCriteria.SerialNumber = searchCriteria.SearchText;
                        break;
                    case CustomerSiteAuditSearchTypeEnum.Location:
                        {
                            // Waits up to 20 × 100 ms = 2 seconds for a first GPS fix. This blocks
                            // whichever thread called OnSearch.
                            int waitAttempts = 0;
                            while (waitAttempts < 20)
                            {
                                if (vehicleLocation != null)
                                {
                                    break;
                                }

                                waitAttempts++;
                                Thread.Sleep(100);
                            }

                            if (vehicleLocation != null)
                            {
                                searchCriteria.GPSLocation_Latitude = vehicleLocation.Latitude;
                                searchCriteria.GPSLocation_Longitude = vehicleLocation.Longitude;
                                // SearchText is parsed as an en-US number giving the radius in
                                // kilometres, or in miles when imperial units are shown. For
                                // example, "1.5" metric gives 1500 m, and "1.5" imperial gives
                                // about 2.414 km, truncated to 2414 m. If parsing fails, the
                                // radius is left as it was.
                                if (double.TryParse(searchCriteria.SearchText, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out var value))
                                {
                                    searchCriteria.GPSRadiusInMetres = (int)((!isUnitsDisplayedInImperial) ? (value * 1000.0) : (SYNOLIO.Location.Geography.Geography.ConvertMilesToKilometers(value) * 1000.0));
                                }
                            }
                            else
                            {
                                // The search still goes ahead. LocalSearch then finds no location
                                // matches unless the criteria already hold valid coordinates and a
                                // positive radius.
                                Broadcast(new ShowMessageDialogMessage(this, strings.SearchFailed, strings.SearchFailedMessageNoLocation));
                            }

                            break;
                        }
                    case CustomerSiteAuditSearchTypeEnum.Street:
                        // Remembers the street so the street selector can show it again after
                        // results load.
                        lastSelectedStreet = this.searchCriteria.SearchText;
                        break;
                }

                DoSearch(searchCriteria, action);
            }
        }

        private void OnSelectedSearchTypeChanged(CustomerSiteAuditSearchTypeEnum selectedSearchType)
        {
            this.selectedSearchType = selectedSearchType;
        }

        private void OnSearch(bool serverSearch)
        {
            OnSearch(serverSearch, null);
        }

        /// <summary>
        /// Reads fresh criteria from the view, marks whether the server should be queried, and
        /// delegates to the criteria-based OnSearch.
        /// </summary>
        private void OnSearch(bool serverSearch, Action action = null)
        {
            searchCriteria = View.GetSearchCriteria();
            searchCriteria.ServerSearch = serverSearch;
            OnSearch(searchCriteria, action);
        }

        /// <summary>
        /// Captures the view's criteria, deletes every locally stored audit entity, and then sends
        /// a device-wide clear request to the server. When that request completes, the captured
        /// search is run again, so the list reflects the cleared data.
        /// </summary>
        private void OnClearLocalAuditData()
        {
            searchCriteria = View.GetSearchCriteria();
            Broadcast(new GetAllEntitiesMessage<CustomerSiteAuditEntity>(true, delegate (IList<CustomerSiteAuditEntity> auditEntities)
            {
                foreach (CustomerSiteAuditEntity item in auditEntities)
                {
                    Broadcast(new DeleteEntityMessage<CustomerSiteAuditEntity>(item));
                }

                CustomerSiteAuditSearchCriteria clearCriteria = new CustomerSiteAuditSearchCriteria
                {
                    ClearAuditDataForDevice = true,
                    SearchType = CustomerSiteAuditSearchTypeEnum.ClearAuditDataForDevice
                };
                // The clear request is the same criteria type serialised to XML as for a normal
                // search, but it carries only the clear flag and the ClearAuditDataForDevice
                // search type.
                CompactSerialiser compactSerialiser = new CompactSerialiser(typeof(CustomerSiteAuditSearchCriteria));
                string inboundRequestBody = compactSerialiser.SerialiseToXmlString(clearCriteria);
                Broadcast(new SendImmediateInboundRequestMessage<CustomerSiteAuditEntity>(new CustomerSiteAuditEntity(), this, inboundRequestBody, true, delegate
                {
                    DoSearch(searchCriteria);
                }));
            }, null));
        }

        /// <summary>
        /// Cycles the layout from map plus search to map only, then to search only, then back to
        /// map plus search. Any other value resets to the combined layout.
        /// </summary>
        private void OnToggleLayout()
        {
            switch (currentLayout)
            {
                case CustomerSiteAuditSearchViewLayoutGroupEnum.MapAndCustomerSiteAuditSearch:
                    currentLayout = CustomerSiteAuditSearchViewLayoutGroupEnum.Map;
                    break;
                case CustomerSiteAuditSearchViewLayoutGroupEnum.Map:
                    currentLayout = CustomerSiteAuditSearchViewLayoutGroupEnum.CustomerSiteAuditSearch;
                    break;
                case CustomerSiteAuditSearchViewLayoutGroupEnum.CustomerSiteAuditSearch:
                    currentLayout = CustomerSiteAuditSearchViewLayoutGroupEnum.MapAndCustomerSiteAuditSearch;
                    break;
                default:
                    currentLayout = CustomerSiteAuditSearchViewLayoutGroupEnum.MapAndCustomerSiteAuditSearch;
                    break;
            }

            View.SetLayout(currentLayout);
        }

        private void OnCancel()
        {
            Close();
        }

        private void OnStreetSelected(string selectedStreet)
        {
            lastSelectedStreet = selectedStreet;
        }

        /// <summary>
        /// Runs the search on a new below-normal-priority thread so the view is not blocked. For a
        /// server search, the serialised criteria are sent as an immediate inbound request. The
        /// local filter and the caller's callback then run in that request's completion callback,
        /// otherwise they run straight away.
        /// </summary>
        private void DoSearch(CustomerSiteAuditSearchCriteria searchCriteria, Action callback = null)
        {
            new Thread(delegate ()
            {
                try
                {
                    View.InitiateSearchingUI();
                    if (searchCriteria.ServerSearch)
                    {
                        CompactSerialiser compactSerialiser = new CompactSerialiser(typeof(CustomerSiteAuditSearchCriteria));
                        string inboundRequestBody = compactSerialiser.SerialiseToXmlString(searchCriteria);
                        Broadcast(new SendImmediateInboundRequestMessage<CustomerSiteAuditEntity>(new CustomerSiteAuditEntity(), this, inboundRequestBody, true, delegate
                        {
                            LocalSearch(searchCriteria);
                            callback?.Invoke();
                        }));
                    }
                    else
                    {
                        LocalSearch(searchCriteria);
                        callback?.Invoke();
                    }
                }
                catch (Exception ex)
                {
                    View.CompleteSearchingUI();
                    Broadcast(new ShowMessageDialogMessage(this, strings.SearchFailed, strings.SearchFailedMessage + " " + ex.Message));
                }
            })
            {
                Priority = ThreadPriority.BelowNormal
            }.Start();
        }

        /// <summary>
        /// Fetches all stored audit entities and filters them according to the search type, then
        /// refreshes streets, results, the search cache and the view. Filtering is case-insensitive
        /// except for Street, which needs an exact match on the raw search text.
        /// </summary>
        private void LocalSearch(CustomerSiteAuditSearchCriteria criteria)
        {
            Broadcast(new GetAllEntitiesMessage<CustomerSiteAuditEntity>(delegate (IList<CustomerSiteAuditEntity> sites)
            {
                IList<CustomerSiteAuditEntity> list = new List<CustomerSiteAuditEntity>();
                // Tag searches match on the (possibly reformatted) Tag; every other type uses
                // SearchText. Blank text leaves the result list empty, but the steps after the
                // filter still run.
                string searchText = ((criteria.SearchType == CustomerSiteAuditSearchTypeEnum.Tag) ? criteria.Tag.ToLower() : criteria.SearchText.ToLower());
                if (!string.IsNullOrWhiteSpace(searchText))
                {
                    switch (criteria.SearchType)
                    {
                        case CustomerSiteAuditSearchTypeEnum.Customer:
                            // A site matches when any of its customer name, site name, address
                            // line or alternative reference contains the text. Null fields are
                            // skipped.
                            list = sites.Where((CustomerSiteAuditEntity s) => (s.CustomerName != null && s.CustomerName.ToLower().Contains(searchText)) || (s.SiteName != null && s.SiteName.ToLower().Contains(searchText)) || (s.AddressLine != null && s.AddressLine.ToLower().Contains(searchText)) || (s.AlternativeSearchReference != null && s.AlternativeSearchReference.ToLower().Contains(searchText))).ToList();
                            break;
                        case CustomerSiteAuditSearchTypeEnum.Tag:
                            // Substring match on the site's tag string, so "12" also matches a
                            // site tagged "123". The same applies to serial numbers below.
                            list = sites.Where((CustomerSiteAuditEntity s) => s.Tags.ToLower().Contains(searchText)).ToList();
                            break;
                        case CustomerSiteAuditSearchTypeEnum.Serial:
                            list = sites.Where((CustomerSiteAuditEntity s) => s.SerialNumbers.ToLower().Contains(searchText)).ToList();
                            break;
                        case CustomerSiteAuditSearchTypeEnum.Location:
                            if (CoordinateHelper.ValidateCoordinate(criteria.GPSLocation_Latitude, criteria.GPSLocation_Longitude) && criteria.GPSRadiusInMetres > 0)
                            {
                                // Keeps sites with coordinates whose distance is within the radius
                                // in metres. For example, with a 1500 m radius a site 1.2 km away
                                // gives 1200 ≤ 1500 and is kept, while one 1.6 km away is dropped.
                                // The matched entities then get their distance written onto them.
                                list = sites.Where((CustomerSiteAuditEntity s) => s.Latitude.HasValue && s.Longitude.HasValue && criteria.GPSRadiusInMetres >= GPSMaths.DistanceInKM(new GPSCoordinate(criteria.GPSLocation_Latitude, criteria.GPSLocation_Longitude), new GPSCoordinate((double)s.Latitude, (double)s.Longitude)) * 1000.0).ToList();
                                foreach (CustomerSiteAuditEntity matchingSite in list)
                                {
                                    matchingSite.DistanceInKM = GPSMaths.DistanceInKM(new GPSCoordinate(criteria.GPSLocation_Latitude, criteria.GPSLocation_Longitude), new GPSCoordinate((double)matchingSite.Latitude, (double)matchingSite.Longitude));
                                }
                            }

                            break;
                        case CustomerSiteAuditSearchTypeEnum.Street:
                            {
                                // The house number has its spaces removed and is split around
                                // digit runs. Because the pattern captures the digits, they land
                                // at odd positions and text at even positions, for example "12 A"
                                // becomes ["",12,"A"]. Sites with numbers come first in natural
                                // order, followed by sites without a number.
                                IOrderedEnumerable<CustomerSiteAuditEntity> sitesWithHouseNumber = sites
                                    .Where(x => x.StreetName == criteria.SearchText && x.HouseNumber != null)
                                    .OrderBy(x => Regex.Split(x.HouseNumber.Replace(" ", ""), "([0-9]+)").Select(convertToInt), new EnumerableComparer<object>());
                                // Every site here shares the same street name, so this ordering
                                // keeps their fetched order, since LINQ OrderBy is stable.
                                IOrderedEnumerable<CustomerSiteAuditEntity> sitesWithoutHouseNumber = from x in sites
                                                                                                      where x.StreetName == criteria.SearchText && x.HouseNumber == null
                                                                                                      orderby x.StreetName
                                                                                                      select x;
                                list = sitesWithHouseNumber.Concat(sitesWithoutHouseNumber).ToList();
                                break;
                            }
                    }
                }

                // Streets are gathered from every fetched site, not just the matches, and the term
                // is cached even when the result is empty.
                UpdateStreets(sites);
                listSearchResults = list;
                View.SetListSearchResults(list);
                adhocSearchHelper.CacheSearchTerm(criteria.SearchType, criteria.SearchText);
                cachedSearches = adhocSearchHelper.LoadCachedSearchTerms();
                View.SetCachedSearches(cachedSearches);
                View.SetSearchCriteria(criteria);
                View.CompleteSearchingUI();
            }));
        }

        /// <summary>
        /// Merges the fetched sites' street names into the running list without duplicates, sorts
        /// it with the default string comparer, and pushes it and the last chosen street to the
        /// view. A null street name is added once, like any other value.
        /// </summary>
        private void UpdateStreets(IList<CustomerSiteAuditEntity> sites)
        {
            if (Streets == null)
            {
                Streets = new List<string>();
            }

            foreach (CustomerSiteAuditEntity site in sites)
            {
                if (!Streets.Contains(site.StreetName))
                {
                    Streets.Add(site.StreetName);
                }
            }

            Streets.Sort();
            View.SetSelectedStreet(lastSelectedStreet);
            View.SetStreets(Streets);
        }

        /// <summary>
        /// Builds the ARM or TSL reader for the configured type and wires its output. Bytes the
        /// reader wants to send go out as Bluetooth writes, and decoded tags go through the
        /// multiple-tag check before a search starts.
        /// </summary>
        private void InitRFIDReader()
        {
            Action<byte[]> sendDataCallback = delegate (byte[] data)
            {
                Broadcast(new BluetoothWriteMessage(this, data, delegate
                {
                }));
            };
            Action<string> tagReadCallback = delegate (string tag)
            {
                // A read is accepted when the previous read is more than 700 ms old, when there
                // was no previous tag, or when it repeats the previous tag. Example: tag A at 0
                // ms, then B at 300 ms, is rejected with the error dialog. Because the last tag is
                // updated even on rejection, another B at 500 ms is then accepted.
                if (!(_lastTagDate >= DateTime.UtcNow.AddMilliseconds(-700.0)) || _lastTag == null || !(_lastTag != tag))
                {
                    OnSetTagView(null, tag);
                    // Uses the criteria just updated by OnSetTagView, so a tag read under a
                    // non-Tag search type searches with the unchanged criteria.
                    OnSearch(searchCriteria);
                }
                else if (!_multipleTagErrorDialogVisible)
                {
                    Action onClosed = delegate
                    {
                        _multipleTagErrorDialogVisible = false;
                    };
                    string message = string.Format(SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.ErrorMultipleTagsScanned, _lastTag, tag);
                    Broadcast(new ShowMessageDialogMessage(this, SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.Error, message, true, onClosed, true));
                    _multipleTagErrorDialogVisible = true;
                    // The conflicting scan leaves no tag in the criteria and no results on screen
                    // until a clean read arrives.
                    searchCriteria.Tag = string.Empty;
                    View.SetSearchCriteria(searchCriteria);
                    ClearResults();
                }

                _lastTag = tag;
                _lastTagDate = DateTime.UtcNow;
            };
            // This is only called when the type is SerialUpTo6000 or TSL, so one of these branches
            // assigns the reader before the events are wired.
            if (GarvoTraConfigurationCollection.Instance.BluetoothRFIDDeviceType == GarvoTraConfigurationCollection.BluetoothRFIDDeviceTypes.SerialUpTo6000)
            {
                _rfidReader = new ArmReader(this, GarvoTraConfigurationCollection.Instance.ChangeFdxToBdeStandard, GarvoTraConfigurationCollection.Instance.StripLeading00, GarvoTraConfigurationCollection.Instance.ReverseNibbleOrder, GarvoTraConfigurationCollection.Instance.TruncateTagToLength, GarvoTraConfigurationCollection.Instance.ConvertTagToDecimal, GarvoTraConfigurationCollection.Instance.ChangeNibbleBitOrder);
            }
            else if (GarvoTraConfigurationCollection.Instance.BluetoothRFIDDeviceType == GarvoTraConfigurationCollection.BluetoothRFIDDeviceTypes.TSL)
            {
                _rfidReader = new TSLReader(this);
            }

            _rfidReader.SendData += sendDataCallback;
            _rfidReader.TagRead += tagReadCallback;
        }

        /// <summary>
        /// Connects to the configured reader by name, provided Bluetooth is enabled. Received bytes
        /// are passed to whichever reader is current at the time they arrive. A missing device name
        /// or disabled Bluetooth only produces a notification.
        /// </summary>
        private void InitBluetoothConnection()
        {
            string deviceName = GarvoTraConfigurationCollection.Instance.BluetoothRFIDDevice;
            if (deviceName == null)
            {
                Broadcast(new NotificationMessage(string.Format(SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.ErrorNoBluetoothRFIDReaderConfigured)));
                return;
            }

            Broadcast(new BluetoothEnabledMessage(this, delegate (bool enabled)
            {
                if (enabled)
                {
                    Action<byte[]> callback = delegate (byte[] data)
                    {
                        // A local copy is taken so that the null check and the call see the same
                        // reader even if the field is replaced meanwhile.
                        IRFIDReader rfidReader = _rfidReader;
                        if (rfidReader != null)
                        {
                            rfidReader.ProcessReceivedData(data);
                        }
                    };
                    Action<bool> connectedCallback = delegate
                    {
                    };
                    Broadcast(new BluetoothConnectMessage(this, null, deviceName, connectedCallback, callback));
                }
                else
                {
                    Broadcast(new NotificationMessage(string.Format(SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.BluetoothNotEnabled)));
                }
            }));
        }

        /// <summary>
        /// Clears the stop flag and starts the poll loop on a background thread, so it does not
        /// keep the process alive. The thread is stored before Start so that the loop's identity
        /// check passes on its first pass.
        /// </summary>
        private void StartBluetoothConnectionThread()
        {
            _killBluetoothConnectionThread = false;
            Thread thread = new Thread((ThreadStart)delegate
            {
                CheckBluetoothConnectionThread();
            })
            {
                IsBackground = true
            };
            _bluetoothConnectionThread = thread;
            thread.Start();
        }

        /// <summary>
        /// Every ten seconds asks whether the reader is connected and reconnects when it is not.
        /// The loop ends once the stop flag is set or another thread has replaced this one. A
        /// failing broadcast is reported as a notification and the loop carries on.
        /// </summary>
        private void CheckBluetoothConnectionThread()
        {
            while (!_killBluetoothConnectionThread && Thread.CurrentThread == _bluetoothConnectionThread)
            {
                try
                {
                    Broadcast(new BluetoothConnectedMessage(this, delegate (bool isConnected)
                    {
                        if (!isConnected)
                        {
                            InitBluetoothConnection();
                        }
                    }));
                }
                catch (Exception ex)
                {
                    Broadcast(new NotificationMessage(ex, "CheckBluetoothConnectionThread"));
                }

                Thread.Sleep(10000);
            }
        }

        private void KillBluetoothConnection()
        {
            Broadcast(new BluetoothDisconnectMessage(this, null));
        }

        /// <summary>
        /// Only raises the stop flag, so the poll thread exits at its next check, which can be up
        /// to ten seconds later, and not immediately.
        /// </summary>
        public void KillBluetoothConnectionThread()
        {
            _killBluetoothConnectionThread = true;
        }
    }
}
