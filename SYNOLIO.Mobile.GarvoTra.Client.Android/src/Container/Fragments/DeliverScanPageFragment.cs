using Android.OS;
using Android.Text;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Fragments
{
    /// <summary>
    /// Scan page for the container brought to the site; the scanned serial number and notes go to
    /// the job's delivered-container fields.
    /// </summary>
    public class DeliverScanPageFragment : ScanPageFragment
    {
        public static DeliverScanPageFragment NewDeliverScanPageInstance(string title, bool showExpectedSerialNo = true)
        {
            var fragment = new DeliverScanPageFragment
            {
                Arguments = new Bundle()
            };

            return NewScanPageInstance(fragment, title, showExpectedSerialNo) as DeliverScanPageFragment;
        }

        protected override void OnSerialNoChanged(object sender, TextChangedEventArgs e)
        {
            base.OnSerialNoChanged(sender, e);
            DataContext.ContainerJob.DeliveredSerialNo = e.Text.ToString();
        }

        protected override void OnContainerNotesChanged(object sender, TextChangedEventArgs e)
        {
            DataContext.ContainerJob.DeliveredContainerNotes = e.Text.ToString();
        }
    }
}
