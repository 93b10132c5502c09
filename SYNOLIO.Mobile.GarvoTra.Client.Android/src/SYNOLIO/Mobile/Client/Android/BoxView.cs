/*
 * Serves as an abstract activity base for a view showing a list of entries and a status label.
 * SetEntries turns each MailboxEntry into a (DataType, Description) pair and binds a fresh
 * SimpleListItem2Adapter on the UI thread. UpdateStatus writes the label. Subclasses supply the
 * content view, which must contain both view ids.
 */
using System;
using Android.Widget;
using SYNOLIO.Mobile.Client.Android.Adapter;
using SYNOLIO.Mobile.Client.View;
using System.Collections.Generic;
using System.Linq;
using _Microsoft.Android.Resource.Designer;


namespace SYNOLIO.Mobile.Client.Android
{
    public abstract class BoxView : MobileActivity, IBoxView
    {
        #region Constructors and Destructors

        protected BoxView() { }

        #endregion Constructors and Destructors

        #region Public Properties

        public Action CloseView { get; set; }

        #endregion Public Properties

        #region Public Methods and Operators

        public void SetEntries(IList<MailboxEntry> entries)
        {
            // Marshals to the UI thread, so callers may pass entries from any thread.
            RunOnUiThread(
                () =>
                    {
                        var lstEntriesView = FindViewById<ListView>(Resource.Id.BoxView_lstEntries);
                        IList<Tuple<string, string>> items = new List<Tuple<string, string>>();
                        // Null or empty input leaves items empty, and the adapter is still
                        // replaced, so the list clears.
                        if (entries != null && entries.Count > 0)
                        {
                            items = entries.Select(e => new Tuple<string, string>(e.DataType, e.Description)).ToList();
                        }

                        // A new adapter is created on every call, so each call fully replaces the
                        // previous rows.
                        lstEntriesView.Adapter = new SimpleListItem2Adapter(this, items);
                        var adapter = lstEntriesView?.Adapter as SimpleListItem2Adapter;
                        adapter?.NotifyDataSetChanged();
                    });
        }

        #endregion Public Methods and Operators

        #region Methods

        protected override void UpdateStatus(string message)
        {
            // Writes the label without RunOnUiThread, so it must be called on the UI thread.
            FindViewById<TextView>(Resource.Id.BoxView_lblStatus).Text = message;
        }

        #endregion Methods
    }
}
