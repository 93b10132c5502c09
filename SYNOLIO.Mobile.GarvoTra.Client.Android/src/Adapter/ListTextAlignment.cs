/*
 * Names the text alignment choices for list items: default, left or right.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter
{
    public enum ListTextAlignment
    {
        Default = 0,
        ToLeft = 1,
        ToRight = 2
    }
}
