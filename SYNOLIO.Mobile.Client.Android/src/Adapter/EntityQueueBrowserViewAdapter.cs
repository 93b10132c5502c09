/*
 * Shows the entities of one sync queue as list rows, each with the entity's type name, id and
 * description, plus a timestamp and detail line for some queues. NotifyDataSetChanged rebuilds the
 * adapter's items from the entity list in a fixed order and then refreshes the list. GetView fills
 * a row from the entity list by position. The queue kind given at construction decides which
 * metadata each row shows.
 */
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.Client.Sync;
using SYNOLIO.Mobile.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using Resource = _Microsoft.Android.Resource.Designer.Resource;

namespace SYNOLIO.Mobile.Client.Android.Adapter
{
    using View = global::Android.Views.View;
    /// <summary>
    /// The entity queue browser view adapter
    /// </summary>
    public class EntityQueueBrowserViewAdapter : ArrayAdapter<IMobileEntity>
    {
        readonly Activity _context;
        readonly IList<IMobileEntity> _entities;
        /// <summary>
        /// Decides which metadata a row shows; null shows neither the timestamp nor the detail
        /// text.
        /// </summary>
        readonly EntityQueue? _queueType;

        /// <summary>
        /// Set while NotifyDataSetChanged rebuilds the items, so that calls triggered by Clear and
        /// Add on the array adapter return at once instead of re-entering the rebuild.
        /// </summary>
        bool isChanging = false;

        /// <summary>
        /// Intiailises a new instance of an entity queue browser view adapter.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="entities"></param>
        public EntityQueueBrowserViewAdapter(Activity context, IList<IMobileEntity> entities, EntityQueue? queueType)
            : base(context, global::Android.Resource.Id.Text1, entities)
        {
            _context = context;
            _entities = entities;
            _queueType = queueType;
        }

        /// <summary>
        /// Get view
        /// </summary>
        /// <param name="position">The position of the item</param>
        /// <param name="convertView">The convert view</param>
        /// <param name="parent">The parent view</param>
        /// <returns></returns>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Rows are recycled, so the type, id and description fields are overwritten on every
            // call.
            if (convertView == null)
            {
                convertView = _context.LayoutInflater.Inflate(Resource.Layout.EntityQueueBrowserView_Entity, null);
            }

            convertView.Tag = position;

            var businessObject = _entities[position];
            convertView.FindViewById<TextView>(Resource.Id.EntityQueueBrowserView_Entity_Type).Text = businessObject.GetType().Name;
            // The "0" format prints the id as a plain whole number with no group separators, e.g.
            // 1234 as "1234".
            convertView.FindViewById<TextView>(Resource.Id.EntityQueueBrowserView_Entity_Id).Text = businessObject.GetId().ToString("0");

            var description = businessObject.GetDescription();

            // A null or empty description falls back to a localized placeholder string.
            if (string.IsNullOrEmpty(description))
            {
                description = _context.Resources.GetString(Resource.String.DiagnosticsView_NoDescriptionMessage);
            }

            convertView.FindViewById<TextView>(Resource.Id.EntityQueueBrowserView_Entity_Description).Text = description;

            var metadata = businessObject.GetMetadata();
            TextView sentOrSendFailTimestampView = convertView.FindViewById<TextView>(Resource.Id.EntityQueueBrowserView_Entity_Timestamp);
            TextView sendFailMessageView = convertView.FindViewById<TextView>(Resource.Id.EntityQueueBrowserView_Entity_Detail);

            if (_queueType != null)
            {
                switch (_queueType.Value)
                {
                    case EntityQueue.OutboundPending:
                        sentOrSendFailTimestampView.Visibility = ViewStates.Gone;
                        sendFailMessageView.Text = "";
                        break;

                    case EntityQueue.OutboundComplete:
                        sentOrSendFailTimestampView.Visibility = ViewStates.Gone;
                        sendFailMessageView.Text = "";
                        break;

                    // Only error and forwarded rows show the timestamp, converted to local time in
                    // the short date and time format; a missing timestamp leaves the text empty.
                    case EntityQueue.OutboundError:
                        sentOrSendFailTimestampView.Visibility = ViewStates.Visible;
                        sentOrSendFailTimestampView.Text = metadata.SendFailTimestamp != null ? metadata.SendFailTimestamp.Value.ToLocalTime().ToString("g") : "";
                        sendFailMessageView.Text = metadata.SendFailMessage;
                        break;


                    case EntityQueue.Forwarded:
                        sentOrSendFailTimestampView.Visibility = ViewStates.Visible;
                        sentOrSendFailTimestampView.Text = metadata.SentTimestamp != null ? metadata.SentTimestamp.Value.ToLocalTime().ToString("g") : "";
                        sendFailMessageView.Text = "";
                        break;

                    // Any other queue value returns the row without touching the timestamp and
                    // detail views.
                    default:
                        return convertView;
                }
            }
            else
            {
                sentOrSendFailTimestampView.Visibility = ViewStates.Gone;
                sendFailMessageView.Text = "";
            }
            return convertView;
        }

        /// <summary>
        /// Notify that the data has been changed
        /// </summary>
        public override void NotifyDataSetChanged()
        {
            if (isChanging)
                return;

            this.isChanging = true;

            this.Clear();

            // LINQ OrderBy is a stable sort, so the second OrderBy sorts by type name and keeps id
            // order within each type: (B,2),(A,5),(A,1) becomes (A,1),(A,5),(B,2).
            foreach (var businessObject in _entities.OrderBy(e => e.GetId()).OrderBy(e => e.GetType().Name))
            {
                this.Add(businessObject);
            }

            // The list is told to redraw once, after all items are added; the flag is cleared
            // afterwards so later calls rebuild again.
            base.NotifyDataSetChanged();
            this.isChanging = false;
        }
    }
}
