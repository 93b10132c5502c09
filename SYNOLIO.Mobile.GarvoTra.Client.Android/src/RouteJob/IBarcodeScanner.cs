/*
 * Barcode scanner contract with Register and Unregister methods, each taking the Android Activity
 * involved.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Android.Widgets;

using Android.App;
using Android.Views;

using SYNOLIO.Location;

using RouteController = SYNOLIO.Mobile.GarvoTra.Client.CollectionRouteController;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob;

#region IScanner

public interface IBarcodeScanner
{
    void Register(Activity activity);

    void Unregister(Activity activity);
}
#endregion
