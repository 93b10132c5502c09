/*
 * Shows one message in an activity, either as read-only text or as an editable draft with a
 * priority spinner. Send and MarkAsRead menu actions are forwarded to callbacks assigned by the
 * view's owner. The setters store message state in fields and update the widgets. SetReadOnly
 * chooses which widgets are visible and which control GetMessageContent and SetMessageContent use,
 * so it should be called before content is set. The read date, direction and read-only flag decide
 * which buttons OnCreateOptionsMenu hides; SetMessageReadDate and SetReadOnly call
 * InvalidateOptionsMenu so the menu is rebuilt. Priorities are mapped to spinner positions by
 * matching entries of a string array resource against individual priority string resources.
 */
using System;

using Android.Content;
using Android.Views;
using Android.Widget;

using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Android;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    public class MessageView : MobileActionBarActivity, IMessageView
    {
        private int _messageSenderId;
        private MessagePriority _messagePriority;
        /// <summary>
        /// A non-null value means the message has been read, and the mark-as-read button is hidden.
        /// </summary>
        private DateTimeOffset? _messageReadDate;
        private DateTimeOffset? _messageSentDate;
        /// <summary>
        /// Outbound messages never show the mark-as-read button.
        /// </summary>
        private MessageDirectionEnum _messageDirection;
        /// <summary>
        /// Selects between the read-only text view and the edit box for content, and hides the send
        /// button when true.
        /// </summary>
        private bool _isReadOnly;

        public Action MarkAsRead { get; set; }
        public Action Send { get; set; }

        protected override void OnCreateActivity(global::Android.OS.Bundle bundle)
        {
            base.OnCreateActivity(bundle);

            SetContentView(Resource.Layout.ViewMessage);

            Title = Resources.GetString(Resource.String.MessageTitle);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);   
            // Runs after SetContentView, because the spinner is looked up in the inflated layout.
            SetupMessagePriorities();
        }

        private void SetupMessagePriorities()
        {
            Spinner prioritySelectionSpinner = FindViewById<Spinner>(Resource.Id.message_send_message_flaming_selection_spinner);

            // The spinner entries come from the same string array that both priority helpers
            // search, so a spinner position means the same thing when it is displayed and when it
            // is mapped.
            var priorityAdapter = global::Android.Widget.ArrayAdapter.CreateFromResource(
                    this, Resource.Array.message_send_message_Flaming_options, global::Android.Resource.Layout.SimpleSpinnerItem);
            priorityAdapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);
            prioritySelectionSpinner.Adapter = priorityAdapter;
        }

        /// <summary>
        /// Status messages are not displayed in this view.
        /// </summary>
        protected override void UpdateStatus(string message)
        {
        }


        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.MessageMenu, menu);

            // Mark-as-read is hidden for outbound messages and for messages that already have a
            // read date.
            if ((_messageDirection == MessageDirectionEnum.Outbound) || 
                (_messageReadDate != null))
            {
                IMenuItem markAsReadButton = menu.FindItem(Resource.Id.message_mark_as_read_button);
                markAsReadButton.SetVisible(false);
            }

            if (_isReadOnly)
            {
                IMenuItem sendButton = menu.FindItem(Resource.Id.message_send_button);
                sendButton.SetVisible(false);
            }

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case global::Android.Resource.Id.Home:
                    {
                        // The keyboard is hidden before the activity closes.
                        HideKeyboard();
                        Close();
                        break;
                    }
                case Resource.Id.message_send_button:
                    {
                        if (Send != null)
                        {
                            Send();
                        }
                        break;
                    }
                case Resource.Id.message_mark_as_read_button:
                    {
                        if (MarkAsRead != null)
                        {
                            MarkAsRead();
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

        public string GetMessageContent()
        {
            // Reads from whichever control SetReadOnly made visible.
            if (_isReadOnly)
            {
                return FindViewById<TextView>(Resource.Id.message_read_only_textview).Text;
            }
            else
            {
                return FindViewById<EditText>(Resource.Id.message_message_text_box).Text;
            }
        }

        public MessagePriority GetMessagePriority()
        {
            Spinner prioritySpinner = FindViewById<Spinner>(Resource.Id.message_send_message_flaming_selection_spinner);
            int selectedItemPosition = prioritySpinner.SelectedItemPosition;
            // A negative position means nothing is selected, and Low is then the fallback.
            if (selectedItemPosition < 0)
            {
                return MessagePriority.Low;
            }
            return GetMessagePriorityFromPosition(selectedItemPosition);
        }

        public void SetMessageContent(string message)
        {
            if (_isReadOnly)
            {
                FindViewById<TextView>(Resource.Id.message_read_only_textview).Text = message;
            }
            else
            {
                FindViewById<EditText>(Resource.Id.message_message_text_box).Text = message;
            }
        }

        public void SetMessagePriority(MessagePriority priority)
        {
            // Stored only; the spinner is positioned from the priority argument, not from this
            // field.
            _messagePriority = priority;
            Spinner prioritySpinner = FindViewById<Spinner>(Resource.Id.message_send_message_flaming_selection_spinner);

            int prioritySpinnerPosition = GetPositionFromMessagePriority(priority);
            // Array.IndexOf returns -1 when the string is absent from the array, so an unmatched
            // priority falls back to the first spinner entry.
            if (prioritySpinnerPosition >= 0)
                {
                prioritySpinner.SetSelection(prioritySpinnerPosition);
            }
            else
            {
                prioritySpinner.SetSelection(0);
            }
        }

        public void SetMessageReadDate(DateTimeOffset? readDate)
        {
            _messageReadDate = readDate;

            if (_messageReadDate != null)
            {
                FindViewById<LinearLayout>(Resource.Id.message_read_at_layout).Visibility = ViewStates.Visible;
                // The format gives a two-digit day, an abbreviated month name in the current
                // culture, a four-digit year and 24-hour time.
                FindViewById<TextView>(Resource.Id.message_read_at_field_textview).Text = _messageReadDate.Value.ToString("dd MMM yyyy HH:mm");
            }
            else
            {
                // Invisible, unlike Gone, keeps the row's space in the layout.
                FindViewById<LinearLayout>(Resource.Id.message_read_at_layout).Visibility = ViewStates.Invisible;
            }

            this.InvalidateOptionsMenu();
        }

        public void SetMessageSentDate(DateTimeOffset? sentDate)
        {
            _messageSentDate = sentDate;

            if (_messageSentDate != null)
            {
                FindViewById<LinearLayout>(Resource.Id.message_sent_at_layout).Visibility = ViewStates.Visible;
                FindViewById<TextView>(Resource.Id.message_sent_at_field_textview).Text = _messageSentDate.Value.ToString("dd MMM yyyy HH:mm");
            }
            else
            {
                FindViewById<LinearLayout>(Resource.Id.message_sent_at_layout).Visibility = ViewStates.Invisible;
            }
        }

        public void SetReadOnly(bool isReadOnly)
        {
            _isReadOnly = isReadOnly;

            TextView readOnlyMessage = FindViewById<TextView>(Resource.Id.message_read_only_textview);
            EditText inputMessage = FindViewById<EditText>(Resource.Id.message_message_text_box);
            Spinner prioritySpinner = FindViewById<Spinner>(Resource.Id.message_send_message_flaming_selection_spinner);
            ScrollView messageHistoryScrollView = FindViewById<ScrollView>(Resource.Id.message_scrollview);

            // Read-only mode shows the static text and the scroll view and locks the spinner.
            // Editable mode shows only the edit box and unlocks the spinner.
            if (_isReadOnly)
            {
                inputMessage.Visibility = ViewStates.Gone;
                readOnlyMessage.Visibility = ViewStates.Visible;
                messageHistoryScrollView.Visibility = ViewStates.Visible;
                prioritySpinner.Enabled = false;
            }
            else
            {
                readOnlyMessage.Visibility = ViewStates.Gone;
                messageHistoryScrollView.Visibility = ViewStates.Gone;
                inputMessage.Visibility = ViewStates.Visible;
                prioritySpinner.Enabled = true;
            }

            // The send button's visibility depends on _isReadOnly, so the menu is rebuilt.
            this.InvalidateOptionsMenu();
        }

        public void SetMessageSenderId(int senderId)
        {
            _messageSenderId = senderId;
            this.InvalidateOptionsMenu();
        }

        #region Priority Helpers

        /// <summary>
        /// Compares the array entry at the given position with each priority string resource; the
        /// Normal string maps to Low. An entry that matches none of them throws
        /// ArgumentOutOfRangeException, and a position past the end of the array throws
        /// IndexOutOfRangeException.
        /// </summary>
        private MessagePriority GetMessagePriorityFromPosition(int position)
        {
            string[] priorities = Resources.GetStringArray(Resource.Array.message_send_message_Flaming_options);
            string priorityString = priorities[position];

            if (priorityString == Resources.GetString(Resource.String.MessagePriorityNormal))
            {
                return MessagePriority.Low;
            }
            else if (priorityString == Resources.GetString(Resource.String.MessagePriorityHigh))
            {
                return MessagePriority.High;
            }
            else if (priorityString == Resources.GetString(Resource.String.MessagePriorityMedium))
            {
                return MessagePriority.Medium;
            }

            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Low and any unlisted value both map to the Normal string. As a result,
        /// GetMessagePriorityFromPosition returns Low for either one.
        /// </summary>
        private static int GetMessagePriorityStringIdentifier(MessagePriority priority)
        {
            switch (priority)
            {
                case MessagePriority.Low:
                    return Resource.String.MessagePriorityNormal;
                case MessagePriority.High:
                    return Resource.String.MessagePriorityHigh;
                case MessagePriority.Medium:
                    return Resource.String.MessagePriorityMedium;
                default:
                    return Resource.String.MessagePriorityNormal;
            }
        }

        private int GetPositionFromMessagePriority(MessagePriority priority)
        {
            try
            {
                string[] priorities = Resources.GetStringArray(Resource.Array.message_send_message_Flaming_options);
                int priorityStringIdentifier = GetMessagePriorityStringIdentifier(priority);
                string priorityString = Resources.GetString(priorityStringIdentifier);
                // An empty resource string is reported by broadcast, and the first spinner
                // position is used.
                if (string.IsNullOrEmpty(priorityString))
                {
                    Broadcast(new NotificationMessage($"Message Priority for {priority} could not be found or is empty. Using the default Normal priority"));
                    return 0;
                }
                return System.Array.IndexOf(priorities, priorityString);
            }
            catch (System.Exception)
            {
                // Any exception during the lookup also yields position 0, after broadcasting a
                // notification that lists the expected enum values.
                Broadcast(new NotificationMessage("Message Priority set to " + priority.ToString() + ". Should be an Enum of " + MessagePriority.High.ToString() + " " + MessagePriority.Medium.ToString() + " " + MessagePriority.Low.ToString() + " "));
                return 0;
            }
        }

        #endregion

        public void SetMessageDirection(MessageDirectionEnum messageDirection)
        {
            // Only stored; the menu is not invalidated here, so the change shows the next time the
            // menu is built.
            _messageDirection = messageDirection;
        }

    }
}
