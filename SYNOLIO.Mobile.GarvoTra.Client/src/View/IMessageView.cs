/*
 * Single message screen with Send and MarkAsRead actions. SetReadOnly controls editing, and the
 * setters fill content, priority, direction and the optional sent and read dates. The getters
 * return what the user entered.
 */
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IMessageView : IView
    {
        Action Send { get; set; }
        Action MarkAsRead { get; set; }
        void SetReadOnly(bool isReadOnly);
        void SetMessageContent(string message);
        void SetMessagePriority(MessagePriority priority);
        void SetMessageDirection(MessageDirectionEnum messageDirection);
        void SetMessageSentDate(DateTimeOffset? sentDate);
        void SetMessageReadDate(DateTimeOffset? readDate);
        string GetMessageContent();
        MessagePriority GetMessagePriority();
    }
}
