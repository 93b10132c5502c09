/*
 * Groups the integer resource ids that weighing screens use, so the caller sets which resources
 * supply the internal-site warning, complete-changes dialog, title and header.
 */
using System.Diagnostics.CodeAnalysis;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Weighing
{
    public class WeighingResourceIds
    {
        public int InternalSiteWarning { get; set; }

        public int Dialog_CompleteChangesTitle
        {
            get;
            set;
        }

        public int Dialog_CompleteChanges
        {
            get;
            set;
        }

        public int Title { get; set; }

        public int Header { get; set; }
    }
}
