using System.Collections.Generic;
using SYNOLIO.Mobile.Client.Sync.Offline;

namespace SYNOLIO.Mobile.Client
{
    public enum LoginStatus
    {
        Success,
        Failed
    }

    public enum AppData
    {
        AppTypeData
    }

    // A demo's stored sign-in record.
    public class AppTypeData
    {
        public string LoginDetails { get; set; }
        public string DevicePin { get; set; }
    }

    public interface IDataAccess
    {
        IList<AppTypeData> GetAppTypeData(AppData appData);
    }

    // Reads the records kept in a persisted data folder, one list per AppData member.
    public class DataAccess : IDataAccess
    {
        private readonly ILocalDataManager localDataManager;

        public DataAccess(ILocalDataManager localDataManager)
        {
            this.localDataManager = localDataManager;
        }

        public IList<AppTypeData> GetAppTypeData(AppData appData)
        {
            return localDataManager.GetList<AppTypeData>(appData.ToString());
        }
    }
}
