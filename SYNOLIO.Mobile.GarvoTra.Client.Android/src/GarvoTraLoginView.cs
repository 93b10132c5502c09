/*
 * Login screen that adds a printer-test menu entry when a Bluetooth printer is configured for both
 * device types with a known address. It shows a forced-crash entry only for certain server
 * addresses and opens the auto-upgrade dialog through the support fragment manager.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.View;
using Android.OS;
using Android.Views;
using System;
using System.Threading.Tasks;


namespace SYNOLIO.Mobile.GarvoTra.Client.Android;

public class GarvoTraLoginView : LoginView, IGarvoTraLoginView
{
    /// <summary>
    /// Item id given to menu.Add and matched again in OnOptionsItemSelected.
    /// </summary>
    private const int LoginMenu_TestPrinterButton = 1;

    public Action TestPrinter { get; set; }

    /// <summary>
    /// True only when the printer device type is Both and a printer address is set; both values are
    /// read from the configuration on each access.
    /// </summary>
    public bool AllowTestPrinter => GarvoTraConfigurationCollection.Instance.BluetoothPrinterDeviceType.Equals(GarvoTraConfigurationCollection.BluetoothPrinterDeviceTypes.Both) &&
                                    !string.IsNullOrEmpty(GarvoTraConfigurationCollection.Instance.BluetoothPrinterDeviceAddress);

    protected override void OnResume()
    {
        base.OnResume();
    }

    #region Overrides of Activity

    public override bool OnCreateOptionsMenu(IMenu menu)
    {
        base.OnCreateOptionsMenu(menu);
        if (AllowTestPrinter)
        {
            IMenuItem testPrinter = menu.Add(0, LoginMenu_TestPrinterButton, 0, Resource.String.Login_TestPrinter);
            testPrinter.SetIcon(Resource.Drawable.ic_tab_print);
            testPrinter.SetShowAsAction(ShowAsAction.IfRoom);
            testPrinter.SetVisible(true);
        }
        var test = menu.FindItem(Resource.Id.actionForceCrash);
        // Visible only when the configured server address contains the literal text c1; otherwise
        // the item stays in the menu but hidden.
        test.SetVisible(ApplicationManager.Instance.GetConfiguration().ServerAddress.Contains("c1"));

        return true;
    }

    public override bool OnOptionsItemSelected(IMenuItem item)
    {
        if (item.ItemId == LoginMenu_TestPrinterButton)
        {
            TestPrinter?.Invoke();
        }
        else if(item.ItemId == Resource.Id.actionForceCrash)
        {
            // Deliberately crashes the app with a test exception; the base handler is never
            // reached for this item.
            throw new TestCrashException();
        }
        return base.OnOptionsItemSelected(item);
    }

    #endregion

    public void PerformPrinterTest()
    {
        if (AllowTestPrinter)
        {
            GarvoTra.Client.Android.Util.PrintTestHelper.TestPrinter();
        }
    }

    public override Task<bool> ShowAutoUpgradeDialog(Version newVersion, IController owner)
    {
        return AutoUpgradeDialog.NewInstance(newVersion, this).ShowDialog(SupportFragmentManager);
    }
}
