using Android.OS;
using Android.Text;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Fragments
{
    /// <summary>
    /// Scan page that confirms the container being repaired; its notes go to the job notes.
    /// </summary>
    public class RepairScanPageFragment : ScanPageFragment
    {
        public static RepairScanPageFragment NewRepairScanPageInstance(string title)
        {
            var fragment = new RepairScanPageFragment
            {
                Arguments = new Bundle()
            };

            return NewScanPageInstance(fragment, title) as RepairScanPageFragment;
        }

        protected override void OnContainerNotesChanged(object sender, TextChangedEventArgs e)
        {
            DataContext.ContainerJob.Notes = e.Text.ToString();
        }
    }
}
