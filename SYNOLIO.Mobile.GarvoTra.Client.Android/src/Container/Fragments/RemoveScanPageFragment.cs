using Android.OS;
using Android.Text;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Fragments
{
    /// <summary>
    /// Scan page for the container taken away; the scanned serial number and notes go to the
    /// job's removed-container fields.
    /// </summary>
    public class RemoveScanPageFragment : ScanPageFragment
    {
        public static RemoveScanPageFragment NewRemoveScanPageInstance(string title)
        {
            var fragment = new RemoveScanPageFragment
            {
                Arguments = new Bundle()
            };

            return NewScanPageInstance(fragment, title) as RemoveScanPageFragment;
        }

        protected override void OnSerialNoChanged(object sender, TextChangedEventArgs e)
        {
            base.OnSerialNoChanged(sender, e);
            DataContext.ContainerJob.RemovedSerialNo = e.Text.ToString();
        }

        protected override void OnContainerNotesChanged(object sender, TextChangedEventArgs e)
        {
            DataContext.ContainerJob.RemovedContainerNotes = e.Text.ToString();
        }
    }
}
