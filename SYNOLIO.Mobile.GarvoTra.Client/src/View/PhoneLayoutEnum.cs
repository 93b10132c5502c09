/*
 * Names phone layouts of jobs, map or both; the later names alias these.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public enum PhoneLayoutEnum
    {
        None,
        Jobs,
        JobsAndMap,
        Map,
        MapFull = JobsAndMap,
        MapOnly = Map,
        ListFull = Jobs
    }
}
