/*
 * Keeps two kinds of local data for ad hoc site audit searches, both stored as JSON through load,
 * save and delete messages sent over the injected broadcaster: a list of recent search terms, and
 * a history of ad hoc jobs for each customer site. Each load hands the broadcaster a local
 * callback that captures the stored text, and the text is read straight after Broadcast returns;
 * if the callback has not run by then, the data is treated as empty. Cached terms expire after the
 * hours given to the constructor, except telephone and postcode entries. Job history files get a
 * delete message with a 30-day cutoff before each read or write. Saving a job reads the whole
 * list, adds to it and writes it all back.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity.Adhoc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.IO;

namespace SYNOLIO.Mobile.GarvoTra.Client.AdhocSearch
{
    /// <summary>
    /// One remembered search: its text, which kind of search it was, and when it was last used, in
    /// UTC.
    /// </summary>
    [Serializable()]
    public class CachedSearch
    {
        public string Term;
        public CustomerSiteAuditSearchTypeEnum Type;
        /// <summary>
        /// Compared against the expiry cutoff in LoadCachedSearchTerms, and used to pick the newest
        /// search in LoadLastCachedSearchCriteria.
        /// </summary>
        public DateTime TimeStamp;
    }
    /// <summary>
    /// Keeps no lists in memory between calls; each public method goes back to storage through the
    /// broadcaster.
    /// </summary>
    public class AdhocSearchHelper
    {
        #region Private

        /// <summary>
        /// Storage name for the search term list; load and save both use it, so they read and write
        /// the same entry.
        /// </summary>
        private const string CachedSearchTermsFilename = "SiteAuditCachedSearchTerms";
        /// <summary>
        /// Prefix for the job history name of each site; for example, site 42 gives "AdhocJob_42".
        /// </summary>
        private const string JobFilenamePrefix = "AdhocJob_";

        #endregion

        #region Properties/Fields 

        /// <summary>
        /// Age limit used by LoadCachedSearchTerms. A value of 0 or less puts the cutoff at or
        /// after now, so every name, barcode and customer-id term is dropped on load.
        /// </summary>
        private int resultExpiryTimeoutInHours;
        private IBroadcaster broadcast;
        #endregion

        #region Constructor

        public AdhocSearchHelper(IBroadcaster broadcast, int resultExpiryTimeoutInHours)
        {
            this.resultExpiryTimeoutInHours = resultExpiryTimeoutInHours;
            this.broadcast = broadcast;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Caches the specified search term
        /// </summary>
        public void CacheSearchTerm(CustomerSiteAuditSearchTypeEnum searchType, string searchTerm)
        {
            // Starts from the filtered list, so expired terms are not written back and disappear
            // from storage on the next save.
            var cachedSearchTerms = LoadCachedSearchTerms();

            // Name, barcode and customer-id searches keep one entry per distinct term; repeating a
            // search refreshes its time instead of adding a duplicate.
            if (searchType == CustomerSiteAuditSearchTypeEnum.Name || searchType == CustomerSiteAuditSearchTypeEnum.BarcodeNumber || searchType == CustomerSiteAuditSearchTypeEnum.CustomerId)
            {
                if (cachedSearchTerms.Any(x => x.Term == searchTerm && x.Type == searchType))
                {
                    // Updates every matching entry, which also covers duplicates already in
                    // storage.
                    foreach (var search in cachedSearchTerms.Where(x => x.Term == searchTerm && x.Type == searchType))
                    {
                        search.TimeStamp = DateTime.UtcNow;
                    }
                }
                else
                {
                    cachedSearchTerms.Add(new CachedSearch { Term = searchTerm, Type = searchType, TimeStamp = DateTime.UtcNow });
                }
            }
            else if (searchType == CustomerSiteAuditSearchTypeEnum.Telephone || searchType == CustomerSiteAuditSearchTypeEnum.Postcode)
            {
                // Telephone and postcode keep one slot per type, and a new term overwrites the
                // stored one; searching postcode A and then B leaves only B, with a fresh time.
                if (cachedSearchTerms.Any(x => x.Type == searchType))
                {
                    foreach (var search in cachedSearchTerms.Where(x => x.Type == searchType))
                    {
                        search.Term = searchTerm;
                        search.TimeStamp = DateTime.UtcNow;
                    }
                }
                else
                {
                    cachedSearchTerms.Add(new CachedSearch { Term = searchTerm, Type = searchType, TimeStamp = DateTime.UtcNow });
                }
            }

            // Search types other than the five handled above leave the list unchanged, but it is
            // still saved, which rewrites it without the expired terms.
            SaveCachedSearchTerms(cachedSearchTerms);
        }
        
        /// <summary>
        /// Load cached search terms from the database
        /// </summary>
        /// <returns>list of cached search terms</returns>
        public List<CachedSearch> LoadCachedSearchTerms()
        {
            var cachedSearchTerms = new List<CachedSearch>();
            var filename = CachedSearchTermsFilename;
            string json = null;
            // Local function passed as the load callback; it writes into the captured json
            // variable.
            void setJson(string data) => json = data;
            broadcast.Broadcast(new LoadDataMessage(filename, setJson));
            // Null or empty means nothing was stored or the callback has not run; the method then
            // returns an empty list.
            if (!string.IsNullOrEmpty(json))
            {
                // Reads each entry key by key. An entry missing Term, TimeStamp or Type makes the
                // indexer return null, and the ToObject call on it then throws.
                var savedTerms = JsonConvert.DeserializeObject<List<JObject>>(json);
                foreach (var searchTerm in savedTerms)
                {
                    var term = searchTerm["Term"].ToObject<string>();
                    var timestamp = searchTerm["TimeStamp"].ToObject<DateTime>();
                    var type = searchTerm["Type"].ToObject<CustomerSiteAuditSearchTypeEnum>();
                    cachedSearchTerms.Add(new CachedSearch { Term = term, Type = type, TimeStamp = timestamp });
                }
            }
            // Cutoff in UTC, matching the UtcNow stamps written by CacheSearchTerm. With 24 hours,
            // a term stamped 25 hours ago is dropped and one stamped 23 hours ago is kept.
            var cutoff = DateTime.UtcNow.AddHours(-this.resultExpiryTimeoutInHours);
            
            // Telephone and postcode entries are kept whatever their age.
            return cachedSearchTerms.Where(x => x.TimeStamp > cutoff || x.Type == CustomerSiteAuditSearchTypeEnum.Telephone || x.Type == CustomerSiteAuditSearchTypeEnum.Postcode).ToList();
        }
        
        /// <summary>
        /// Returns the type and text of the term with the latest time stamp, or null when there is
        /// none. Passing a list that is already loaded avoids a second storage read.
        /// </summary>
        public CustomerSiteAuditSearchCriteria LoadLastCachedSearchCriteria(List<CachedSearch> cachedSearches = null)
        {
            if (cachedSearches == null)
            { 
                cachedSearches = LoadCachedSearchTerms();
            }
            if (cachedSearches != null && cachedSearches.Count >= 1)
            {
                // OrderByDescending is stable, so when time stamps tie, the entry earlier in the
                // list wins.
                var latestCachedSearch = cachedSearches.OrderByDescending(x => x.TimeStamp).FirstOrDefault();
                return new CustomerSiteAuditSearchCriteria
                {
                    SearchType = latestCachedSearch.Type,
                    SearchText = latestCachedSearch.Term
                };   
            }

            return null;
        }
        
        /// <summary>
        /// Save cached search terms to the database
        /// </summary>
        /// <param name="cachedSearchTerms">cached search terms</param>
        private void SaveCachedSearchTerms(List<CachedSearch> cachedSearchTerms)
        {
            var filename = CachedSearchTermsFilename;
            // Newtonsoft serializes the public fields of CachedSearch, giving the Term, Type and
            // TimeStamp keys that LoadCachedSearchTerms reads back.
            var json = JsonConvert.SerializeObject(cachedSearchTerms);
            broadcast.Broadcast(new SaveDataMessage(filename, json, null));
        }

        /// <summary>
        /// Loads the adhoc job history for the specified customer site
        /// </summary>
        /// <param name="customerSiteId">customer site id</param>
        /// <returns></returns>
        public List<AdhocJobHistoryEntity> LoadAdhocJobHistory(int customerSiteId)
        {
            var filename = GetJobFilename(customerSiteId);
            // Sent before the load, so the read comes after the delete request.
            ClearExpiredJobHistory(filename);

            string loadedJson = null;
            void setJson(string data) => loadedJson = data;
            broadcast.Broadcast(new LoadDataMessage(filename, setJson));
            var jobs = new List<AdhocJobHistoryEntity>();
            if (!string.IsNullOrEmpty(loadedJson))
            {
                LoadJobsFromJson(loadedJson, jobs);
            }
            // Newest job first, by When.
            return jobs.OrderByDescending(j => j.When).ToList();
        }

        /// <summary>
        /// Saves the specified adhoc job history to the database
        /// </summary>
        /// <param name="history">history to save</param>
        public void SavePendingAdhocJob(AdhocJobHistoryEntity history)
        {
            // The name comes from the entry's own CustomerSiteId, so the entry is stored with that
            // site's other jobs.
            var filename = GetJobFilename(history.CustomerSiteId);
            ClearExpiredJobHistory(filename);

            string loadedJson = null;
            void setJson(string data) => loadedJson = data;
            broadcast.Broadcast(new LoadDataMessage(filename, setJson));
            var jobs = new List<AdhocJobHistoryEntity>();
            if (!string.IsNullOrEmpty(loadedJson))
            {
                LoadJobsFromJson(loadedJson, jobs);
            }

            // Add the new entry...
            jobs.Add(history);

            // Writes the loaded entries together with the new one, so the history grows by
            // appending; no duplicate check is made.
            var json = JsonConvert.SerializeObject(jobs);
            broadcast.Broadcast(new SaveDataMessage(filename, json, null));
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Customer site IDs give only digits and perhaps a minus sign, and neither is an invalid
        /// file name character, so cleaning leaves the name as built.
        /// </summary>
        private string GetJobFilename(int customerSiteId)
        {
            var filename = JobFilenamePrefix + customerSiteId.ToString();
            filename = CleanFileName(filename);

            return filename;
        }

        /// <summary>
        /// Clears expired job history entries
        /// </summary>
        /// <param name="fileName"></param>
        private void ClearExpiredJobHistory(string fileName)
        {
            // Local time, unlike the UTC stamps on search terms; the cutoff is 30 days before now.
            var expiry = System.DateTime.Now.AddDays(-30);

            // Sends the file name and the cutoff; what is removed is up to whatever handles the
            // message.
            broadcast.Broadcast(new DeleteDataMessage(fileName, null, expiry));
        }

        /// <summary>
        /// Removes each character that Path.GetInvalidFileNameChars lists; for example, "a/b"
        /// becomes "ab".
        /// </summary>
        private string CleanFileName(string fileName)
        {
            foreach (var c in Path.GetInvalidFileNameChars())
            {
                fileName = fileName.Replace(c.ToString(), "");
            }
            return fileName;
        }


        /// <summary>
        /// Appends to the caller's list instead of returning a new one. JSON that deserializes to
        /// null, such as "null", adds nothing.
        /// </summary>
        private static void LoadJobsFromJson(string loadedJson, List<AdhocJobHistoryEntity> jobs)
        {
            var loadedJobs = JsonConvert.DeserializeObject<List<JObject>>(loadedJson);
            if (loadedJobs != null)
            {
                foreach (var loadedJob in loadedJobs)
                {
                    // Every key read below must be present: a missing key makes the indexer return
                    // null and ToObject throw, and a JSON null for an int field also throws.
                    var ContainerId = loadedJob["ContainerId"].ToObject<int>();
                    var ContainerType = loadedJob["ContainerType"].ToObject<string>();
                    var ContainerTypeId = loadedJob["ContainerTypeId"].ToObject<int>();
                    var CustomerId = loadedJob["CustomerId"].ToObject<int>();
                    var CustomerSiteId = loadedJob["CustomerSiteId"].ToObject<int>();
                    var Material = loadedJob["Material"].ToObject<string>();
                    var MaterialId = loadedJob["MaterialId"].ToObject<int>();
                    var Route = loadedJob["Route"].ToObject<string>();
                    var DeliveredSerialNo = loadedJob["DeliveredSerialNo"].ToObject<string>();
                    var RemovedSerialNo = loadedJob["RemovedSerialNo"].ToObject<string>();
                    var SiteOrderId = loadedJob["SiteOrderId"].ToObject<int>();
                    var SiteOrderItemId = loadedJob["SiteOrderItemId"].ToObject<int>();
                    var DeliveredTag = loadedJob["DeliveredTag"].ToObject<string>();
                    var RemovedTag = loadedJob["RemovedTag"].ToObject<string>();
                    var When = loadedJob["When"].ToObject<DateTime>();
                    var Action = loadedJob["Action"].ToObject<string>();

                    // Copies each value across; any AdhocJobHistoryEntity property not set here
                    // keeps its default.
                    var savedEntry = new AdhocJobHistoryEntity();

                    savedEntry.ContainerId = ContainerId;
                    savedEntry.ContainerType = ContainerType;
                    savedEntry.ContainerTypeId = ContainerTypeId;
                    savedEntry.CustomerId = CustomerId;
                    savedEntry.CustomerSiteId = CustomerSiteId;
                    savedEntry.Material = Material;
                    savedEntry.MaterialId = MaterialId;
                    savedEntry.Route = Route;
                    savedEntry.DeliveredSerialNo = DeliveredSerialNo;
                    savedEntry.RemovedSerialNo = RemovedSerialNo;
                    savedEntry.SiteOrderId = SiteOrderId;
                    savedEntry.SiteOrderItemId = SiteOrderItemId;
                    savedEntry.DeliveredTag = DeliveredTag;
                    savedEntry.RemovedTag = RemovedTag;
                    savedEntry.When = When;
                    savedEntry.Action = Action;

                    jobs.Add(savedEntry);
                }
            }
        }

        #endregion
    }
}
