/*
 * Marks whether a logged exception was handled or unhandled.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Log
{
    public enum ExceptionType
    {
        Handled,
        Unhandled
    }
}
