/*
 * Picker that reports the chosen EventType through Select, or reports Cancel.
 */
using SYNOLIO.Mobile.Client.View;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IEventTypeSelectorView : IView
    {
        Action<EventType> Select { get; set; }
        Action Cancel { get; set; }
    }
}
