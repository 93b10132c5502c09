namespace SYNOLIO.Mobile.Client.Android
{
    /// <summary>
    /// Controller screen with the support action bar; AppCompatActivity already gives every
    /// MobileActivity one, so it adds nothing of its own.
    /// </summary>
    public abstract class MobileActionBarActivity : MobileActivity
    {
    }
}
