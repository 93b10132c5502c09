/*
 * Chooses all, odd or even house numbers.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public enum HouseNumberEnum
    {
        All,
        Odd,
        Even
    }
}
