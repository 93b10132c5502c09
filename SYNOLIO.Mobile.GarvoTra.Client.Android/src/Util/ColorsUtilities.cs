/*
 * Names the colour resource ids of the job action types as constants, so callers use these names
 * instead of the Resource.Color fields.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    /// <summary>
    /// Colour resource of each job action type.
    /// </summary>
    public static class ColorsUtilities
    {
        public const int Collect = Resource.Color.action_collect;
        public const int Exchange = Resource.Color.action_exchange;
        public const int Deliver = Resource.Color.action_deliver;
        public const int Tip = Resource.Color.action_tip;
        public const int Other = Resource.Color.action_other;
        public const int Medium = Resource.Color.action_medium;
    }
}
