/*
 * A plain row holding a charge's id, name, expected quantity text and flag.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Dialog
{
    public class JobCharge
    {
        public int Id;
        public string Name;
        public string ExpectedQty;
        public bool IsExpected;

        public JobCharge()
        {
        }
    }
}
