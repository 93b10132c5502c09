/*
 * Message list whose NewMessage, OpenMessage and MarkAsRead callbacks carry no argument, so
 * handlers read the choice through GetSelectedMessage.
 */
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IMessageBrowserView : IView
    {
        Action NewMessage { get; set; }
        Action OpenMessage { get; set; }
        Action MarkAsRead { get; set; }
        void SetMessages(IList<IMessage> messages);
        IMessage GetSelectedMessage();
    }
}
