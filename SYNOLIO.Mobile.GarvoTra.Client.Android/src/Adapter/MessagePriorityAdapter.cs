/*
 * Declares an empty internal class whose only member is a parameterless constructor.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter
{
    internal class MessagePriorityAdapter
    {
        public MessagePriorityAdapter()
        {
        }
    }
}
