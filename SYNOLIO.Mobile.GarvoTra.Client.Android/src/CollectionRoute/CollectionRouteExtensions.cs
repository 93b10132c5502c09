/*
 * Maps a negative index to null and keeps any other value, so -1 gives null and 0 gives 0.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.Android.CollectionRoute;


public static class CollectionRouteExtensions { 
    public static int? IndexToNullable(this int index) => index >= 0 ? index : null;
}
