/*
 * Shows one queued mobile entity: its id and description as the title, its send status (sent time,
 * or failure count, times and message with a resend button) and a reflection dump of all its
 * public properties. A caller hands the entity in with SetEntity, which stores it and redraws
 * through RefreshEntity on the UI thread, and reads it back with GetEntity. The widgets are looked
 * up once in OnCreateActivity, so SetEntity must not run before that. Pressing resend only raises
 * the RetrySending callback; the caller does the sending and can push an updated entity through
 * SetEntity again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SYNOLIO.Mobile.Client.View;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.Client;
using System.Reflection;
using System.Collections;

namespace SYNOLIO.Mobile.Client.Android
{
    [Activity]
    public class EntityEditorView : MobileActionBarActivity, IEntityEditorView
    {
        /// <summary>
        /// Entity currently shown; it stays null until SetEntity runs, and RefreshEntity reads it
        /// directly, so a refresh only happens after a value is stored.
        /// </summary>
        private SYNOLIO.Mobile.Entity.IMobileEntity _Entity;
        private Button ResendButton;
        private ViewGroup SendFailCountViewGroup;
        private TextView SendFailCountTextView;
        private ViewGroup SendFailTimestampViewGroup;
        private TextView SendFailTimestampTextView;
        private ViewGroup SendFailResendTimestampViewGroup;
        private TextView SendFailResendTimestampTextView;
        private ViewGroup SendFailMessageViewGroup;
        private TextView SendFailMessageTextView;
        private ViewGroup SentTimestampViewGroup;
        private TextView SentTimestampTextView;
        private TextView EntityTypeTextView;
        private TextView EntitySourceTextView;

        public Action Save { get; set; }
        /// <summary>
        /// Raised by the resend button; it does no sending itself.
        /// </summary>
        public Action RetrySending { get; set; }

        public SYNOLIO.Mobile.Entity.IMobileEntity GetEntity()
        {
            return this._Entity;
        }

        public void SetEntity(SYNOLIO.Mobile.Entity.IMobileEntity entity)
        {
            // Store and redraw run as one action on the UI thread, so a caller on a background
            // thread never touches the widgets, and GetEntity returns the old entity until that
            // action has run.
            base.RunOnUiThread(() =>
            {
                _Entity = entity;
                RefreshEntity();
            });
        }

        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);
            // Shows the up arrow in the action bar; its press arrives as Android's Home item id in
            // OnOptionsItemSelected.
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            SetContentView(Resource.Layout.EntityEditorView);

            ResendButton = FindViewById<Button>(Resource.Id.EntityEditorView_Resend);
            ResendButton.Click += OnResendClicked;

            SendFailCountViewGroup = FindViewById<ViewGroup>(Resource.Id.EntityEditorView_SendFailCount);
            SendFailCountTextView = FindViewById<TextView>(Resource.Id.EntityEditorView_SendFailCount_Value);

            SentTimestampViewGroup = FindViewById<ViewGroup>(Resource.Id.EntityEditorView_SentTimestamp);
            SentTimestampTextView = FindViewById<TextView>(Resource.Id.EntityEditorView_SentTimestamp_Value);

            SendFailTimestampViewGroup = FindViewById<ViewGroup>(Resource.Id.EntityEditorView_SendFailTimestamp);
            SendFailTimestampTextView = FindViewById<TextView>(Resource.Id.EntityEditorView_SendFailTimestamp_Value);

            SendFailResendTimestampViewGroup = FindViewById<ViewGroup>(Resource.Id.EntityEditorView_SendFailResendTimestamp);
            SendFailResendTimestampTextView = FindViewById<TextView>(Resource.Id.EntityEditorView_SendFailResendTimestamp_Value);

            SendFailMessageViewGroup = FindViewById<ViewGroup>(Resource.Id.EntityEditorView_SendFailMessage);
            SendFailMessageTextView = FindViewById<TextView>(Resource.Id.EntityEditorView_SendFailMessage_Value);

            EntityTypeTextView = FindViewById<TextView>(Resource.Id.EntityEditorView_Type);
            EntitySourceTextView = FindViewById<TextView>(Resource.Id.EntityEditorView_Source_Value);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The up arrow closes this view and marks the event handled; any other item goes to
            // the base class.
            if (item.ItemId == global::Android.Resource.Id.Home)
            {
                Close();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        protected override void UpdateStatus(string message)
        {
            FindViewById<TextView>(Resource.Id.EntityEditorView_Status).Text = message;
        }

        private void OnResendClicked(object sender, EventArgs e)
        {
            // A click with no RetrySending callback attached does nothing.
            if (RetrySending != null)
            {
                RetrySending();
            }
        }

        private void RefreshEntity()
        {
            var metadata = _Entity.GetMetadata();
            Title = _Entity.GetId().ToString() + " | " + _Entity.GetDescription();
            // The branch is chosen from the failure count against the configured resend limit,
            // then from SentTimestamp. With a limit of 3: a count of 5 takes the first branch
            // (resend timestamp hidden), a count of 2 takes the second (resend timestamp shown), a
            // count of 0 with a sent time takes the third, and a count of 0 with no sent time
            // hides every status row. Each branch sets the visibility of all five rows and the
            // button, so no row from the previous state stays visible.
            int maxResends = ApplicationManager.Instance.GetConfiguration().EntitySendFailMaxResendLimit;
            if (metadata.SendFailCount > maxResends)
            {
                SendFailCountViewGroup.Visibility = ViewStates.Visible;
                SendFailTimestampViewGroup.Visibility = ViewStates.Visible;
                SendFailResendTimestampViewGroup.Visibility = ViewStates.Gone;
                SentTimestampViewGroup.Visibility = ViewStates.Gone;
                SendFailMessageViewGroup.Visibility = ViewStates.Visible;

                // When a timestamp is null its text view is not cleared and keeps the text an
                // earlier refresh put there; only row visibility changes. "g" is the culture's
                // short date and time pattern.
                if (metadata.SendFailTimestamp != null)
                {
                    SendFailTimestampTextView.Text = metadata.SendFailTimestamp.Value.ToString("g");
                }

                SendFailCountTextView.Text = metadata.SendFailCount.ToString("0");
                SendFailMessageTextView.Text = metadata.SendFailMessage;

                ResendButton.Visibility = ViewStates.Visible;
            }
            else if (metadata.SendFailCount > 0 && metadata.SendFailCount <= maxResends)
            {
                SendFailCountViewGroup.Visibility = ViewStates.Visible;
                SendFailTimestampViewGroup.Visibility = ViewStates.Visible;
                SendFailResendTimestampViewGroup.Visibility = ViewStates.Visible;
                SentTimestampViewGroup.Visibility = ViewStates.Gone;
                SendFailMessageViewGroup.Visibility = ViewStates.Visible;

                SendFailCountTextView.Text = metadata.SendFailCount.ToString("0");
                if (metadata.SendFailTimestamp != null)
                {
                    SendFailTimestampTextView.Text = metadata.SendFailTimestamp.Value.ToString("g");
                }
                if(metadata.SendFailResendTimestamp != null)
                {
                    SendFailResendTimestampTextView.Text = metadata.SendFailResendTimestamp.Value.ToString("g");
                }
                
                SendFailMessageTextView.Text = metadata.SendFailMessage;

                ResendButton.Visibility = ViewStates.Visible;
            }
            else if (metadata.SentTimestamp != null)
            {
                SendFailCountViewGroup.Visibility = ViewStates.Gone;
                SendFailTimestampViewGroup.Visibility = ViewStates.Gone;
                SendFailResendTimestampViewGroup.Visibility = ViewStates.Gone;
                SentTimestampViewGroup.Visibility = ViewStates.Visible;
                SendFailMessageViewGroup.Visibility = ViewStates.Gone;

                if (metadata.SentTimestamp != null)
                {
                    SentTimestampTextView.Text = metadata.SentTimestamp.Value.ToString("g");
                }

                ResendButton.Visibility = ViewStates.Gone;
            }
            else
            {
                SendFailCountViewGroup.Visibility = ViewStates.Gone;
                SendFailTimestampViewGroup.Visibility = ViewStates.Gone;
                SendFailResendTimestampViewGroup.Visibility = ViewStates.Gone;
                SentTimestampViewGroup.Visibility = ViewStates.Gone;
                SendFailMessageViewGroup.Visibility = ViewStates.Gone;

                ResendButton.Visibility = ViewStates.Gone;
            }

            // GetType returns the runtime class, so the label shows the concrete type name rather
            // than the interface.
            Type type = _Entity.GetType();
            EntityTypeTextView.Text = type.Name;
            
            string entitySource = GetEntityInfo(_Entity);
            EntitySourceTextView.Text = entitySource;
        }

        /// <summary>
        /// Builds one line per public property as "Name : value", prefixed by one tab per depth
        /// level. Null prints "null", a DateTime is converted to local time first, and anything
        /// else uses its own ToString. A property whose declared type is generic and whose value is
        /// enumerable, such as a List of child entities, is expanded instead: each element is
        /// dumped recursively at depth + 1 and followed by an extra line break, so elements are
        /// separated by a blank line.
        /// </summary>
        private string GetEntityInfo(object entity, int depth = 0)
        {
            // try to get the entity as a proper string representation.
            System.Text.StringBuilder result = new System.Text.StringBuilder();

            PropertyInfo[] properties = entity.GetType().GetProperties();

            foreach (PropertyInfo prop in properties)
            {

                for (int i = 0; i < depth; i++)
                    result.Append("\t");

                result.Append(prop.Name);
                result.Append(" : ");

                object value = prop.GetValue(entity);
                if (value == null)
                {
                    result.Append("null");
                }

                else if (value is IEnumerable && prop.PropertyType.IsGenericType)
                {
                    // The generic-type test keeps string and array properties out of this branch:
                    // both are enumerable, but string and T[] are not generic types, so they are
                    // printed through ToString in the last branch.
                    IEnumerable enumerable = value as IEnumerable;

                    foreach (object subEntity in enumerable)
                    {
                        result.Append(GetEntityInfo(subEntity, depth + 1));
                        result.AppendLine();
                    }

                }
                else if (value.GetType().Equals(typeof(System.DateTime)))
                {
                    // The type test uses the runtime type, so a nullable DateTime property holding
                    // a value lands here too; ToLocalTime treats a value of unspecified kind as
                    // UTC and leaves one already marked local unchanged.
                    result.Append(((DateTime)value).ToLocalTime().ToString());
                }
                else
                {
                    result.Append(value.ToString());
                }

                result.AppendLine();
            }

           
            return result.ToString();

        }

    }
}
