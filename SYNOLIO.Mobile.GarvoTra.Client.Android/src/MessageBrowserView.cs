/*
 * Shows a list of messages in an activity and passes user actions to callbacks that the view's
 * owner assigns. The new-message menu item invokes NewMessage. Tapping a row marks an unread
 * inbound message as read and then opens it. SetMessages stores the list and refreshes the list
 * view on the UI thread. GetSelectedMessage turns the list view's checked position into an index
 * into that same stored list, so the list and the adapter must stay in step. Callbacks left null
 * are skipped.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    public class MessageBrowserView : MobileActionBarActivity, IMessageBrowserView
    {
        /// <summary>
        /// Backing list for both the adapter and GetSelectedMessage; a row position in the list
        /// view indexes directly into it.
        /// </summary>
        private IList<IMessage> _messages;

        public Action NewMessage { get; set; }
        public Action OpenMessage { get; set; }
        public Action MarkAsRead { get; set; }

        protected override void OnCreateActivity(global::Android.OS.Bundle bundle)
        {
            base.OnCreateActivity(bundle);

            SetContentView(Resource.Layout.ViewMessageBrowser);

            Title = Resources.GetString(Resource.String.MessageBrowserTitle);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }

        protected override void UpdateStatus(string message)
        {
            FindViewById<TextView>(Resource.Id.status_textview).Text = message;
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.MessageBrowserMenu, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case global::Android.Resource.Id.Home:
                    {
                        // The up arrow closes the activity without invoking any callback.
                        Close();
                        break;
                    }
                case Resource.Id.new_message_button:
                    {
                        if (NewMessage != null)
                        {
                            NewMessage();
                        }
                        break;
                    }
                case Resource.Id.dismiss_keyboard_button:
                    {
                        HideKeyboard();
                        break;
                    }
            }
            return base.OnOptionsItemSelected(item);
        }

        public IMessage GetSelectedMessage()
        {
            // CheckedItemPosition is -1 when no row is checked, which leads to the null return
            // below.
            int checkedPosition = FindViewById<ListView>(Resource.Id.messages_listview).CheckedItemPosition;
            if (checkedPosition >= 0)
            {
                return _messages[checkedPosition];
            }
            return null;
        }

        public void SetMessages(IList<IMessage> messages)
        {
            _messages = messages;

            RefreshMessages();
        }

        private void RefreshMessages()
        {
            // View changes must happen on the UI thread, so the refresh is posted there and
            // SetMessages can be called from any thread.
            RunOnUiThread(() =>
                {
                    ListView listView = FindViewById<ListView>(Resource.Id.messages_listview);

                    // The adapter is created only on the first refresh, so the ItemClick handler
                    // is attached once rather than once per refresh.
                    if (listView.Adapter == null)
                    {
                        listView.Adapter = new MessageAdapter(this);
                        listView.ItemClick += Messages_ListView_ItemClicked;
                    }

                    (listView.Adapter as MessageAdapter).SetItems(_messages);
                    (listView.Adapter as MessageAdapter).NotifyDataSetChanged();

                    // Rebuilds the options menu after the list changes.
                    this.InvalidateOptionsMenu();
                });
        }

        void Messages_ListView_ItemClicked(object sender, AdapterView.ItemClickEventArgs e)
        {
            InvalidateOptionsMenu();

            // MarkAsRead runs before OpenMessage, and only for an inbound message with no
            // ReadDate. For example, an inbound message with a null ReadDate triggers both
            // callbacks, while an outbound one triggers only OpenMessage.
            IMessage selectedMessage = GetSelectedMessage();
            if (selectedMessage != null)
            {
                if (MarkAsRead != null && selectedMessage.MessageDirection == MessageDirectionEnum.Inbound)
                {
                    if (selectedMessage.ReadDate == null)
                    {
                        MarkAsRead();
                    }
                }

                if (OpenMessage != null)
                {
                    OpenMessage();
                }
            }
        }
    }
}
