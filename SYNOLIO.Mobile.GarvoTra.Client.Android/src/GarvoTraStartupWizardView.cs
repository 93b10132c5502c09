/*
 * Startup wizard screen that marks itself as the root activity and otherwise keeps the base
 * behaviour.
 */
using Android.App;
using Android.Content;
using SYNOLIO.Mobile.Client.Android;
using Android.OS;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android;

public class GarvoTraStartupWizardView : StartupWizardView
{
    protected override bool IsRootActivity => true;

    protected override void OnCreate(Bundle bundle)
    {
        base.OnCreate(bundle);
    }
}
