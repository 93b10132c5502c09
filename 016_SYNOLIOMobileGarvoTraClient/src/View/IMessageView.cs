using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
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
