/*
 * Holds one message attached to a schedule, with its direction, priority, sent and read times, and
 * text. Setting Content also rebuilds a one-line preview of at most 51 characters, which
 * GetDescription uses. The dates are kept as DateTimeOffset values but reach XML through string
 * properties in round-trip format. The schedule id also serves as the owner id for IOwnerMessage
 * and the parent id for IChildMobileEntity.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using SYNOLIO.Mobile.GarvoTra.Entity.Messaging;
using SYNOLIO.Mobile.Entity.Util;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class ScheduleMessageEntity : SYNOLIO.Mobile.Entity.MobileEntity, IOwnerMessage, SYNOLIO.Mobile.Entity.IChildMobileEntity
    {
        /// <summary>
        /// Starts null, and setting Content to null while it is still null changes nothing, so
        /// ContentPreview stays null rather than empty until some text has been set.
        /// </summary>
        private string _Content;
        public int? ScheduleMessageId { get; set; }

        public int? ScheduleId { get; set; }

        public int? MessageId { get; set; }

        public MessageDirectionEnum MessageDirection { get; set; }

        public string Content
        {
            get => _Content;
            set
            {
                // The preview is rebuilt only when the text changes. Setting null gives an empty
                // preview.
                if (_Content != value)
                {
                    _Content = value;
                    // Carriage returns are dropped and line feeds become spaces, so "a\r\nb"
                    // previews as "a b".
                    _ContentPreview = (Content ?? string.Empty).Replace("\r", "");
                    _ContentPreview = _ContentPreview.Replace("\n", " ");

                    // Past 50 characters, the first 48 are kept and "..." is added, so a
                    // 60-character text previews as 51 characters; text of exactly 50 is left
                    // whole.
                    if (_ContentPreview.Length > 50)
                        _ContentPreview = _ContentPreview.Remove(48) + "...";
                }
            }
        }

        [XmlIgnore]
        public DateTimeOffset? SentDate { get; set; }
        /// <summary>
        /// Writes the "o" format, which keeps the offset. Reading back null or empty text clears
        /// the date; any other text goes through DateTimeOffset.Parse, which throws on text it
        /// cannot read.
        /// </summary>
        public string SentDateString
        {
            get
            {
                if (!SentDate.HasValue)
                    return null;
                return SentDate.Value.ToString("o");
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    SentDate = null;
                else
                    SentDate = DateTimeOffset.Parse(value);
            }
        }

        /// <summary>
        /// Follows the same pattern as SentDate, and a non-null value here is what makes IsRead
        /// true.
        /// </summary>
        [XmlIgnore]
        public DateTimeOffset? ReadDate { get; set; }
        public string ReadDateString
        {
            get
            {
                if (!ReadDate.HasValue)
                    return null;
                return ReadDate.Value.ToString("o");
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    ReadDate = null;
                else
                    ReadDate = DateTimeOffset.Parse(value);
            }
        }
        
        public MessagePriority Priority { get; set; }
        
        public int? ResponseToId { get; set; }
        
        public Guid? GUID { get; set; }

        [XmlIgnore]
        public bool IsRead => ReadDate != null;

        private string _ContentPreview;
        [XmlIgnore]
        public string ContentPreview => _ContentPreview;

        /// <summary>
        /// The owner of a schedule message is its schedule, so this reads and writes ScheduleId.
        /// </summary>
        public int? OwnerId
        {
            get => ScheduleId;
            set
            {
                if (ScheduleId != value)
                    ScheduleId = value;
            }
        }

        public MessageOwnerType MessageOwnerType => MessageOwnerType.Schedule;

        /// <summary>
        /// A message with no id yet reports 0.
        /// </summary>
        public override int GetId()
        {
            return ScheduleMessageId ?? 0;
        }

        public override void SetId(int id)
        {
            ScheduleMessageId = id;
        }

        public override SYNOLIO.Mobile.Entity.SyncTypeEnum GetSyncType()
        {
            return SYNOLIO.Mobile.Entity.SyncTypeEnum.DriverReceive;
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
            // A null ScheduleId prints as nothing, giving "RE: RouteId=, ". With id 7,
            // office-to-mobile direction and the text Hello, the result is "RE: RouteId=7, From:
            // Office, To: Mobile, Content: Hello".
            string description = "RE: RouteId=" + ScheduleId.ToString() + ", ";

            // A direction outside these three cases adds no direction text.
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

        /// <summary>
        /// Reads 0 when ScheduleId is null. Setting it stores the value through OwnerId into
        /// ScheduleId, so the id is never null afterwards.
        /// </summary>
        public int ParentId
        {
            get => OwnerId.HasValue ? OwnerId.Value : 0;
            set => OwnerId = value;
        }
    }
}
