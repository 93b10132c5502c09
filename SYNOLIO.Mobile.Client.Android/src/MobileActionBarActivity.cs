using Android.Views;

namespace SYNOLIO.Mobile.Client.Android
{
    /// <summary>
    /// Controller screen with the support action bar; AppCompatActivity already gives every
    /// MobileActivity one. With demo features on, its menu holds the Demos item that saves the
    /// app's state as a demo (the controller's SaveDemo).
    /// </summary>
    public abstract class MobileActionBarActivity : MobileActivity
    {
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            if (ApplicationManager.Instance.GetConfiguration().IsDemoFeaturesActive)
            {
                menu.Add(0, Resource.Id.MobileActionBarActivity_ActionButton_Demos, 0, Resource.String.MobileActionBarActivity_ActionButton_Demos);
            }
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.MobileActionBarActivity_ActionButton_Demos)
            {
                SaveDemo?.Invoke();
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
