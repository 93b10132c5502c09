/*
 * Collection jobs use the base fragment's default page list and pager behaviour unchanged.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments
{
    public class RouteJobCollectionFragment : RouteJobDetailsFragment
    {

    }
}
