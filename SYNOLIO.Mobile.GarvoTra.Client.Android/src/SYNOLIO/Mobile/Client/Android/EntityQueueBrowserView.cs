/*
 * Lists the entities of one sync queue, or of all queues, in a list view and lets the user filter
 * by entity type through a spinner in the action bar. The caller pushes data in with SetEntities,
 * SetEntityTypes and SetSelectedEntityType, each applied on the UI thread, and reacts to the
 * OpenEntityEditor and EntityTypeChanged callbacks by reading GetSelectedEntity or
 * GetSelectedEntityType. The list adapter is built in OnCreateActivity, but the spinner exists
 * only after OnCreateOptionsMenu, so the chosen type is kept in a field and applied whenever the
 * spinner becomes available.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Mobile.Client.View;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android.Widgets;
using SYNOLIO.Mobile.Client.Android.Adapter;
using System.Drawing;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Android
{
    [Activity]
    public class EntityQueueBrowserView : MobileActionBarActivity, IEntityQueueBrowserView
    {
        /// <summary>
        /// The same list instance is handed to the list adapter, so it is refilled in place rather
        /// than replaced.
        /// </summary>
        private readonly List<SYNOLIO.Mobile.Entity.IMobileEntity> _Entities = new List<SYNOLIO.Mobile.Entity.IMobileEntity>();
        private readonly List<string> _EntityTypes = new List<string>();
        private SYNOLIO.Mobile.Entity.IMobileEntity _SelectedEntity;
        /// <summary>
        /// Null means all queues; the adapter receives whatever value is held when OnCreateActivity
        /// runs.
        /// </summary>
        private Sync.EntityQueue? _QueueType;
        private string _SelectedEntityType;
        private ListView _EntityList;
        private EntityQueueBrowserViewAdapter _EntityListAdapter;
        private Spinner _EntityTypeSpinner;
        private ArrayAdapter<string> _EntityTypeSpinnerAdapter;

        public Action OpenEntityEditor { get; set; }
        public Action EntityTypeChanged { get; set; }

        public SYNOLIO.Mobile.Entity.IMobileEntity GetSelectedEntity()
        {
            return this._SelectedEntity;
        }

        public void SetEntities(IList<SYNOLIO.Mobile.Entity.IMobileEntity> entities, Sync.EntityQueue? queueType)
        {
            base.RunOnUiThread(() =>
            {
                _QueueType = queueType;
                if (_QueueType == null)
                {
                    Title = "All";
                }
                else
                {
                    // A queue value not named in this switch leaves the previous title in place.
                    switch (_QueueType.Value)
                    {
                        case Sync.EntityQueue.Inbound:
                            Title = "Inbound";
                            break;
                        case Sync.EntityQueue.Sent:
                            Title = "Sent";
                            break;
                        case Sync.EntityQueue.Outbound:
                            Title = "Outbound";
                            break;
                        case Sync.EntityQueue.OutboundBlocked:
                            Title = "Outbound Blocked";
                            break;
                    }
                }

                // Clearing and refilling keeps the adapter bound to the same list, and
                // NotifyDataSetChanged makes the list view redraw from it.
                this._Entities.Clear();
                this._Entities.AddRange(entities);
                this._EntityListAdapter.NotifyDataSetChanged();
            });
        }

        public string GetSelectedEntityType()
        {
            return this._EntityTypes[this._EntityTypeSpinner.SelectedItemPosition];
        }

        public void SetSelectedEntityType(string entityType)
        {
            base.RunOnUiThread(() =>
            {
                // Stored first so OnCreateOptionsMenu can apply it if the spinner is not built
                // yet; once the adapter exists the spinner moves now, falling back to the first
                // entry when the type is not in the list.
                this._SelectedEntityType = entityType;

                if (_EntityTypeSpinnerAdapter != null)
                {
                    int entityTypeIndex = _EntityTypes.IndexOf(entityType);
                    if (entityTypeIndex > -1 && entityTypeIndex < _EntityTypes.Count)
                    {
                        this._EntityTypeSpinner.SetSelection(entityTypeIndex);
                    }
                    else
                    {
                        this._EntityTypeSpinner.SetSelection(0);
                    }
                }
            });
        }

        public void SetEntityTypes(string[] entityTypes)
        {
            base.RunOnUiThread(() =>
            {
                this._EntityTypes.Clear();
                this._EntityTypes.AddRange(entityTypes);

                // Before the menu is created there is no adapter; the refilled list is used when
                // OnCreateOptionsMenu builds one.
                if (_EntityTypeSpinnerAdapter != null)
                {
                    this._EntityTypeSpinnerAdapter.NotifyDataSetChanged();
                }
            });
        }

        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            SetContentView(Resource.Layout.EntityQueueBrowserView);

            this._EntityList = FindViewById<ListView>(Resource.Id.EntityQueueBrowserView_EntityList);
            this._EntityListAdapter = new EntityQueueBrowserViewAdapter(this, this._Entities, _QueueType);
            this._EntityList.Adapter = this._EntityListAdapter;
            this._EntityList.ItemClick += OnEntityClicked;
        }

        /// <summary>
        /// Returns true for every item, so the base class never sees a menu selection; only the up
        /// arrow has an effect, closing the view.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == global::Android.Resource.Id.Home)
            {
                Close();
            }
            return true;
        }

        protected override void UpdateStatus(string message)
        {
            FindViewById<TextView>(Resource.Id.EntityQueueBrowserView_Status).Text = message;
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            this.MenuInflater.Inflate(Resource.Menu.EntityQueueBrowserView_Actions, menu);

            // The spinner lives as the action view of a menu item, so this is the first point
            // where it and its adapter exist.
            this._EntityTypeSpinner = menu.FindItem(Resource.Id.EntityQueueBrowserView_Actions_EntityTypeSpinner).ActionView as Spinner;
            this._EntityTypeSpinnerAdapter = new ArrayAdapter<string>(this, global::Android.Resource.Layout.SimpleDropDownItem1Line, this._EntityTypes);
            this._EntityTypeSpinnerAdapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleDropDownItem1Line);
            this._EntityTypeSpinner.Adapter = this._EntityTypeSpinnerAdapter;
            this._EntityTypeSpinner.ItemSelected += OnEntityTypeSpinnerItemSelected;

            // Restores a type set earlier through SetSelectedEntityType or a previous spinner
            // choice; with none, the first type is selected.
            if (!string.IsNullOrEmpty(this._SelectedEntityType))
            {
                int entityTypeIndex = _EntityTypes.IndexOf(this._SelectedEntityType);
                this._EntityTypeSpinner.SetSelection(entityTypeIndex);
            }
            else
            {
                this._EntityTypeSpinner.SetSelection(0);
            }

            this._EntityTypeSpinner.SetBackgroundResource(Resource.Drawable.spinner_background);

            this._EntityTypeSpinner.SetPopupBackgroundResource(Resource.Color.green);
            return base.OnCreateOptionsMenu(menu);
        }

        private void OnEntityClicked(object sender, AdapterView.ItemClickEventArgs e)
        {
            int position = e.Position;
            // A position outside the list clears the selection instead of indexing past the end;
            // OpenEntityEditor still fires, and GetSelectedEntity then returns null.
            if (position > -1 && position < this._EntityList.Count)
            {
                this._SelectedEntity = this._Entities[position];
            }
            else
            {
                this._SelectedEntity = null;
            }

            if (OpenEntityEditor != null)
            {
                OpenEntityEditor();
            }
        }

        private void OnEntityTypeSpinnerItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // Kept in the field so a rebuilt menu restores this choice; the EntityTypeChanged
            // handler reads it back through GetSelectedEntityType.
            _SelectedEntityType = this._EntityTypes[_EntityTypeSpinner.SelectedItemPosition];
            if (EntityTypeChanged != null)
            {
                EntityTypeChanged();
            }
        }

    }
}
