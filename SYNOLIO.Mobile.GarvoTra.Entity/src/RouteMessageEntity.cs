/*
 * Models a text message tied to a route and synced between office and mobile. Setting Content also
 * rebuilds a one-line preview of at most 51 characters, which ContentPreview and GetDescription
 * read. Sent and read times live in nullable DateTimeOffset properties marked XmlIgnore. XML sees
 * them only through the SentDateString and ReadDateString wrappers, which write round-trip "o"
 * text and parse it back. OwnerId and ParentId both read and write RouteId, so setting either one
 * moves the message to another route.
 */
using SYNOLIO.Mobile.GarvoTra.Entity.Messaging;
using SYNOLIO.Mobile.Entity;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class RouteMessageEntity : MobileEntity, IOwnerMessage, IChildMobileEntity
    {
        #region Private members

        private string _Content;
        private string _ContentPreview;

        #endregion

        #region Entity Properties

        public int? RouteMessageId { get; set; }
        public int? RouteId { get; set; }
        public int? MessageId { get; set; }
        public MessageDirectionEnum MessageDirection { get; set; }

        public string Content
        {
            get
            {
                
                // Content
                return _Content;
            }
            set
            {
                // The preview is rebuilt only when the value really changes. It exists only once
                // Content has been set, so a message that never got Content has a null
                // ContentPreview.
                if (_Content != value)
                {
                    _Content = value;

                    // Content Preview
                    _ContentPreview = (Content ?? string.Empty).Replace("\r", "");
                    _ContentPreview = _ContentPreview.Replace("\n", " ");

                    // Text of up to 50 characters is kept whole. A 60-character preview keeps its
                    // first 48 characters plus "...", which gives 51 characters.
                    if (_ContentPreview.Length > 50)
                    {
                        _ContentPreview = _ContentPreview.Remove(48) + "...";
                    }
                }
            }
        }

        [XmlIgnore]
        public DateTimeOffset? SentDate { get; set; }

        public string SentDateString
        {
            get
            {
                if (SentDate.HasValue)
                {
                    // The "o" format keeps the offset and fractional seconds, so passing this
                    // string back through the setter gives the same instant.
                    return SentDate.Value.ToString("o");
                }

                return null;
            }
            set
            {
                // Null or empty text clears the date. Any other text goes to DateTimeOffset.Parse,
                // which throws FormatException if it cannot read it.
                if(string.IsNullOrEmpty(value))
                {
                    SentDate = null;
                }
                else
                {
                    SentDate = DateTimeOffset.Parse(value);
                }
            }
        }

        [XmlIgnore]
        public DateTimeOffset? ReadDate { get; set; }

        public string ReadDateString
        {
            get
            {
                if (ReadDate.HasValue)
                {
                    return ReadDate.Value.ToString("o");
                }

                return null;
            }
            set
            {
                // Clearing ReadDateString also makes IsRead false, because IsRead only checks
                // ReadDate.
                if (string.IsNullOrEmpty(value))
                {
                    ReadDate = null;
                }
                else
                {
                    ReadDate = DateTimeOffset.Parse(value);
                }
            }
        }

        public MessagePriority Priority { get; set; }
        public int? ResponseToId { get; set; }
        public Guid? GUID { get; set; }

        #endregion

        #region IMessage Implementation

        [XmlIgnore]
        public bool IsRead
        {
            // A message counts as read once it has a read time; nothing else is checked.
            get { return ReadDate.HasValue; }
        }

        [XmlIgnore]
        public string ContentPreview
        {
            get { return _ContentPreview; }
        }

        #endregion

        #region IOwnerMessage Implementation

        public int? OwnerId
        {
            get
            {
                return RouteId;
            }
            set
            {
                // RouteId is the only storage for the owner; this property just forwards to it.
                if (RouteId != value)
                {
                    RouteId = value;
                }
            }
        }

        public MessageOwnerType MessageOwnerType
        {
            get { return MessageOwnerType.Route; }
        }

        #endregion

        #region MobileEntity Implementation

        public override int GetId()
        {
            // A message that has not been saved yet (null RouteMessageId) reports id 0.
            return (RouteMessageId == null) ? 0 : RouteMessageId.Value;
        }

        public override void SetId(int id)
        {
            RouteMessageId = id;
        }

        public override SyncTypeEnum GetSyncType()
        {
            return SyncTypeEnum.Router;
        }

        public override bool NotifyOnArrival()
        {
            return true;
        }

        public override bool Persist()
        {
            return true;
        }

        public override string GetDescription()
        {
            // An empty nullable int prints as an empty string, so a message with no route gives
            // "RE: RouteId=, ".
            string description = "RE: RouteId=" + RouteId.ToString() + ", ";

            // Any direction not listed here adds nothing, which leaves the text "..., , Content:
            // ...".
            switch (MessageDirection)
            {
                case MessageDirectionEnum.Unspecified:
                    description += "From: Unscpecified, To: Unspecified";
                    break;

                case MessageDirectionEnum.OfficeToMobile:
                    description += "From: Office, To: Mobile";
                    break;

                case MessageDirectionEnum.MobileToOffice:
                    description += "From: Mobile, To: Office";
                    break;
            }

            description += ", Content: " + ContentPreview;

            return description;
        }

        #endregion

        #region IChildMobileEntity Implementation

        public int ParentId
        {
            // A missing owner reads as 0. The setter stores through OwnerId, so it updates
            // RouteId.
            get { return OwnerId == null ? 0 : OwnerId.Value; }
            set { OwnerId = value; }
        }

        #endregion
    }
}
