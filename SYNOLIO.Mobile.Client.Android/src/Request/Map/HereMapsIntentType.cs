/*
 * Defines two intent kinds; ActivateAppIntent is an alias with the same value as Activation, so
 * the two compare equal.
 */
namespace SYNOLIO.Mobile.Client.Android.Request.Map
{
    public enum HereMapsIntentType
    {
        Location,
        Activation,
        ActivateAppIntent = Activation
    }
}
