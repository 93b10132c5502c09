/*
 * Base handler contract: the handled entity Type, an offline flag and a ManualResetEvent that is
 * set by assignment.
 */
using System.Threading;

namespace SYNOLIO.Mobile.Client.Sync.Handler
{
    public interface IEntityHandler
    {
        ManualResetEvent ManualResetEvent { get; set; }
        bool IsWorkingOffline { get; set; }

        Type GetHandledType();
    }
}
